/*
 * Drives the poker action buttons and raise slider for the local manual player at one table. The
 * static Create picks the HD or SD subclass, and the instance Create binds the table, subscribes
 * to the sit-out event and builds a hidden action-info bar; the HD subclass then builds the
 * buttons itself. Phase changes arrive through EventSink, are filtered by the table, and are
 * routed by SetPanelStateForPlayerPhase to per-phase methods. Those methods switch between instant
 * buttons, which act at once, and deferred toggles, which store a preselected action on the
 * player. The HD subclass keeps its buttons in the table's screen animator and restyles them by
 * combining ButtonType flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Subclasses supply the parent node and rectangles for the five poker buttons, and decide how
/// deferred buttons are hidden.
/// </summary>
public abstract class GUIPokerControlBar : GUIControlBarWithRaiseBase
{
	#region UINode

	/// <summary>
	/// Parent for the buttons built in CreateScreenButtons; it is also returned as RaiseButtonNode.
	/// </summary>
	protected abstract UINode RootForControlButtons
	{
		get;
	}

	protected abstract Rect FoldRect
	{
		get;
	}

	protected abstract Rect CheckFoldRect
	{
		get;
	}

	protected abstract Rect CheckRect
	{
		get;
	}

	protected abstract Rect CallRect
	{
		get;
	}

	protected abstract Rect CallAnyRect
	{
		get;
	}

	#endregion

	#region Variables

	/// <summary>
	/// Created on the table's board in Create. It is shown only in the DoingStake phase, with the
	/// check, call and raise values, and hidden in every other phase.
	/// </summary>
	private UIPokerActionInfoBar m_PokerActionsBar;

	#endregion
	#region Properties

	/// <summary>
	/// Set once in Create, even when the table is not a Poker; in that case the Poker property
	/// below is null.
	/// </summary>
	protected PokerBase Table
	{
		get;
		private set;
	}

	protected Poker Poker
	{
		get
		{
			return (this.Table as Poker);
		}
	}

	/// <summary>
	/// Re-scans the player list on every read and takes the first PlayerManualPoker. Null when
	/// there is no Poker, no player list or no manual player.
	/// </summary>
	protected PlayerManualPoker ManualPlayer
	{
		get
		{
			if (Poker.IsNULL() || Poker.Players == null)
				return null;
			return Poker.Players.OfType<PlayerManualPoker>().FirstOrDefault();
		}
	}

	public virtual GUIPokerScreenButton ButtonFold
	{
		get;
		set;
	}

	public virtual GUIPokerScreenButton ButtonCheckFold
	{
		get;
		set;
	}

	public virtual GUIPokerScreenButton ButtonCheck
	{
		get;
		set;
	}

	public virtual GUIPokerScreenButton ButtonCall
	{
		get;
		set;
	}

	public virtual GUIPokerScreenButton ButtonCallAny
	{
		get;
		set;
	}

	protected GUIPokerScreenButton SitOutLabel
	{
		get;
		set;
	}

	protected UISpeechRec SpeechRec
	{
		get;
		set;
	}

	public override UINode RaiseButtonNode
	{
		get
		{
			return RootForControlButtons;
		}
	}

	protected override GameID GameIdentify
	{
		get
		{
			return GameID.POKER;
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp | UIEventType.Input;
		}
	}

	/// <summary>
	/// Lower slider bound: Raise if positive, else Bet if positive, else 0. For example, Raise 0
	/// and Bet 40 gives 40. A missing player or config logs an error and gives 0.
	/// </summary>
	protected override double Min
	{
		get
		{
			if (ManualPlayer == null)
			{
				Poker.LogError("ManualPlayer is null!");
				return 0.0;
			}
			if (ManualPlayer.StakeConfig == null)
			{
				Poker.LogError("ManualPlayer.StackConfig is null!");
				return 0.0;
			}
			double min = 0.0;
			if (ManualPlayer.StakeConfig.Raise > 0)
				min = (double)ManualPlayer.StakeConfig.Raise;
			else if (ManualPlayer.StakeConfig.Bet > 0)
				min = (double)ManualPlayer.StakeConfig.Bet;
			return min;
		}
	}

	protected override double Max
	{
		get
		{
			if (ManualPlayer == null)
			{
				Poker.LogError("ManualPlayer is null!");
				return 0.0;
			}
			if (ManualPlayer.StakeConfig == null)
			{
				Poker.LogError("ManualPlayer.StackConfig is null!");
				return 0.0;
			}
			return ManualPlayer.StakeConfig.Max;
		}
	}

	/// <summary>
	/// True when the player's money exceeds Max by less than 0.1, so the maximum stake is
	/// effectively all chips. For example, money 500 and Max 499.95 gives 0.05, which is true. Also
	/// true when there is no manual player.
	/// </summary>
	protected override bool MaxIsAllMoney
	{
		get
		{
			if (ManualPlayer == null)
			{
				Poker.LogError("ManualPlayer is null!");
				return true;
			}
			return (ManualPlayer.Money - Max) < 0.1;
		}
	}

	#endregion

	protected abstract void HideDeferredActionsButtons();

	/// <summary>
	/// Creates the HD or SD subclass from a named object under the parent, depending on
	/// AppConfig.IS_HD, then runs the instance Create on it.
	/// </summary>
	public static GUIPokerControlBar Create(UINode _Parent, Rect _Rect, PokerBase _Table)
	{
		GUIPokerControlBar bar;
		if (AppConfig.IS_HD)
			bar = UITools.CreateObject<GUIPokerControlBarHD>(_Parent, "GUIPokerScreenPanelHD");
		else
			bar = UITools.CreateObject<GUIPokerControlBarSD>(_Parent, "GUIPokerScreenPanelSD");

		bar.Create(_Rect, _Table);
		return bar;
	}

	/// <summary>
	/// A null or non-Poker table is only logged; Table is still assigned and creation continues.
	/// </summary>
	public virtual void Create(Rect _Rect, PokerBase _Table)
	{
		base.Create(_Rect);

		if (_Table.IsNULL())
			Print.Log("_Table is null!");
		else if (!(_Table is Poker))
			Print.Log("_Table is not Poker!");
		Table = _Table;

		// The sit-out countdown is wired only when the table really is a Poker.
		if (Poker.IsNotNULL())
			Poker.PlayerSitOut += Poker_PlayerSitOut;
		m_PokerActionsBar = UIPokerActionInfoBar.Instantiate(_Table.Board);
		m_PokerActionsBar.Hide();
	}

	protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node)
	{
		GUIPokerScreenButton btn = GUIPokerScreenButton.Create(_Node, "raise_screenbutton", _ButtonRect, Language.Get("POKER_PANEL_RAISE_DEFAULT"));
		return btn;
	}

	protected override void CreateScreenButtons()
	{
		// Fold and Check get both an instant and a deferred handler. CheckFold and CallAny are
		// deferred only, and Call is instant only. All five are built before the base buttons.
		ButtonFold = GUIPokerScreenButton.Create(RootForControlButtons, "fold_screenbutton", FoldRect, InstantFold, DeferredFold, Language.Get("POKER_PANEL_FOLD"), Language.Get("POKER_PANEL_FOLD"));
		ButtonCheckFold = GUIPokerScreenButton.Create(RootForControlButtons, "checkfold_screenbutton", CheckFoldRect, DeferredCheckFold, Language.Get("POKER_PANEL_CHECK_FOLD"));
		ButtonCheck = GUIPokerScreenButton.Create(RootForControlButtons, "check_screenbutton", CheckRect, InstantCheck, DeferredCheck, Language.Get("POKER_PANEL_CHECK"), Language.Get("POKER_PANEL_CHECK"));
		ButtonCall = GUIPokerScreenButton.Create(RootForControlButtons, "call_screenbutton", CallRect, InstantCall, Language.Get("POKER_PANEL_CALL"));
		ButtonCallAny = GUIPokerScreenButton.Create(RootForControlButtons, "callany_screenbutton", CallAnyRect, DeferredCallAny, Language.Get("POKER_PANEL_CALL_ANY"));

		base.CreateScreenButtons();
	}

	/// <summary>
	/// The base only hides the raise slider when it exists; the HD override also restyles the
	/// buttons.
	/// </summary>
	public virtual void HideInstantActionsButtons()
	{
		if (RaiseControlSlider.IsNotNULL())
			HideRaiseControl();
	}

	/// <summary>
	/// The base only refreshes the Call label; the HD override also enables the buttons the stake
	/// config allows.
	/// </summary>
	public virtual void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig)
	{
		UpdateActionButtonLabels(_StakeConfig);
	}

	/// <summary>
	/// An unknown phase is logged and leaves the panel unchanged.
	/// </summary>
	public void SetPanelStateForPlayerPhase(PokerPlayerPhase _Phase)
	{
		Poker.Log("Setting panel for " + _Phase + " phase.");
		switch (_Phase)
		{
		case PokerPlayerPhase.DoingStake:
			PhaseDoingStake();
			break;
		case PokerPlayerPhase.StandBy:
			PhaseStandBy();
			break;
		case PokerPlayerPhase.BeforeFirstGame:
			PhaseBeforeFirstGame();
			break;
		case PokerPlayerPhase.NotInGame:
			PhaseNotInGame();
			break;
		case PokerPlayerPhase.Sitout:
			PhaseSitout();
			break;
		case PokerPlayerPhase.None:
			PhaseNone();
			break;
		default:
			Poker.LogError("Uknown phase: " + _Phase);
			break;
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Subscribed here and removed in DoDestroy, so phase changes reach the bar only while it
		// is alive.
		EventSink.PlayerPhaseChanged += EventSink_PlayerPhaseChanged;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		EventSink.PlayerPhaseChanged -= EventSink_PlayerPhaseChanged;

		if (SpeechRec.IsNotNULL())
			SpeechRec.Remove();
	}

	protected override bool ShowRaiseControl()
	{
		// The click is logged only when remote config enables button logging; the result is
		// whatever the base returns.
		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_raise");
		}

		if (base.ShowRaiseControl())
			return true;
		return false;
	}

	protected override void HideRaiseControl()
	{
		base.HideRaiseControl();
		// HotControl is set to 0 after the slider closes.
		UIRender.HotControl = 0;
	}

	protected override void OnHideRaiseControl()
	{
		base.OnHideRaiseControl();
	}

	protected override bool RaiseButtonIsActive()
	{
		// The raise button counts as active while its Disabled flag is clear. The cast expects the
		// GUIPokerScreenButton made by CreateCustomRaiseButton.
		return ((ButtonRaise as GUIPokerScreenButton).CurrentType & GUIPokerScreenButton.ButtonType.Disabled) == 0;
	}

	protected override void RaiseOrBet(double _Amount)
	{
		HideInstantActionsButtons();

		// Raise takes precedence over Bet. The amount is truncated to ulong, so 125.7 is sent as
		// 125. When neither is positive nothing is sent, but the base is still called.
		if (ManualPlayer == null || ManualPlayer.StakeConfig == null)
			Poker.LogError("ManualPlayer or stake config is null!");
		else if (ManualPlayer.StakeConfig.Raise > 0)
			ManualPlayer.DoRaise((ulong)_Amount);
		else if (ManualPlayer.StakeConfig.Bet > 0)
			ManualPlayer.DoBet((ulong)_Amount);

		base.RaiseOrBet(_Amount);
	}

	protected void UpdateActionButtonLabels(PlayerStakeEventArgsPrivate _StakeConfig)
	{
		// With a positive call amount, the amount is formatted into the Call label; a null config
		// or a zero call gives the default label.
		if (_StakeConfig != null && _StakeConfig.Call > 0)
			ButtonCall.Text = string.Format(Language.Get("POKER_PANEL_CALL"), Utility.ToDisplayCurrencyString(_StakeConfig.Call, true, false, false, true));
		else
			ButtonCall.Text = Language.Get("POKER_PANEL_CALL_DEFAULT");
	}

	/// <summary>
	/// The player's turn to act: deferred toggles are hidden and the slider is enabled. If the
	/// player or config is missing, the instant buttons and the info bar are hidden instead.
	/// </summary>
	protected virtual void PhaseDoingStake()
	{
		HideDeferredActionsButtons();
		DisableRaiseControl = false;

		bool error = false;
		if (ManualPlayer == null)
		{
			Poker.LogError("ManualPlayer is null!");
			error = true;
		}
		else if (ManualPlayer.StakeConfig == null)
		{
			Poker.LogError("lPlayer.StakeConfig is null!");
			error = true;
		}

		if (!error)
		{
            ShowInstantActionsButtons(ManualPlayer.StakeConfig);
			m_PokerActionsBar.RecalculateText(ManualPlayer.StakeConfig.Check, ManualPlayer.StakeConfig.Call, ManualPlayer.StakeConfig.Raise);
			m_PokerActionsBar.Show();
		}
		else 
		{
            HideInstantActionsButtons();
			m_PokerActionsBar.Hide();
		}
	}

	/// <summary>
	/// While waiting for a turn, any earlier deferred choice is cleared before the toggles are
	/// shown, so it does not carry over.
	/// </summary>
	protected virtual void PhaseStandBy()
	{
		HideInstantActionsButtons();
		ResetDeferredActionsButtons();

		ShowDeferredActionsButtons();

		DisableRaiseControl = true;
		m_PokerActionsBar.Hide();
	}

	protected virtual void PhaseBeforeFirstGame()
	{
		DisableRaiseControl = true;
		ResetDeferredActionsButtons();

		m_PokerActionsBar.Hide();
	}

	/// <summary>
	/// Out of the hand: both button groups are hidden and the slider disabled.
	/// </summary>
	protected virtual void PhaseNotInGame()
	{
		HideDeferredActionsButtons();
		HideInstantActionsButtons();

		DisableRaiseControl = true;
		m_PokerActionsBar.Hide();
	}

	protected virtual void PhaseSitout()
	{
		DisableRaiseControl = true;
		m_PokerActionsBar.Hide();
	}

	protected virtual void PhaseNone()
	{
		DisableRaiseControl = true;
		ResetDeferredActionsButtons();
		m_PokerActionsBar.Hide();
	}

	/// <summary>
	/// Stops every coroutine on this component, which includes a running sit-out countdown.
	/// </summary>
	protected virtual void StopSitout()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// The base sets the four deferred buttons to toggle mode; the Call button is left as it is.
	/// </summary>
	protected virtual void ShowDeferredActionsButtons()
	{
		ButtonFold.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
		ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
		ButtonCheck.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
		ButtonCallAny.CurrentType = GUIPokerScreenButton.ButtonType.Toggle;
	}

	/// <summary>
	/// Clears all four toggles and the player's stored deferred action. Each deferred handler calls
	/// this first.
	/// </summary>
	protected void ResetDeferredActionsButtons()
	{
		ButtonFold.Toggled = false;
		ButtonCheckFold.Toggled = false;
		ButtonCheck.Toggled = false;
		ButtonCallAny.Toggled = false;
		if (ManualPlayer != null)
		    ManualPlayer.SetDeferredAction(DeferredAction.None);
	}

	/// <summary>
	/// Resetting first makes the deferred toggles mutually exclusive. Passing false leaves no
	/// deferred action, so untoggling Fold clears the choice.
	/// </summary>
	protected void DeferredFold(bool _Value)
	{
		ResetDeferredActionsButtons();
		ButtonFold.Toggled = _Value;
        if (ManualPlayer != null)
		    ManualPlayer.SetDeferredAction(_Value ? DeferredAction.Fold : DeferredAction.None);

		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_fold");
		}
	}
	
	protected void DeferredCheckFold(bool _Value)
	{
		ResetDeferredActionsButtons();
		ButtonCheckFold.Toggled = _Value;
		if (ManualPlayer != null)
			ManualPlayer.SetDeferredAction(_Value ? DeferredAction.CheckFold : DeferredAction.None);

		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_checkfold");
		}
	}
	
	protected void DeferredCheck(bool _Value)
	{
		ResetDeferredActionsButtons();
		ButtonCheck.Toggled = _Value;
        if (ManualPlayer != null)
		    ManualPlayer.SetDeferredAction(_Value ? DeferredAction.Check : DeferredAction.None);
		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_check");
		}
	}
	
	protected void DeferredCallAny(bool _Value)
	{
		ResetDeferredActionsButtons();
		ButtonCallAny.Toggled = _Value;
		if (ManualPlayer != null)
			ManualPlayer.SetDeferredAction(_Value ? DeferredAction.CallAny : DeferredAction.None);

		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_callany");
		}
		
	}
	
	protected void InstantFold()
	{
		// The instant handlers hide the instant buttons first, then send the action through the
		// manual player, then log the click when enabled.
		HideInstantActionsButtons();
		ManualPlayer.DoFold(true, false);
		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_fold");
		}
	}
	
	protected void InstantCheck()
	{
		HideInstantActionsButtons();
		ManualPlayer.DoCheck(true, false);

		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_check");
		}
		
	}
	
	protected void InstantCall()
	{
		HideInstantActionsButtons();
		ManualPlayer.DoCall();
		if(RemoteConfig.LogPokerTableButton)
		{
			StatisticManager.LogUIButtonClick("poker_action_button_call");
		}
		
	}

	/// <summary>
	/// Updates the label once a second, counting down to 1; for example, 3 shows 3, 2 and 1 over
	/// three seconds. Afterwards, if a manual player exists, the sit-out stops and the panel
	/// returns to BeforeFirstGame.
	/// </summary>
	protected virtual IEnumerator CountdownCoroutine(int _Seconds)
	{
		while (_Seconds > 0)
		{
			if (SitOutLabel.IsNotNULL())
				SitOutLabel.Text = Language.Get("SITOUT_COUNTDOWN_TEXT").StringFormat(_Seconds);
			--_Seconds;
			yield return new WaitForSeconds(1);
		}

		if (ManualPlayer != null)
		{
			StopSitout();
			SetPanelStateForPlayerPhase(PokerPlayerPhase.BeforeFirstGame);
		}
	}

	protected void EventSink_PlayerPhaseChanged(PlayerPhaseChangedEventArgs _Args)
	{
		// Events the table does not accept are ignored. Leaving Sitout stops the countdown before
		// the new phase is applied.
		if (Poker.IsNULL() || !Poker.CheckEvent(_Args))
			return;
		if (ManualPlayer != null)
		{
			if (_Args.PrevPhase == PokerPlayerPhase.Sitout)
				StopSitout();
			SetPanelStateForPlayerPhase(_Args.NewPhase);
		}
		else
			Poker.LogError("ManualPlayer is null!");
	}

	private void Poker_PlayerSitOut(int _Time)
	{
		// _Time is a count of seconds, since the countdown waits one second per step.
		StartCoroutine(CountdownCoroutine(_Time));
	}

	protected override void TimeoutForTutorial()
	{
		// Asks the server for a timeout for this session's table ID.
		GameClient.instance.Send(new Network.Packets.NeedTimeout(this.Poker.Session.Table.ID));
	}
}

/// <summary>
/// Stores each button in the table's ScreenAnimator.Buttons, keyed by button type, so the setters
/// run by CreateScreenButtons register the buttons with the animator.
/// </summary>
public class GUIPokerControlBarHD : GUIPokerControlBar
{
	public override GUIPokerScreenButton ButtonCheck
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Check] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Check] = value;
		}
	}
	
	public override GUIPokerScreenButton ButtonFold
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Fold] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Fold] = value;
		}
	}
	
	public override GUIPokerScreenButton ButtonCheckFold
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CheckFold] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CheckFold] = value;
		}
	}
	
	public override GUIPokerScreenButton ButtonCall
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Call] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Call] = value;
		}
	}

	public override UINode RaiseMovingNode
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Raise];
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.Raise] = value;
		}
	}
	
	public override GUIPokerScreenButton ButtonCallAny
	{
		get
		{
			return this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CallAny] as GUIPokerScreenButton;
		}
		set
		{
			this.Table.ScreenAnimator.Buttons[GUIPokerScreenAnimatorHD.ButtonType.CallAny] = value;
		}
	}

	/// <summary>
	/// The buttons are parented directly to this bar.
	/// </summary>
	protected override UINode RootForControlButtons
	{
		get
		{
			return this;
		}
	}

	/// <summary>
	/// The button rectangles come from the animator's layout for its current mode.
	/// </summary>
	protected override Rect CheckRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Check).Value;
		}
	}

	protected override Rect FoldRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Fold).Value;
		}
	}

	protected override Rect CheckFoldRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CheckFold).Value;
		}
	}

	protected override Rect CallRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Call).Value;
		}
	}

	protected override Rect CallAnyRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.CallAny).Value;
		}
	}

	protected override Rect RaiseRect
	{
		get
		{
			return this.Table.ScreenAnimator.ButtonCurrentModeRect(GUIPokerScreenAnimatorHD.ButtonType.Raise).Value;
		}
	}

	public override Rect RaiseControlRect
	{
		get
		{
			// The slider is 200 high in the chat screen modes and 300 otherwise. It is 140 wide,
			// centred on the raise button and sits directly above it. For example, a raise button
			// at x 400, y 600, width 100 in a chat mode gives a slider at (380, 400, 140, 200).
			// The live raise button rect is used when the button exists.
			int raiseSliderHeight = Poker.IsNotNULL() && (Poker.ScreenMode == PokerBase.ScreenModeType.LeftChat || Poker.ScreenMode == PokerBase.ScreenModeType.DownChat || Poker.ScreenMode == PokerBase.ScreenModeType.RightChat) ? 200 : 300;
			Rect raise = RaiseRect;
			if (ButtonRaise.IsNotNULL())
				raise = ButtonRaise.Rect;
			return new Rect(raise.center.x - 70, raise.y - raiseSliderHeight, 140, raiseSliderHeight);
		}
	}

	public override void Create(Rect _Rect, PokerBase _Poker)
	{
		// The base Create must run first, because the button setters and rects read
		// Table.ScreenAnimator. Every animator button then takes the table's UniqueID as focus
		// controller, and PhaseNone sets the initial disabled state.
		base.Create(_Rect, _Poker);
		CreateScreenButtons();
		foreach (var btn in this.Table.ScreenAnimator.Buttons.Values)
		{
			btn.BecomeFocusController(this.Table.UniqueID);
		}

		PhaseNone();

		if (this.Poker.IsNotNULL())
			this.Poker.ScreenModeChanged += Poker_ScreenModeChanged;
	}
	
	/// <summary>
	/// Resizes an open slider for the new mode while keeping its bottom edge fixed. Going from 300
	/// to 200 plus the all-in extension gives a delta of 100, so y moves down by 100 as the height
	/// shrinks by 100.
	/// </summary>
	public void Poker_ScreenModeChanged()
	{
		if (RaiseControlSlider.IsNotNULL())
		{
			float prevHeight = RaiseControlSlider.Rect.height;
			float newHeight = RaiseControlRect.height + UIRaiseBet.AllinButtonExtension;
			float deltaHeight = prevHeight - newHeight;
			RaiseControlSlider.Rect = new Rect(RaiseControlSlider.Rect.x, RaiseControlSlider.Rect.y + deltaHeight, RaiseControlSlider.Rect.width, newHeight);
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		if (this.Poker.IsNotNULL())
			this.Poker.ScreenModeChanged -= Poker_ScreenModeChanged;
	}

	protected override void HideDeferredActionsButtons()
	{
		// The Call label is refreshed only when a manual player exists.
		if (ManualPlayer != null)
			UpdateActionButtonLabels((ManualPlayer != null) ? ManualPlayer.StakeConfig : null);
		// CallAny and CheckFold become disabled toggles. Fold and Check are disabled only while in
		// toggle mode, so their instant text styling is left alone.
		ButtonCallAny.CurrentType = GUIPokerScreenButton.ButtonType.Toggle | GUIPokerScreenButton.ButtonType.Disabled;
		ButtonCheckFold.CurrentType = GUIPokerScreenButton.ButtonType.Toggle | GUIPokerScreenButton.ButtonType.Disabled;
		if ((ButtonFold.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != 0)
			ButtonFold.CurrentType |= GUIPokerScreenButton.ButtonType.Disabled;
		if ((ButtonCheck.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) != 0)
			ButtonCheck.CurrentType |= GUIPokerScreenButton.ButtonType.Disabled;
	}

	protected override void ShowDeferredActionsButtons()
	{
		base.ShowDeferredActionsButtons();
		UpdateActionButtonLabels((ManualPlayer != null) ? ManualPlayer.StakeConfig : null);
		// During deferred mode, Call and Raise show as disabled text.
		ButtonCall.CurrentType = GUIPokerScreenButton.ButtonType.Text | GUIPokerScreenButton.ButtonType.Disabled;
		(ButtonRaise as GUIPokerScreenButton).CurrentType = GUIPokerScreenButton.ButtonType.Text | GUIPokerScreenButton.ButtonType.Disabled;
	}

	public override void ShowInstantActionsButtons(PlayerStakeEventArgsPrivate _StakeConfig)
	{
		base.ShowInstantActionsButtons(_StakeConfig);
		// A null config disables all instant buttons. Otherwise Fold is always active, Check
		// follows its flag, Call needs an amount above 0, and Raise needs Raise or Bet above 0.
		// For example, Check false, Call 20 and Raise and Bet 0 leaves Fold and Call active.
		if (_StakeConfig == null)
			HideInstantActionsButtons();
		else
		{
			const GUIPokerScreenButton.ButtonType active = GUIPokerScreenButton.ButtonType.Text;
			GUIPokerScreenButton.ButtonType inactive = active | GUIPokerScreenButton.ButtonType.Disabled;
			ButtonFold.CurrentType = active;
			ButtonCheck.CurrentType = _StakeConfig.Check ? active : inactive;
			ButtonCall.CurrentType = _StakeConfig.Call > 0 ? active : inactive;
			(ButtonRaise as GUIPokerScreenButton).CurrentType = (_StakeConfig.Raise > 0 || _StakeConfig.Bet > 0) ? active : inactive;
		}
	}

	public override void HideInstantActionsButtons()
	{
		base.HideInstantActionsButtons();
		const GUIPokerScreenButton.ButtonType inactive = GUIPokerScreenButton.ButtonType.Text | GUIPokerScreenButton.ButtonType.Disabled;
		// Check and Fold are skipped while in toggle mode, which preserves a deferred selection.
		// Call and Raise always become disabled text.
		if ((ButtonCheck.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) == 0)
			ButtonCheck.CurrentType = inactive;
		if ((ButtonFold.CurrentType & GUIPokerScreenButton.ButtonType.Toggle) == 0)
			ButtonFold.CurrentType = inactive;
		ButtonCall.CurrentType = inactive;
		(ButtonRaise as GUIPokerScreenButton).CurrentType = inactive;
	}

	protected override void PhaseBeforeFirstGame()
	{
		base.PhaseBeforeFirstGame();
		HideDeferredActionsButtons();
		// Passing null resets the Call label to its default and disables every instant button; the
		// sit-out and none phases do the same.
		ShowInstantActionsButtons(null);
	}

	protected override void PhaseSitout()
	{
		base.PhaseSitout();
		HideDeferredActionsButtons();
		ShowInstantActionsButtons(null);
	}

	protected override void PhaseNone()
	{
		base.PhaseNone();
		HideDeferredActionsButtons();
		ShowInstantActionsButtons(null);
	}
}
