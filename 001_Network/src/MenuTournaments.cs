/*
 * Opens the tournaments menu as a multiview view, or a dialog when multiview is off. Before
 * creating the menu, Instantiate looks for an open tournament table of the requested desk type and
 * switches to it instead. In Mode2 only the two bottom slots are checked, and two non-tournament
 * tables there block the menu with an error. One static menu instance is reused: it is created on
 * first use, re-attached when it has lost its slot, or switched to. The view holds a background, a
 * caption panel and a tournaments list whose refresh callback rebuilds the list and the weekly
 * rating button.
 */
using System;
using UnityEngine;

public class MenuTournaments : MultiviewNode
{
    /// <summary>
    /// The single menu instance shared by every call to Instantiate.
    /// </summary>
    private static MenuTournaments m_MenuInstance = null;
    /// <summary>
    /// Root of the list and rating button. It is static, so each rebuild removes the previous node
    /// first.
    /// </summary>
    private static UINode m_TnNode = null;

    /// <summary>
    /// Adds Input to the base events so OnProcessEvent receives key presses such as Escape.
    /// </summary>
    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input; } }

    public MenuTournaments()
        : base()
    {
    }

    /// <summary>
    /// When multiview is off, the desk type is ignored and the dialog opens instead.
    /// </summary>
    public static void InstantiateMenuOrDialog(PokerTournamentDeskType? _TournamentType = null)
    {
        if (Account.instance.EnableMultiview)
            Instantiate(true, MultiviewSlot.All, _TournamentType);
        else
            UIDialogTournaments.Instantiate();
    }

    public static void Instantiate(bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.All, PokerTournamentDeskType? _TournamentType = null)
    {
        if (Account.instance.EnableMultiview)
        {
            // Outside Mode2, the first tournament table of a matching desk type ends the call. It
            // is switched to only when _Switch is set, and the menu is not opened either way.
            if (AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
            {
                foreach (MultiviewNode view in MultiviewManager.instance.Views)
                {
                    if (MenuUtils.IsTable(view) && ((view as Table)).Session.Tournament &&
                        ((view as Table)).Session.Table is PokerTableInfo &&
                        IsSameDeskTypes((((view as Table)).Session.Table as PokerTableInfo).TournamentDeskType, _TournamentType))
                    {
                        if (_Switch)
                        {
                            MultiviewManager.instance.SwitchToView(view.Slot);
                        }
                        return;
                    }
                }
            }
            else
            {
                MultiviewNode bottomLeftView = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft);
                MultiviewNode bottomRightView = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight);
                // Mode2 only checks further when both bottom slots hold tables. If either slot is
                // free, the code falls through and opens the menu.
                if (MenuUtils.IsTable(bottomLeftView) && MenuUtils.IsTable(bottomRightView))
                {
                    PokerTableInfo info1 = ((bottomLeftView as Table)).Session.Table as PokerTableInfo;
                    PokerTableInfo info2 = ((bottomRightView as Table)).Session.Table as PokerTableInfo;
                    // Two ordinary tables fill both bottom slots, leaving no room for the menu, so
                    // an error is shown and logged.
                    if (!((bottomLeftView as Table)).Session.Tournament && !((bottomRightView as Table)).Session.Tournament)
                    {
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TOO_MANY_TABLES"), true, UIDialog.BehaviourType.HideIfHidden);
                        StatisticManager.LogErrorMessage("ERROR_TOO_MANY_TABLES");
                        return;
                    }

                    // The left slot is tried before the right. This branch switches whatever the
                    // value of _Switch.
                    if ((bottomLeftView as Table).Session.Tournament && info1 != null &&
                        IsSameDeskTypes(info1.TournamentDeskType, _TournamentType))
                    {
                        MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomLeft);
                        return;
                    }
                    else if ((bottomRightView as Table).Session.Tournament && info2 != null &&
                        IsSameDeskTypes(info2.TournamentDeskType, _TournamentType))
                    {
                        MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomRight);
                        return;
                    }
                }
            }
        }

        // Three cases: no instance yet, an instance detached from every slot, or an instance
        // already shown.
        if (m_MenuInstance.IsNULL())
        {
            m_MenuInstance = MenuUtils.CreateAndAttachView<MenuTournaments>(GetSlot(_Slot), _Switch);
        }
        else if (MultiviewManager.instance.GetSlotByView(m_MenuInstance) == null)
        {
            // Here the instance exists but GetSlotByView found no slot for it, so it is
            // re-attached rather than rebuilt.
            MenuUtils.AttachView(GetSlot(_Slot), m_MenuInstance, _Switch);
        }
        else
        {
            MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
        }
    }

    public static void DestroyInstance()
    {
        if (m_MenuInstance.IsNotNULL())
            m_MenuInstance.Remove();
    }

    public override void OnShow()
    {
        base.OnShow();
        // Tournament data is read again every time the menu is shown.
        TournamentManager.instance.Read();
    }

    protected override void DoAwake()
    {
        base.DoAwake();

        Create(UICamera.viewPort);

        CreateViews();
    }

    protected override void OnEnableView()
    {
        base.OnEnableView();
        gameObject.SetActive(true);
    }

    protected override void OnDisableView()
    {
        base.OnDisableView();
        gameObject.SetActive(false);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);

        // Escape returns to the main menu and consumes the event.
        if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
        {
            MenuMain.Instantiate();
            UseEvent(_Event);
        }
    }

    private void CreateViews()
    {
        UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

        // The HD layout shifts the content down by 64 and raises the list by 35, where other
        // builds lower it by 30.
        float margin = AppConfig.IS_HD ? 64 : 0;
        UINode node = UINode.Create(this, "TnContent", new Rect(0, margin, RectInLCS.width, RectInLCS.height));

        Rect infoRect = new Rect(10, 10, RectInLCS.width - 20, 76);
        UINode virtualTopPanelNode = UINode.Create(node, "top_panel", infoRect);
        UIImage.Create(virtualTopPanelNode, "top_panel_img", virtualTopPanelNode.RectInLCS, UIRender.GetStyle("tournaments_top_panel"));
        UIText.Create(virtualTopPanelNode, "top_panel_label", virtualTopPanelNode.RectInLCS, Language.Get("TOURNAMENTS_MAIN_CAPTION"), UIRender.GetStyle("tournaments_top_panel_label"));
        // The multiview button appears only in non-HD builds with multiview enabled.
        if (Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            UINode virtualMultiviewNode = UINode.Create(virtualTopPanelNode, "multi_view_button_node",
                new Rect(0, -10, RectInLCS.width, RectInLCS.height));
            UIMultiviewButton.Create(virtualMultiviewNode, "multi_view_button",
                new Rect(virtualTopPanelNode.RectInLCS.width - 118, -23, 120, 120), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect);
        }

        CreateTournamentsButtons(node, AppConfig.IS_HD ? -35 : 30);
    }

    /// <summary>
    /// An explicit slot is kept as given. All maps to BottomLeft, or in Mode2 to BottomRight when
    /// BottomLeft holds a table, even if BottomRight holds one too.
    /// </summary>
    private static MultiviewSlot GetSlot(MultiviewSlot _Slot)
    {
        MultiviewSlot retVal = MultiviewSlot.BottomLeft;
        if (_Slot != MultiviewSlot.All)
            retVal = _Slot;
        else if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
        {
            if (MenuUtils.IsTable(MultiviewManager.instance.GetViewInSlot(retVal)))
                retVal = MultiviewSlot.BottomRight;
        }
        return retVal;
    }

    private void CreateTournamentsButtons(UINode _Parent, float _HeightOffset)
	{
		// Removing the previous node keeps repeated refreshes from stacking lists.
		if (m_TnNode.IsNotNULL())
		{
            m_TnNode.Remove();
			m_TnNode = null;
		}
        
        m_TnNode = UINode.Create(_Parent, "tournaments_node", _Parent.RectInLCS);

        // The list is created with an empty rect and then centred using its own rect. For example,
        // a centre of (400, 300), a 200x100 list and an offset of 30 give an offset of (300, 280).
        UINode listNode = UITournamentsList.Create(m_TnNode, "tournaments_list", new Rect(0, 0, 0, 0), null, () => 
        {
            CreateTournamentsButtons(_Parent, _HeightOffset);
        } );
        listNode.Offset = new Vector2(m_TnNode.Rect.center.x - listNode.Rect.width / 2, m_TnNode.Rect.center.y - listNode.Rect.height / 2 + _HeightOffset);

  		// The previous-weekly rating button needs a previous tournament, plus a current or next
  		// weekly tournament or a recent finish. It sits just below the list, inset 20 on each
  		// side.
  		if (TournamentManager.instance.PreviousWeeklyTournament != null)
		{
			if (TournamentManager.instance.CurrentWeeklyTournament != null ||
			    TournamentManager.instance.NextWeeklyTournament != null ||
			    TournamentManager.instance.PreviousWeeklyTournament.FinishedRecently)
			{
				UIButton.Create(m_TnNode, "tournaments_weekly_button__rating_prev", 
				                new Rect(m_TnNode.Rect.center.x - listNode.Rect.width / 2 + 20, m_TnNode.Rect.center.y + listNode.Rect.height / 2 + _HeightOffset,
				                         listNode.Rect.width - 40, 30 ),
				                Language.Get("TOURNAMENTS_WEEKLY_RATING_PREV").ToUpperInvariant(),
				                UIRender.GetStyle("tournaments_weekly_rating_prev_label"),
				                () => { UIDialogWeeklyTournamentRating.Instantiate(TournamentManager.instance.PreviousWeeklyTournament); } );
			}
		}
    }

    /// <summary>
    /// A null request matches any desk type. Otherwise the types must be equal, except that any two
    /// Shootout rounds count as the same; for example, ShootoutRound1 matches a request for
    /// ShootoutRound3.
    /// </summary>
    private static bool IsSameDeskTypes(PokerTournamentDeskType _DeskType1, PokerTournamentDeskType? _DeskType2)
    {
        return _DeskType2 == null ? true :
            _DeskType1 == _DeskType2.Value ? true :
            (_DeskType1 == PokerTournamentDeskType.ShootoutRound1 || _DeskType1 == PokerTournamentDeskType.ShootoutRound2 || _DeskType1 == PokerTournamentDeskType.ShootoutRound3) &&
            (_DeskType2.Value == PokerTournamentDeskType.ShootoutRound1 || _DeskType2.Value== PokerTournamentDeskType.ShootoutRound2 || _DeskType2.Value == PokerTournamentDeskType.ShootoutRound3);
    }
}
