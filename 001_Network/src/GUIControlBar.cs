/*
 * Abstract roulette control bar. Instantiate builds the HD or SD subclass and binds it to the
 * Roulette, and subclasses supply the button rectangles and the screenshot toggle. Spin, clear,
 * cancel, repeat and chip selection are forwarded to the current control round and ignored in
 * tutorial mode. Every frame Update runs the subclass hook, slides the help button and pulses the
 * screenshot button. Clicking the screenshot button in the Enable state either shows the stored
 * image or moves to Request, which ShouldMakeScreenshot reports.
 */
using UnityEngine;

public abstract class GUIControlBar : UINode
{
    public enum ScreenshotState
    {
        Disable,
		Enable,
		Request
    }
    protected ChipType m_SelectedChipType = ChipType.Blue;
    protected bool m_EnableSpeech;
    protected UISpeechRec m_SpeechRec;

	protected ScreenshotState m_ScreenshotState;

	/// <summary>
	/// Help. It increases chance table when hide oponents chips has occured 
	/// </summary>
    private TableAnimationManager.TableAnimationState m_PrevTableState;
	protected UIButton m_HelpButton;
	private bool m_HelpEnable;
	/// <summary>
	/// Help button slide from 0 (off-screen) to 1 (in place), moved by UpdateHelp toward the
	/// enabled state.
	/// </summary>
	private float m_HelpPhase;
	/// <summary>
	/// Time of the last French table animation change, which starts the 0.5 s sideways shift of the
	/// help button.
	/// </summary>
	private float m_HelpPhaseEnlarge;

	protected UINode m_ScreenshotImage;
	protected UINode m_ScreenshotLight;
	protected UINode m_ScreenshotButton;

    public PlayerRoulette Player { get; set; }
	public Texture2D Screenshot { get; set; }

    protected Roulette m_Roulette;


	public bool ShouldMakeScreenshot
	{
		get
		{
			return m_ScreenshotState == ScreenshotState.Request;
		}
	}

	public ChipType SelectedChipType
	{
		get
		{
			return GetSelectedChipType();
		}
		set
		{
			SetSelectedChipType(value);
		}
	}
	

	public static GUIControlBar Instantiate(Roulette _Roulette)
	{
		GUIControlBar node = null;
		if (AppConfig.IS_HD)
		{
			node = UITools.CreateObject<GUIControlBarHD>(_Roulette, "ControlBar");
		}
		else
		{
			node = UITools.CreateObject<GUIControlBarSD>(_Roulette, "ControlBar");
		}
		// Create sets m_Roulette, which every handler and Update read, so it must follow object
		// creation before the bar is used.
		node.Create(_Roulette);
		return node;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Closes any open speech recognizer together with the bar.
		if (ExtensionUINode.IsNotNULL(m_SpeechRec))
		{
			m_SpeechRec.Remove(-1f);
		}
	}

#region MonoBehaviour
	void Update()
	{
        DoUpdate();
		UpdateHelp();
		AnimateScreenshotButton();
	}
#endregion
	#region Public methods
	public virtual void Init()
	{
        UIDialogChat.Instantiate(m_Roulette, ChatRect, null, true, false, false);
	}
	public virtual void ShowOpponentsChips(bool _Enable)
	{
		m_Roulette.ShowOpponentsChips = _Enable;
    }

    public abstract Rect ChatButtonRect { get; }
    /// <summary>
    /// Unlike ChipClickedButtonCallback, this entry skips the tutorial mode check.
    /// </summary>
    public void SwitchChip(ChipType _Type)
    {
        ChipClickedInternal(_Type);
    }
    public virtual UINode GetGiftView()
    {
        return null;
    }
    public virtual Vector2 GetBetsInfoButtonOffset()
    {
        return Vector2.zero;
    }
	public virtual void AnimateChip(ChipType _Type, float _Phase)
	{
	}
	public virtual void EnableGift(bool _On)
	{
	}
	public virtual void EnableHelp(bool _On)
	{
		m_HelpEnable = _On;
	}
	public virtual ChipType GetSelectedChipType()
	{
        return m_SelectedChipType;
	}
    public virtual void SetSelectedChipType(ChipType _Value)
    {
        m_SelectedChipType = _Value;
    }
	public abstract Rect CancelButtonRect { get; }
    public abstract Rect RepeatButtonRect { get; }
    public abstract Rect ClearButtonRect { get; }
    public abstract Rect SpinButtonRect { get; }
	public abstract Rect ScreenshotButtonRect { get; }
    public abstract Rect HideOppChipsRect { get; }
    protected abstract Rect ChatRect { get; }

	#region Chat methods
	public void OpenChat()
	{
		OpenChat(null);
	}
	public void OpenChat(string _Text)
	{
		// Chat does not open in tutorial mode or single-player sessions.
		if (!ChatResolve())
		{
			return;
		}		
        UIDialogChat.Instantiate(m_Roulette, ChatRect, _Text, false, false, false);
	}
	#endregion

	public abstract void EnableScreenshots(bool _On);

    public abstract Rect GetChooseChipRect(ChipType _ChipType);
    #endregion

	#region Private

	#region UI messages
	protected bool SpeechResolve()
	{
		return !m_Roulette.TutorialMode && ! m_Roulette.Session.IsSingle; // It is resolved anywhere except TutorialMode and single player game
	}

	protected bool ChatResolve()
	{
		return !m_Roulette.TutorialMode && ! m_Roulette.Session.IsSingle; // It is resolved anywhere except TutorialMode and single player game
	}
	#endregion
	#endregion // #region Private

	private void Create( Roulette _Roulette )
	{
        base.Create( _Roulette.RectInLCS );
		m_Roulette = _Roulette;
	}

	#region Private Methods
	/// <summary>
	/// Acts as a toggle: with no recognizer one is created at the point, otherwise the existing one
	/// is removed.
	/// </summary>
	protected void Speech(Vector2 _Point)
	{
		if (!SpeechResolve())
		{
			return;
		}
		if (ExtensionUINode.IsNULL(m_SpeechRec))
		{
            m_SpeechRec = UISpeechRec.Instantiate(m_Roulette.UIRootForMessage, _Point, m_Roulette);
		}
		else
		{
			m_SpeechRec.Remove(-1f);
		}
	}
	/// <summary>
	/// Each of these round actions does nothing in tutorial mode or when no control round exists.
	/// </summary>
	protected void Spin()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_Roulette.CurrControlRound != null)
		{
			m_Roulette.CurrControlRound.DoSpin();
		}
	}
	protected void ClearAll()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_Roulette.CurrControlRound != null)
		{
			m_Roulette.CurrControlRound.ClearAllBets();
		}
	}
	protected void CancelBet()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_Roulette.CurrControlRound != null)
		{
			m_Roulette.CurrControlRound.ClearLastBet();
		}
	}
	protected void RepeatAll()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_Roulette.CurrControlRound != null)
		{
			m_Roulette.CurrControlRound.RepeatAllBets();
		}
	}
    protected void ChipClickedButtonCallback(ChipType _Type)
    {
        if (m_Roulette.TutorialMode)
        {
            return;
        }
        ChipClickedInternal(_Type);
    }
	/// <summary>
	/// Clicking the already selected chip only reports to the tutorial. For another chip the
	/// tutorial is told too, and if it differs from the stored field a sound plays, the round
	/// selects the chip and the roulettist is disabled. The first test goes through the virtual
	/// getter, the second reads the field.
	/// </summary>
	private void ChipClickedInternal(ChipType _Type)
	{
		if (m_Roulette.CurrControlRound != null)
		{
			bool selected = _Type == m_Roulette.GUIControlBar.SelectedChipType;			

			if (selected)
			{
				SelectedChipClicked();
			}
			else
			{
				m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.CHOOSE_CHIP);

				if (_Type != m_SelectedChipType)
				{
                    m_Roulette.SoundStore.PlaySfx2D("ChipSelected", -1f, false);
                    m_Roulette.CurrControlRound.SelectChip(_Type, true); // raising the event chip changed
                    m_Roulette.History.DisableRoulettist();
				}
			}
		}
	}
    protected Vector2 GetHelpButtonPlace()
    {
        RouletteTableInfo table = (RouletteTableInfo)m_Roulette.Session.Table;
		GameObject betsInfoButtonPlace = 
			table.Type == RouletteType.French ? 
			m_Roulette.TableConfig.ActiveConfig.BetsInfoButtonPlaceFrench.gameObject : 
			m_Roulette.TableConfig.ActiveConfig.BetsInfoButtonPlaceOther.gameObject;
		// The anchor's world position is projected to screen by the game camera, then back into UI
		// space by the UI camera.
		Vector2 pos = UICamera.Camera.ScreenToWorldPoint(m_Roulette.GUICamera.Camera.WorldToScreenPoint(betsInfoButtonPlace.transform.position));
		if (table.Type == RouletteType.French)
		{
			// The shift timer restarts on a state change, unless the new state is VOICE_LESS or
			// the change is VOICE_LESS to ENLARGED.
			if (m_Roulette.CurrAnimation != m_PrevTableState && 
                table.Type != RouletteType.American &&
			    m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS)
			{
				if (m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.ENLARGED || 
					m_PrevTableState != TableAnimationManager.TableAnimationState.VOICE_LESS)  // Some table centering can ocur without table enlargement.
				{
					// cancel help animation
					m_HelpPhaseEnlarge = Time.time;
				}				
			}
			m_PrevTableState = m_Roulette.CurrAnimation;

			// The shift ends at +10 for non-enlarged states and falls from 10 to 0 when enlarged.
			// For example, 0.25 s after a change to a non-enlarged state gives +5.
			float helpButtonShift = Mathf.Min(1f, (Time.time - m_HelpPhaseEnlarge) / 0.5f);
			if (m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.ENLARGED)
			{
				helpButtonShift = 1f - helpButtonShift;
			}
			pos.x += Mathf.Lerp(0f, 10f, helpButtonShift);
		}
		
		pos -= new Vector2(12, 10);
		// At help phase 0 the button sits fully left of the screen, just past its sprite width; at
		// 1 it sits at the computed place.
		pos.x = Mathf.Lerp(-12 - UIRender.GetStyle("game_control_help_button").SpriteSize.width, pos.x, m_HelpPhase);
		return pos;
    }
	private void UpdateHelp()
	{
		// Phase moves by frame time, so a full slide takes one second.
		if (m_HelpEnable && m_HelpPhase < 1f)
		{
			m_HelpPhase = Mathf.Clamp01(m_HelpPhase + Time.deltaTime);
		}
		else if (!m_HelpEnable && m_HelpPhase > 0f)
		{
			m_HelpPhase = Mathf.Clamp01(m_HelpPhase - Time.deltaTime);
		}
		if (ExtensionUINode.IsNotNULL(m_HelpButton))
		{
			m_HelpButton.gameObject.SetActive(!m_Roulette.Session.Spectate);
			m_HelpButton.Offset = GetHelpButtonPlace();
		}
	}
	private void SelectedChipClicked()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_Roulette.CurrControlRound != null)
		{
			m_Roulette.GUITutorial.CheckAction(GUITutorial.TutorialAction.CHOOSE_CHIP);
		}
	}
	protected virtual void DoUpdate()
	{
	}
	/// <summary>
	/// In Enable with a stored image it opens the dialog and turns screenshots off. In Enable
	/// without one it becomes Request. In the other states the click does nothing.
	/// </summary>
	protected void ScrrenshotButtonClick()
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		if (m_ScreenshotState == ScreenshotState.Enable && Screenshot != null)
		{
			UIDialogScreenshot.Instantiate(Screenshot);

			EnableScreenshots(false);
		}
		else if (m_ScreenshotState == ScreenshotState.Enable)
		{
			m_ScreenshotState = ScreenshotState.Request;
		}
	}
	protected void AnimateScreenshotButton()
	{
		if (    ExtensionUINode.IsNotNULL(m_ScreenshotImage) && 
				ExtensionUINode.IsNotNULL(m_ScreenshotLight) &&
				m_ScreenshotState == ScreenshotState.Request)
		{
			float time = 10f;
			// Scale oscillates between 0.8 and 1.0, and the offsets are corrected each frame so
			// the scaled image and light stay centered on the button.
			float scaleValue = 0.9f + Mathf.Sin(Time.time * time) * 0.1f;
			m_ScreenshotImage.transform.localScale = new Vector3(scaleValue, scaleValue, 1f);
			m_ScreenshotImage.Offset += m_ScreenshotButton.RectInLCS.center - 
				UIUtils.LCStoPCS(m_ScreenshotImage.transform, m_ScreenshotButton.RectInLCS.center); 

			m_ScreenshotLight.transform.localScale = new Vector3(scaleValue, scaleValue, 1f);
			m_ScreenshotLight.Offset += m_ScreenshotButton.RectInLCS.center - 
				UIUtils.LCStoPCS(m_ScreenshotLight.transform, m_ScreenshotButton.RectInLCS.center);

			time = 5f;
			float t = Mathf.Sin(Time.time * time);
			// The light blinks, showing while sin(5t) is positive, which is half of each cycle.
			m_ScreenshotLight.gameObject.SetActive(t > 0f);
		}
	}
	#endregion
}
