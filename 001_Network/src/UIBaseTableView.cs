using System;
using UnityEngine;

/// <summary>
/// Base of the lobby's table cards (UIPokerTableView, UIRouletteTableView): a card drawn at a
/// design size and scaled to fit the list (Scale, ScaleRect), an Origin node that holds its
/// content, and the enabled state of the card that is centred in the list (EnableCtrls; m_Phase
/// runs the subclasses' appear animation). A tap on a card that is not centred centres it; a
/// second tap on the centred card plays (DoPlay), the subclasses' buttons call DoPlay / DoView.
/// </summary>
public abstract class UIBaseTableView : UITableItem
{
	#region Constants

	/// <summary>Two taps within this time on the centred card play.</summary>
	private const float DOUBLE_TAP_TIME = 0.5f;

	#endregion

	#region Fields

	/// <summary>True while the card is the centred (selected) one.</summary>
	protected bool m_Enabled = false;

	/// <summary>Appear animation phase: starts at EnableCtrls' _Phase, the subclasses advance it.</summary>
	protected float m_Phase = 0f;

	private UINode m_Origin;
	private float m_Scale = 1f;
	private UIDraggable m_List;
	private UILobbyController m_Controller;
	private UILobbyController.UISettings m_Settings;
	private float m_LastTapTime = -10f;

	#endregion

	#region Properties

	/// <summary>The size the card is designed at (scaled by Scale to fit the list).</summary>
	protected virtual Vector2 DesignSize
	{
		get { return AppConfig.IS_HD ? new Vector2(600f, 470f) : new Vector2(600f, 500f); }
	}

	/// <summary>The node that holds the card's content, covering the whole card.</summary>
	public UINode Origin { get { return m_Origin; } }

	/// <summary>Design to screen scale of the card.</summary>
	public float Scale { get { return m_Scale; } }

	/// <summary>True while the card is centred and its controls are on.</summary>
	public new bool Enabled { get { return m_Enabled; } }

	public UILobbyController Controller { get { return m_Controller; } }

	public UILobbyController.UISettings Settings { get { return m_Settings; } }

	/// <summary>The draggable list the card lives in.</summary>
	public UIDraggable List { get { return m_List; } }

	/// <summary>The style of an empty seat's avatar.</summary>
	protected UIStyle AvatarStyle
	{
		get { return UIRender.GetStyle(AppConfig.IS_HD ? "lobby_avatar_empty_hd" : "lobby_avatar_empty"); }
	}

	#endregion

	#region Create

	/// <summary>
	/// Sizes the card to fit _MaxTableWidth x _MaxTableHeight and creates Origin; the subclasses
	/// add their content after calling it.
	/// </summary>
	protected virtual void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
	{
		m_Settings = _Settings ?? (_Controller != null ? _Controller.Settings : new UILobbyController.UISettings());
		m_List = _List;
		m_Controller = _Controller;

		Vector2 design = DesignSize;
		float scaleX = _MaxTableWidth > 0f ? _MaxTableWidth / design.x : 1f;
		float scaleY = _MaxTableHeight > 0f ? _MaxTableHeight / design.y : 1f;
		m_Scale = Mathf.Max(0.1f, Mathf.Min(scaleX, scaleY));

		base.Create(new Rect(0f, 0f, design.x * m_Scale, design.y * m_Scale));
		m_Origin = UINode.Create(this, "origin", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), false);
	}

	#endregion

	#region Methods

	/// <summary>A rect of the design space in the card's space.</summary>
	public Rect ScaleRect(Rect _Rect)
	{
		return new Rect(_Rect.x * m_Scale, _Rect.y * m_Scale, _Rect.width * m_Scale, _Rect.height * m_Scale);
	}

	/// <summary>
	/// Turns the card's controls on (centred card) or off; a change restarts the appear animation
	/// at _Phase.
	/// </summary>
	public virtual void EnableCtrls(bool _Enable, float _Phase = 0.01f)
	{
		if (_Enable != m_Enabled || !_Enable)
		{
			m_Phase = _Phase;
		}
		m_Enabled = _Enable;
	}

	/// <summary>
	/// How big the card shows in the list: 1 when centred, smaller the further it is from the
	/// centre of the list's view.
	/// </summary>
	public float GetScale()
	{
		if (m_List.IsNULL())
			return m_Enabled ? 1f : 0f;

		Rect view = m_List.RectInWCS;
		Rect self = RectInWCS;
		float width = Mathf.Max(1f, self.width);
		float distance = Mathf.Abs(self.center.x - view.center.x);
		return Mathf.Clamp01(1f - distance / width);
	}

	/// <summary>A tap on the card: centres it, a double tap on the centred card plays.</summary>
	protected void TapToTable()
	{
		if (TableInfo == null || m_Controller == null)
			return;

		if (!m_Enabled || m_Controller.CurrentTable != TableInfo)
		{
			m_LastTapTime = Time.time;
			m_Controller.SelectTable(TableInfo, false);
			return;
		}

		if (Time.time - m_LastTapTime <= DOUBLE_TAP_TIME)
		{
			m_LastTapTime = -10f;
			DoPlay();
		}
		else
		{
			m_LastTapTime = Time.time;
		}
	}

	/// <summary>Sit at the table.</summary>
	protected abstract void DoPlay();

	/// <summary>Watch the table.</summary>
	protected abstract void DoView();

	#endregion
}
