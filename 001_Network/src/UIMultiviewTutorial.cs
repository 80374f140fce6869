using System;
using UnityEngine;

/// <summary>
/// The full-screen guide to multiview (several tables and menus side by side), opened from the
/// general settings. It shows its steps one by one over a black screen and takes every event, so
/// nothing behind it reacts. The step the player is on is kept in PlayerPrefs: a guide cut off by a
/// new login is opened again at that step (Restore); a finished or closed guide is not.
/// </summary>
public class UIMultiviewTutorial : UINode
{
	#region Constants

	public const string ID = "multiview_tutorial";

	/// <summary>PlayerPrefs key of the step shown (0: no guide running).</summary>
	private const string STEP_PREFS_KEY = "MultiviewTutorialStep";

	/// <summary>The language keys of the steps' texts, in order.</summary>
	private static readonly string[] STEP_TEXTS =
	{
		"MULTI_TUTORIAL_STEP_1",
		"MULTI_TUTORIAL_STEP_2",
		"MULTI_TUTORIAL_STEP_3",
		"MULTI_TUTORIAL_STEP_4",
	};

	private const float BALLOON_WIDTH = 600f;
	private const float BALLOON_HEIGHT = 260f;
	private const float BUTTON_WIDTH = 200f;
	private const float BUTTON_HEIGHT = 60f;

	#endregion

	#region Fields

	private static UIMultiviewTutorial m_Instance;

	private int m_Step;
	private UINode m_Balloon;

	#endregion

	#region Static

	/// <summary>A guide is on screen.</summary>
	public static bool InProgress
	{
		get { return m_Instance.IsNotNULL(); }
	}

	/// <summary>Opens the guide at its first step (a running one is closed first).</summary>
	public static UIMultiviewTutorial Create()
	{
		return Create(0);
	}

	/// <summary>
	/// After login: opens the guide again at the step it was cut off at, if one was running.
	/// </summary>
	public static void Restore()
	{
		int step = PlayerPrefs.GetInt(STEP_PREFS_KEY, 0);
		if (step <= 0 || InProgress)
			return;

		if (step > STEP_TEXTS.Length || !Account.instance.EnableMultiview)
		{
			PlayerPrefs.DeleteKey(STEP_PREFS_KEY);
			return;
		}
		Create(step - 1);
	}

	/// <summary>Closes the guide; it will not be restored.</summary>
	public static void KillTutorial()
	{
		PlayerPrefs.DeleteKey(STEP_PREFS_KEY);
		if (m_Instance.IsNotNULL())
		{
			m_Instance.Remove(-1f);
		}
	}

	private static UIMultiviewTutorial Create(int _Step)
	{
		if (InProgress)
		{
			m_Instance.Remove(-1f);
		}

		UIMultiviewTutorial tutorial = UITools.CreateObject<UIMultiviewTutorial>(null, ID);
		tutorial.Create(UICamera.viewPort);
		UIBlackScreen.Create(tutorial, "background_tutorial", UICamera.viewPort).IgnoreEvents = true;
		tutorial.ShowStep(_Step);
		return tutorial;
	}

	#endregion

	#region UINode

	public override UIEventType SupportEvents
	{
		// Takes every event type so taps cannot reach the views behind the guide.
		get { return base.SupportEvents | UIEventType.All; }
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		m_Instance = this;
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.MultiviewTutorial);
		UIRender.HotControl = 0;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		UIRender.HotControl = 0;
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		// Events not taken by the guide's buttons stop here.
		UseEvent(_Event);
	}

	#endregion

	#region Steps

	/// <summary>The step shown (0-based).</summary>
	public int Step
	{
		get { return m_Step; }
	}

	/// <summary>Shows a step: its text in a balloon at the middle, with Next (Close on the last).</summary>
	private void ShowStep(int _Step)
	{
		m_Step = Mathf.Clamp(_Step, 0, STEP_TEXTS.Length - 1);
		PlayerPrefs.SetInt(STEP_PREFS_KEY, m_Step + 1);

		if (m_Balloon.IsNotNULL())
		{
			m_Balloon.Remove(-1f);
		}

		Rect balloonRect = new Rect((UICamera.width - BALLOON_WIDTH) / 2f, (UICamera.height - BALLOON_HEIGHT) / 2f, BALLOON_WIDTH, BALLOON_HEIGHT);
		m_Balloon = UINode.Create(this, "balloon_" + m_Step, balloonRect);
		UIImage.Create(m_Balloon, "background", new Rect(0f, 0f, BALLOON_WIDTH, BALLOON_HEIGHT), UIRender.GetStyle("tutorial_balloon"));
		UILabel.Create(m_Balloon, "text", new Rect(20f, 20f, BALLOON_WIDTH - 40f, BALLOON_HEIGHT - BUTTON_HEIGHT - 50f),
			Language.Get(STEP_TEXTS[m_Step]), UIRender.GetStyle("tutorial_balloon_text"), false);

		bool last = m_Step == STEP_TEXTS.Length - 1;
		Rect buttonRect = new Rect((BALLOON_WIDTH - BUTTON_WIDTH) / 2f, BALLOON_HEIGHT - BUTTON_HEIGHT - 20f, BUTTON_WIDTH, BUTTON_HEIGHT);
		UIButton.Create(m_Balloon, last ? "button_close" : "button_next", buttonRect,
			Language.Get(last ? "MULTI_TUTORIAL_CLOSE_BUTTON" : "MULTI_TUTORIAL_NEXT_BUTTON"),
			UIContentButton.ButtonType.NeutralRadial.ToStyle(), last ? (Action)KillTutorial : NextStep);
	}

	private void NextStep()
	{
		ShowStep(m_Step + 1);
	}

	#endregion
}
