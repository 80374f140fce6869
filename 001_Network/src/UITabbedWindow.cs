/*
 * Builds a dialog with a row of tab headers above a framed content area and shows the content of
 * one page at a time. Each page gets two header nodes: an inactive one whose button calls
 * SwitchToPage, and an active one drawn without a button; a switch shows the matching one. The
 * caller's creation delegate builds page content the first time the page is selected, under a
 * shared root node, and afterwards that content is hidden rather than destroyed. A switch
 * cross-fades the old and new content through their color attribute alpha in a coroutine.
 * StopProcess ends the fade and hides the old content, and it runs before each switch and when the
 * window is disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;

public class UITabbedWindow : UINode {
	public enum ViewMode {
		Window,
		FullScreen,
		HDFullScreen,
	}
	
	/// <summary>
	/// Fade length in seconds; at 60 frames per second, time rises by about 0.056 per frame and the
	/// fade ends after about 18 frames.
	/// </summary>
	private const Single TAB_CHANGE_TIME = 0.3f;
	
	/// <summary>
	/// The caller fills in GetCount, Type and Title; the window fills in Root, Active and Inactive.
	/// </summary>
	public class DialogPage {
		public Func<Int32> GetCount;
		public Enum Type;
		public String Title;
		public UINode Root;		// Actual show content
		public UINode Active;		// Node with active state
		public UINode Inactive;		// Node with inactive state
	}
	private DialogPage m_Active;
	private DialogPage[] m_Pages;
	private ViewMode m_ViewMode;
	private Func<UINode, Rect, Enum, UINode> m_Creation;

	/// <summary>
	/// Page being faded out. It is set only between a switch and the next StopProcess, which hides
	/// its Root and clears this field.
	/// </summary>
	private DialogPage m_Inactive;

	private IEnumerator m_Process;
	
	private UINode m_Root;
	
	/// <summary>
	/// Content area: the whole rect minus the top 49 units, which hold the tab header row.
	/// </summary>
	private Rect BackWindowRect {
		get {
			return new RectOffset(0, 0, 64 - 15, 0).Remove(RectInLCS);
		}
	}
	
	public event Action<DialogPage, DialogPage> OnPageChanged;
	
	public DialogPage ActivePage {
		get { return m_Active; }
	}
	public UIButton CloseButton {
		get; private set;
	}
	
	public static UITabbedWindow Create(UINode _Group, String _ID, Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, Boolean _Preload, Action _CloseAction = null) {
		UITabbedWindow t_Window = UITools.CreateObject<UITabbedWindow>(_Group, _ID);
		t_Window.Create(_Rect, _Active, _Pages, _Creation, _ViewMode, _Preload, _CloseAction);
		return t_Window;
	}

	protected override void DoDisable(){
		base.DoDisable();
		StopProcess();
	}

	public void Create(Rect _Rect, Enum _Active, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _Creation, ViewMode _ViewMode, Boolean _Preload, Action _CloseAction) {
		base.Create(_Rect);
		
		m_Creation = _Creation;
		m_Pages = _Pages;
		m_ViewMode = _ViewMode;
		
		UIStyle t_Window = m_ViewMode == ViewMode.FullScreen || m_ViewMode == ViewMode.HDFullScreen? UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_multiview_hd" : "dialog_window_multiview") : UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window");
		UIStyle t_Button = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_page_button_hd" : "dialog_page_button");
		UIStyle t_ButtonText = UIRender.GetStyle(AppConfig.IS_HD ? "dialog_page_button_text_hd" : "dialog_page_button_text");
		UIStyle t_BackStyle = UIRender.GetStyle("dialog_background");
		// Tabs split the width evenly after a margin of 100 in FullScreen or 30 otherwise; e.g.
		// 1000 wide in Window mode with 4 pages gives 242.5 per tab, and t_Offset spans x 20 to
		// 252.5, leaving a 10 gap between tabs.
		Single t_PageWidth = (RectInLCS.width - (m_ViewMode == ViewMode.FullScreen ? 100 : 30)) / (Single)_Pages.Length;
		Rect t_Offset = Rect.MinMaxRect(20, 0, 20 + t_PageWidth - 10, BackWindowRect.yMin);
		
		Rect t_Page = t_Offset;
		
		// first
		for(Int32 i = 0; i < m_Pages.Length; ++i) {
			// t_P is declared inside the loop so each button lambda captures its own page.
			DialogPage t_P = _Pages[i];
			t_P.Inactive = UIResizableNode.Create(this, "ResizableNode", t_Button.Padding.Remove(t_Page), (_Node) => {
				UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Active, t_BackStyle, false);
				UIText.Create(_Node, "text", _Node.RectInLCS, t_P.Title, t_ButtonText, false);
				UIButton.Create(_Node, "page_button", t_Button.AddPaddingToRect(_Node.RectInLCS), String.Empty, t_Button, () => SwitchToPage(t_P.Type, false), null);
			});

			t_Page.x += t_PageWidth;
		}

		UIImage.Create(this, "background", m_ViewMode == ViewMode.FullScreen? new Rect(0, this.BackWindowRect.yMin, UICamera.width, this.BackWindowRect.height): BackWindowRect, UIStyleStateType.Normal, t_BackStyle, false);
		UIUtils.CreateDialogFrame(this, "frame", BackWindowRect, t_Window, null, null, null);
		
		t_Page = t_Offset;
		
		for(Int32 i = 0; i < m_Pages.Length; ++i) {
			DialogPage t_P = m_Pages[i];
			t_P.Active = UIResizableNode.Create(this, "ResizableNode", t_Button.Padding.Remove(t_Page), (_Node) => {
				UIImage.Create(_Node, "page_back", _Node.RectInLCS, UIStyleStateType.Normal, t_BackStyle, false);
				UIText.Create(_Node, "text", _Node.RectInLCS, t_P.Title, t_ButtonText, false);
				UIImage.Create(_Node, "page_label", t_Button.AddPaddingToRect(_Node.RectInLCS), UIStyleStateType.Normal, t_Button, false);
			});
		
			// Places the count badge at the right edge of each tab; the badge reads the page's
			// GetCount delegate.
			UILabelInCircle.Create(this, "page_count" + i, new Vector2(t_Page.xMax + 2, t_Page.yMin + (AppConfig.IS_HD ? 4 : 8)), t_P.GetCount, TextAnchor.MiddleRight, null, AppConfig.IS_HD ? 21 : -1);

			t_Page.x += t_PageWidth;
		}
		
		m_Root = UINode.Create(this, "root_for_content", RectInLCS, false);
		
		// Preloading builds content for every other page first; each preloaded page is hidden by
		// StopProcess during the following immediate switch, and the final call leaves _Active
		// shown.
		if(_Preload)
			foreach(DialogPage t_P in _Pages)
				if(!t_P.Type.Equals(_Active))
					SwitchToPage(t_P.Type, true);
		
		SwitchToPage(_Active, true);

		if( _CloseAction != null ) {
			CloseButton = UIUtils.CreateDialogFrameButtonClose(this, BackWindowRect, t_Window, _CloseAction);
			// Widens the parent's touch offset to cover this window's touch offset.
			if(Parent.IsNotNULL())
				Parent.TouchOffset = Parent.TouchOffset.EnlargeAround( TouchOffset );
		}
	}

	public void SwitchToPage(Enum _Page, Boolean _Immediate = false) {
		StopProcess();

		// The outgoing page is kept for fading out only if its content exists.
		if(m_Active != null && m_Active.Root.IsNotNULL()) {
			m_Inactive = m_Active;
		}

		// If no page has this type, m_Active becomes null, every header turns to its inactive
		// form, and the old content fades out.
		m_Active = m_Pages.FirstOrDefault(pg => pg.Type.Equals(_Page));
		
		if(m_Active != null && m_Creation != null) {
			if(m_Active.Root.IsNULL()) {
				// Content padding depends on the view mode and is taken out of the content area
				// before the delegate builds the page.
				RectOffset t_WindowPadding = m_ViewMode == ViewMode.FullScreen || m_ViewMode == ViewMode.HDFullScreen? new RectOffset(0, 0, 64 - 46, 2) : new RectOffset(12, 12, 12, 5);
				m_Active.Root = m_Creation(m_Root, t_WindowPadding.Remove(BackWindowRect), m_Active.Type);
			
				if (m_Active.Root.IsNotNULL()) {
					m_Active.Root.EnableAttribute(UIAttributeColor.ID);
				} else {
					// If the delegate returns no node, the switch is abandoned: the previous page
					// becomes active again, and no headers change and no event is raised.
					m_Active = m_Inactive;
					m_Inactive = null;
					return;
				}
			} else {

				m_Active.Root.gameObject.SetActive(true);
			}
		}
		
		// When the page already shown is selected again, m_Inactive equals m_Active, so the
		// headers and the fade are skipped. OnPageChanged still fires with the same page twice,
		// and the field is then cleared so StopProcess will not hide that page.
		if(m_Active != m_Inactive) {
			foreach(DialogPage t_P in m_Pages) {
				if(t_P.Active.IsNotNULL())
					t_P.Active.gameObject.SetActive(t_P.Type.Equals(_Page));
				if(t_P.Inactive.IsNotNULL())
					t_P.Inactive.gameObject.SetActive(!t_P.Type.Equals(_Page));
			}

			if(_Immediate) {
				// An immediate switch uses StopProcess to hide the old content and set the new
				// content's alpha to 1 at once.
				StopProcess();
			} else {
				StartCoroutine( m_Process = SwitchToPageCoroutine() );
			}
		}
		
		if(OnPageChanged != null)
			OnPageChanged(m_Inactive, m_Active);

		if(m_Inactive == m_Active)
			m_Inactive = null;
	}

	private IEnumerator SwitchToPageCoroutine() {
		Print.Log("Switch page animation");

		// Either color attribute may be missing, in which case that side of the fade is skipped;
		// new roots get the attribute enabled on creation.
		UIAttributeColor prevClr = m_Inactive != null && m_Inactive.Root.IsNotNULL()? m_Inactive.Root.GetAttribute( UIAttributeColor.ID ) as UIAttributeColor : null;
		UIAttributeColor currClr = m_Active != null && m_Active.Root.IsNotNULL()? m_Active.Root.GetAttribute( UIAttributeColor.ID ) as UIAttributeColor : null;

		Single time = 0f;
		if(prevClr != null) prevClr.Alpha = 1f;
		if(currClr != null) currClr.Alpha = 0f;

		do {
			yield return null;

			// If the window is destroyed mid-fade, the coroutine exits without touching any node.
			if(this.IsNULL())
				yield break;

			// Clamp01 makes time reach exactly 1, which is what ends the loop.
			time = Mathf.Clamp01(time + Time.deltaTime / TAB_CHANGE_TIME);

			if( prevClr != null )
				prevClr.Alpha = 1f - time;

			if( currClr != null )
				currClr.Alpha = time;

		} while(time != 1f);

		// Finishing the fade runs the same cleanup as an interrupted one, which hides the previous
		// content.
		StopProcess();
	}
	
	private void StopProcess() {
		if(m_Process != null)
			StopCoroutine(m_Process);

		if(m_Active != null && m_Active.Root.IsNotNULL()) {
			UIAttributeColor t_UIAttributeColor = m_Active.Root.GetAttribute( UIAttributeColor.ID ) as UIAttributeColor;
			if(t_UIAttributeColor != null)
				t_UIAttributeColor.Alpha = 1f;
		}

		if(m_Inactive != null && m_Inactive.Root.IsNotNULL()) {
			m_Inactive.Root.gameObject.SetActive(false);
		}

		m_Process = null;
		m_Inactive = null;
	}
}
