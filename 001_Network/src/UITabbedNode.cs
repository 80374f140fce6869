using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the windows of tabs (UIHelp, UIProfile, UISettings): a UITabbedWindow that fills the
/// node and builds each page with CreatePage; it closes with the action given at creation (by its
/// own close button only while multiview is off).
/// </summary>
public abstract class UITabbedNode : UINode
{
	#region Fields
	protected UITabbedWindow m_Window;
	private Action m_CloseAction;
	#endregion

	#region Static
	/// <summary>
	/// The rect of a multiview slot's page: its parent's, or the screen.
	/// </summary>
	protected static Rect SlotRect(UINode _Group)
	{
		return _Group != null ? new Rect(0f, 0f, _Group.RectInLCS.width, _Group.RectInLCS.height) : UICamera.viewPort;
	}
	#endregion

	#region Public
	/// <summary>
	/// Runs the close action given at creation.
	/// </summary>
	public void Close()
	{
		if (m_CloseAction != null)
		{
			m_CloseAction();
		}
	}
	#endregion

	#region Protected
	/// <summary>
	/// Takes the rect and opens the tabbed window of the pages on _Start; _Preload builds every page at once.
	/// </summary>
	protected void Create(Rect _Rect, List<UITabbedWindow.DialogPage> _Pages, Enum _Start, Action _Close, bool _Preload)
	{
		base.Create(_Rect);

		m_CloseAction = _Close;

		m_Window = UITabbedWindow.Create(
			this,
			"tabbed_window",
			new Rect(0f, 0f, RectInLCS.width, RectInLCS.height),
			_Start,
			_Pages.ToArray(),
			CreatePage,
			AppConfig.IS_HD ? UITabbedWindow.ViewMode.HDFullScreen : UITabbedWindow.ViewMode.FullScreen,
			_Preload,
			Account.instance != null && Account.instance.EnableMultiview ? null : (Action)Close);
	}

	/// <summary>
	/// Builds the page of a tab.
	/// </summary>
	protected abstract UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page);
	#endregion
}
