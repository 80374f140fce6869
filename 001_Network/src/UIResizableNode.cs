using System;
using UnityEngine;

/// <summary>
/// A node whose content is made by a callback and made again whenever its rect changes size (a
/// frame that follows the node it surrounds).
/// </summary>
[AddComponentMenu("UI/Resizable Node")]
public class UIResizableNode : UINode
{
	private Action<UINode> m_Build = null;
	private bool m_Building = false;

	public static UIResizableNode Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _Build)
	{
		UIResizableNode node = UITools.CreateObject<UIResizableNode>(_Group, _ID);
		node.Create(_Rect, _Build);
		return node;
	}

	/// <summary>Sets the rect and makes the content.</summary>
	public void Create(Rect _Rect, Action<UINode> _Build)
	{
		m_Build = _Build;
		base.Create(_Rect);
		Rebuild();
	}

	/// <summary>Makes the content again for the current rect.</summary>
	public void Rebuild()
	{
		if (m_Building) return;
		m_Building = true;
		RemoveAllNodes();
		if (m_Build != null) m_Build(this);
		m_Building = false;
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		if (m_Build == null) { base.UpdateSizes(_Prev, _New); return; }
		if (_Prev.width != _New.width || _Prev.height != _New.height || _Prev.position != _New.position) Rebuild();
	}
}
