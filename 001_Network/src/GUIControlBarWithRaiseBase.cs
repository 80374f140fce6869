using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the control bars that have a raise (or bet) button with a slider: the poker bar and
/// the blackjack bar. The first tap on the raise button opens the slider between Min and Max, at
/// DefaultAmount; the slider's confirm (the same button, now labelled with the amount) calls
/// RaiseOrBet. The first time the slider opens a short tutorial shows how to use it, and the game
/// is asked for more time meanwhile.
/// </summary>
public abstract class GUIControlBarWithRaiseBase : UINode
{
	#region Constants

	private const string RAISE_TUTORIAL_SHOWN_KEY = "RaiseTutorialShown_";

	#endregion

	#region Fields

	private bool m_DisableRaiseControl;
	private UINode m_RaiseMovingNode;

	#endregion

	#region Properties

	/// <summary>The raise (bet) button.</summary>
	public UIButton ButtonRaise { get; protected set; }

	/// <summary>The slider that picks the amount.</summary>
	public UIRaiseBet RaiseControlSlider { get; protected set; }

	/// <summary>The game the bar belongs to (picks the slider's look).</summary>
	protected abstract GameID GameIdentify { get; }

	/// <summary>The smallest amount the slider offers.</summary>
	protected abstract double Min { get; }

	/// <summary>The largest amount the slider offers.</summary>
	protected abstract double Max { get; }

	/// <summary>The amount the slider opens at.</summary>
	protected virtual double DefaultAmount { get { return Min; } }

	/// <summary>Max is all the player's money (the slider says all-in at the top); else the top shows its amount.</summary>
	protected virtual bool MaxIsAllMoney { get { return false; } }

	/// <summary>The bar shows the slider tutorial the first time.</summary>
	protected virtual bool HasTutorial { get { return true; } }

	/// <summary>Where the raise button stands under RaiseButtonNode.</summary>
	protected abstract Rect RaiseRect { get; }

	/// <summary>Where the slider stands under RaiseMovingNode.</summary>
	public virtual Rect RaiseControlRect
	{
		get { return new Rect(RaiseRect.x, RaiseRect.y - 300f, RaiseRect.width, 300f); }
	}

	/// <summary>The node the raise button is created under.</summary>
	public virtual UINode RaiseButtonNode { get { return this; } }

	/// <summary>
	/// The node the slider is created under (it moves with the buttons): unless one is set, the
	/// slider's own node over RaiseButtonNode, so that a layout moving it moves the slider only.
	/// </summary>
	public virtual UINode RaiseMovingNode
	{
		get
		{
			if (m_RaiseMovingNode.IsNULL() && RaiseButtonNode.IsNotNULL())
				m_RaiseMovingNode = UINode.Create(RaiseButtonNode, "raise_moving", RaiseButtonNode.RectInLCS, false);
			return m_RaiseMovingNode;
		}
		set { m_RaiseMovingNode = value; }
	}

	/// <summary>While set, the raise button does not open the slider.</summary>
	protected virtual bool DisableRaiseControl
	{
		get { return m_DisableRaiseControl; }
		set
		{
			m_DisableRaiseControl = value;
			if (value && RaiseControlIsShown)
				HideRaiseControl();
		}
	}

	/// <summary>The slider is open.</summary>
	public bool RaiseControlIsShown
	{
		get { return RaiseControlSlider.IsNotNULL() && RaiseControlSlider.gameObject.activeSelf; }
	}

	#endregion

	#region Abstract members

	/// <summary>Makes the game's raise button at that rect under the node.</summary>
	protected abstract UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node);

	/// <summary>The raise button can be used now.</summary>
	protected abstract bool RaiseButtonIsActive();

	/// <summary>Asks the game for more time while the slider tutorial plays.</summary>
	protected abstract void TimeoutForTutorial();

	#endregion

	#region Methods

	/// <summary>
	/// Makes the raise button and its (hidden) slider; the bars call it after making their own
	/// buttons, and again when their layout changes.
	/// </summary>
	protected virtual void CreateScreenButtons()
	{
		if (ButtonRaise.IsNotNULL())
			ButtonRaise.Remove();
		if (RaiseControlSlider.IsNotNULL())
			RaiseControlSlider.Remove();

		ButtonRaise = CreateCustomRaiseButton(RaiseRect, RaiseButtonNode);
		if (ButtonRaise.IsNotNULL())
			ButtonRaise.Action = OnRaiseButtonClick;

		RaiseControlSlider = UIRaiseBet.Create(RaiseMovingNode, "raise_control", RaiseControlRect, RaiseOrBet, OnHideRaiseControl, GameIdentify, ButtonRaise);
		if (RaiseControlSlider.IsNotNULL())
			RaiseControlSlider.gameObject.SetActive(false);
	}

	private void OnRaiseButtonClick()
	{
		// While the slider is open the button is its confirm button (the slider lets the tap through).
		if (RaiseControlIsShown)
			RaiseOrBet(RaiseControlSlider.RoundedAmount);
		else
			ShowRaiseControl();
	}

	/// <summary>Opens the slider between Min and Max; false when the raise cannot be used now.</summary>
	protected virtual bool ShowRaiseControl()
	{
		if (DisableRaiseControl || !RaiseButtonIsActive() || RaiseControlSlider.IsNULL())
			return false;

		double min = Min;
		double max = Max;
		if (!(max > min))
		{
			// One amount only: no slider, the amount is raised at once.
			RaiseOrBet(max > 0 ? max : min);
			return false;
		}

		RaiseControlSlider.Show(min, max, DefaultAmount, MaxIsAllMoney);

		string key = RAISE_TUTORIAL_SHOWN_KEY + GameIdentify;
		if (HasTutorial && PlayerPrefs.GetInt(key, 0) == 0)
		{
			PlayerPrefs.SetInt(key, 1);
			TimeoutForTutorial();
			UIRaiseTutorial.Create(RaiseControlSlider, GameIdentify, min, max, ButtonRaise.IsNotNULL() ? ButtonRaise.RectInWCS : RaiseControlSlider.RectInWCS);
		}
		return true;
	}

	/// <summary>Closes the slider.</summary>
	protected virtual void HideRaiseControl()
	{
		if (UIRaiseTutorial.InProgress)
			UIRaiseTutorial.KillTutorial();
		if (RaiseControlIsShown)
			RaiseControlSlider.Hide();
	}

	/// <summary>Runs when the slider has closed.</summary>
	protected virtual void OnHideRaiseControl()
	{
	}

	/// <summary>The player confirmed an amount; the bars send it, then call the base.</summary>
	protected virtual void RaiseOrBet(double _Amount)
	{
		HideRaiseControl();
	}

	#endregion
}
