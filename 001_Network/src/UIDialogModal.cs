using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog over the screen: a root group of its priority covering the view, holding the content
/// made by the caller (centred for a size, placed for a rect). A modal dialog takes every touch that
/// its content leaves, so nothing behind it reacts; Escape closes a dialog that can be closed, a tap
/// outside closes one with HideIfClickedOut. A dialog with an id replaces the open one of that id.
/// </summary>
[AddComponentMenu("UI/Dialog Modal")]
public class UIDialogModal : UIDialog
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	/// <summary>How the dialog behaves.</summary>
	[Flags]
	public enum PropertyFlag
	{
		None = 0,
		/// <summary>Takes every touch its content leaves.</summary>
		Modal = 1,
		/// <summary>A touch outside the content closes it.</summary>
		HideIfClickedOut = 2,
		/// <summary>Appears without fading in.</summary>
		NoFadeIn = 4,
		/// <summary>Goes without fading out.</summary>
		NoFadeOut = 8,
		/// <summary>The back key (Escape) is left to others.</summary>
		UnlockBackButton = 16
	}

	/// <summary>The id of dialogs that do not replace each other.</summary>
	public const string DEFAULT_ID = "dialog_default";

	/// <summary>The size of a text dialog.</summary>
	public static readonly UISize DEFAULT_SIZE = new UISize(740f, 100f);

	#endregion
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private string m_ID = DEFAULT_ID;
	private UINode m_Content = null;
	private bool m_CanClose = true;
	private Action m_Close = null;
	private Action m_ShowAction = null;
	private Func<bool> m_CanAutoHide = null;
	private UIPriority m_Priority = UIPriority.Dialog;
	private BehaviourType m_Behaviour = BehaviourType.HideIfHidden;
	private PropertyFlag m_Flags = PropertyFlag.Modal;
	private float m_HideDelay = 0f;
	private bool m_Overlay = false;
	private UINodeObserver m_Holder = null;
	private bool m_Removing = false;
	private Action m_Return = null;

	#endregion
	// -------------------------------------------------------------------------
	#region Instantiate
	// -------------------------------------------------------------------------

	/// <summary>A dialog of that size (centred), content made by the callback for the centred rect.</summary>
	public static UIDialogModal Instantiate(string _ID, UISize _Size, Func<Rect, UINode> _CreateContent, bool _CanClose = true, Action close = null, UIPriority priority = UIPriority.Dialog, UIDialog.BehaviourType behaviour = UIDialog.BehaviourType.HideIfHidden, Func<bool> blockModalCheck = null, float delayOnClose = 0f, bool overlay = false, float hide_delay = 0f, UIPriority? isPriority = null)
	{
		return Make(_ID, null, CenteredRect(_Size), true, _CreateContent, _CanClose, close, isPriority ?? priority, null, behaviour, blockModalCheck, PropertyFlag.Modal, Mathf.Max(delayOnClose, hide_delay), overlay);
	}

	/// <summary>A dialog of that size tied to a holder (removed with it).</summary>
	public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, UISize _Size, Func<Rect, UINode> _CreateContent, bool _CanClose = true, Action close = null, UIPriority priority = UIPriority.Dialog, Action _ShowAction = null, UIDialog.BehaviourType behaviour = UIDialog.BehaviourType.HideIfHidden, Func<bool> blockModalCheck = null, float hide_delay = 0f, UIPriority? isPriority = null, AudioClip _FrameSound = null, UIDialog.BehaviourType? _Behaviour = null)
	{
		return Make(_ID, _Holder, CenteredRect(_Size), true, _CreateContent, _CanClose, close, isPriority ?? priority, _ShowAction, _Behaviour ?? behaviour, blockModalCheck, PropertyFlag.Modal, hide_delay, false);
	}

	/// <summary>A dialog whose content sizes itself (centred).</summary>
	public static UIDialogModal Instantiate(string _ID, Func<Rect, UINode> _CreateContent, bool _CanClose = true, UIDialog.BehaviourType behaviour = UIDialog.BehaviourType.HideIfHidden, UIPriority priority = UIPriority.Dialog, Action close = null)
	{
		return Make(_ID, null, CenteredRect(new UISize(0f, 0f)), true, _CreateContent, _CanClose, close, priority, null, behaviour, null, PropertyFlag.Modal, 0f, false);
	}

	/// <summary>A dialog placed at the rect, with its flags.</summary>
	public static UIDialogModal Instantiate(string _ID, Rect _Rect, Func<Rect, UINode> _CreateContent, PropertyFlag _Flags, UIDialog.BehaviourType _Behaviour = UIDialog.BehaviourType.HideIfHidden, UIPriority _Priority = UIPriority.Dialog, Action close = null, float hide_delay = 0f)
	{
		return Make(_ID, null, _Rect, false, _CreateContent, (_Flags & PropertyFlag.UnlockBackButton) == 0, close, _Priority, null, _Behaviour, null, _Flags, hide_delay, false);
	}

	/// <summary>A dialog placed at the rect, tied to a holder, with its flags.</summary>
	public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, Rect _Rect, Func<Rect, UINode> _CreateContent, PropertyFlag _Flags, UIDialog.BehaviourType _Behaviour = UIDialog.BehaviourType.HideIfHidden, UIPriority _Priority = UIPriority.Dialog, Action close = null, float hide_delay = 0f)
	{
		return Make(_ID, _Holder, _Rect, false, _CreateContent, (_Flags & PropertyFlag.UnlockBackButton) == 0, close, _Priority, null, _Behaviour, null, _Flags, hide_delay, false);
	}

	private static Rect CenteredRect(UISize _Size)
	{
		Rect view = UICamera.viewPort;
		return new Rect(Mathf.Floor((view.width - _Size.width) * 0.5f), Mathf.Floor((view.height - _Size.height) * 0.5f), _Size.width, _Size.height);
	}

	private static UIDialogModal Make(string _ID, UINodeObserver _Holder, Rect _Rect, bool _Center, Func<Rect, UINode> _CreateContent, bool _CanClose, Action _Close, UIPriority _Priority, Action _ShowAction, BehaviourType _Behaviour, Func<bool> _CanAutoHide, PropertyFlag _Flags, float _HideDelay, bool _Overlay)
	{
		string id = string.IsNullOrEmpty(_ID) ? DEFAULT_ID : _ID;
		if (id != DEFAULT_ID)
		{
			// A dialog of the same id is replaced.
			UIDialogModal old = Find(id);
			if (old.IsNotNULL()) old.Remove(false);
		}

		UIDialogModal dialog = UITools.CreateObject<UIDialogModal>(null, id);
		dialog.m_ID = id;
		dialog.m_CanClose = _CanClose;
		dialog.m_Close = _Close;
		dialog.m_ShowAction = _ShowAction;
		dialog.m_Priority = _Priority;
		dialog.m_Behaviour = _Behaviour;
		dialog.m_CanAutoHide = _CanAutoHide;
		dialog.m_Flags = _Flags;
		dialog.m_HideDelay = _HideDelay;
		dialog.m_Overlay = _Overlay;
		UIRender.RegisterGroup(dialog, UICamera.viewPort, _Priority);
		DialogManager.instance.Add(dialog, _Behaviour);
		s_Open.Add(dialog);

		if (_Holder != null)
		{
			dialog.m_Holder = _Holder;
			_Holder.Observe(dialog);
		}

		if (_CreateContent != null)
		{
			UINode content = _CreateContent(_Rect);
			if (content.IsNotNULL())
			{
				dialog.LinkChild(content);
				dialog.m_Content = content;
				if (_Center) dialog.CenterContent();
			}
		}
		if (_ShowAction != null) _ShowAction();
		return dialog;
	}

	private static readonly List<UIDialogModal> s_Open = new List<UIDialogModal>();

	/// <summary>The open dialog of that id, or null.</summary>
	public static UIDialogModal Find(string _ID)
	{
		s_Open.RemoveAll(d => d.IsNULL());
		foreach (UIDialogModal d in s_Open) if (d.m_ID == _ID) return d;
		return null;
	}

	/// <summary>The open dialogs, front-most last.</summary>
	public static List<UIDialogModal> OpenDialogs
	{
		get
		{
			s_Open.RemoveAll(d => d.IsNULL());
			return new List<UIDialogModal>(s_Open);
		}
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	public override string ID { get { return m_ID; } }

	/// <summary>The content node.</summary>
	public UINode Content { get { return m_Content; } }

	/// <summary>The content's rect (setting it moves and sizes the content).</summary>
	public Rect DialogRect
	{
		get { return m_Content.IsNotNULL() ? m_Content.Rect : RectInLCS; }
		set { if (m_Content.IsNotNULL()) m_Content.Rect = value; }
	}

	/// <summary>The dialog's priority among the root groups.</summary>
	public UIPriority Priority { get { return m_Priority; } }

	/// <summary>How the dialog hides with the others.</summary>
	public BehaviourType Behaviour { get { return m_Behaviour; } }

	/// <summary>The dialog's flags.</summary>
	public PropertyFlag Flags { get { return m_Flags; } }

	/// <summary>Escape (or the close button) may close the dialog.</summary>
	public bool CanClose { get { return m_CanClose; } set { m_CanClose = value; } }

	/// <summary>The dialog may be hidden by the others now.</summary>
	public bool CanAutoHide { get { return m_CanAutoHide == null || m_CanAutoHide(); } }

	/// <summary>The delay asked before hiding (kept for the callers).</summary>
	public float HideDelay { get { return m_HideDelay; } }

	/// <summary>The dialog draws over the view without dimming it.</summary>
	public bool Overlay { get { return m_Overlay; } }

	private void CenterContent()
	{
		Rect view = UICamera.viewPort;
		Rect r = m_Content.Rect;
		Vector2 delta = new Vector2(Mathf.Floor(view.center.x - r.center.x), Mathf.Floor(view.center.y - r.center.y));
		m_Content.Offset = m_Content.Offset + delta;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Show, hide, close
	// -------------------------------------------------------------------------

	public override void Hide() { gameObject.SetActive(false); }

	public override void Show()
	{
		gameObject.SetActive(true);
		if (m_ShowAction != null) m_ShowAction();
	}

	/// <summary>Raised each time the dialog is hidden (set inactive: Hide, Disable, or on its way out).</summary>
	public event Action OnHide;

	protected override void DoDisable()
	{
		base.DoDisable();
		if (OnHide != null) OnHide();
	}

	/// <summary>
	/// Run once when the dialog goes, whichever way it is closed (one of its buttons, the close
	/// button, Escape), after the button's own action.
	/// </summary>
	public Action Return
	{
		get { return m_Return; }
		set
		{
			if (m_Return == null && value != null) OnRemove += RunReturn;
			m_Return = value;
		}
	}

	private void RunReturn(UINode _Node)
	{
		Action ret = m_Return;
		m_Return = null;
		if (ret != null) ret();
	}

	/// <summary>Hides the dialog (immediate or not: there is no fade).</summary>
	public void Disable(bool _Immediate) { Disable(); }

	/// <summary>Closes the dialog as its close button does: the close action, else Remove.</summary>
	public void Close()
	{
		if (m_Close != null) m_Close();
		else Remove(true);
	}

	/// <summary>Removes the dialog (animated or not: there is no fade).</summary>
	public void Remove(bool _Animated)
	{
		if (m_Removing || Destroying) return;
		m_Removing = true;
		UIRender.UnregisterGroup(this);
		DialogManager.instance.Remove(this);
		s_Open.Remove(this);
		if (m_Holder != null) m_Holder.Unobserve(this);
		Remove();
	}

	/// <summary>The holder went: the dialog goes too.</summary>
	public void OnDestroyObserver()
	{
		m_Holder = null;
		if (this.IsNotNULL()) Remove(false);
	}

	protected override void DoDestroy()
	{
		UIRender.UnregisterGroup(this);
		DialogManager.instance.Remove(this);
		s_Open.Remove(this);
		base.DoDestroy();
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Events
	// -------------------------------------------------------------------------

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp | UIEventType.Scroll | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe; }
	}

	/// <summary>Gets what the content left: closes on Escape or a tap outside (by the flags); a modal dialog keeps the rest from the nodes behind.</summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		// The content gets the event first; the dialog gets what it leaves.
		base.OnProcessEvent(_Event);
		UIEventType type = _Event.Type;
		if (type == UIEventType.Used) return;
		if (type == UIEventType.Input)
		{
			if (_Event.KeyCode == KeyCode.Escape && m_CanClose && (m_Flags & PropertyFlag.UnlockBackButton) == 0)
			{
				UseEvent(_Event);
				Close();
			}
			else if ((m_Flags & PropertyFlag.Modal) != 0) UseEvent(_Event);
			return;
		}
		bool outside = m_Content.IsNULL() || !m_Content.HitTest(_Event.Position);
		if (type == UIEventType.TouchDown && outside && (m_Flags & PropertyFlag.HideIfClickedOut) != 0)
		{
			UseEvent(_Event);
			Close();
			return;
		}
		if ((m_Flags & PropertyFlag.Modal) != 0 && !m_Overlay) UseEvent(_Event);
		else if (!outside) UseEvent(_Event);
	}

	#endregion
}
