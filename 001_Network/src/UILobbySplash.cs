/*
 * Plays a lobby transition splash: it screenshots the area covered by its animator, shows a
 * blurred copy, lets the caller change colors underneath, screenshots again and cross-fades to
 * that second blurred copy before fading it out. Create builds a background node and an animator
 * node. The first screenshot callback starts two coroutines: BlurAnimation runs the four fade
 * phases, and FlagAnimation, in the long variant only, builds a crown-and-flag layout and plays an
 * animation on the animator. Both coroutines end by calling OnAnimationFinished, which reads the
 * shared m_FlagAnimationPlaying flag to decide whether to remove the splash.
 */
using UnityEngine;
using System.Collections;


public class UILobbySplash : UINode
{
	/// <summary>
	/// Phase durations in seconds: fade in the first blurred capture, cross-fade to the second,
	/// hold (zero in the short variant), then fade out.
	/// </summary>
	private const float BLUR_DURATION_PHASE1 = 0.3f;
	private const float BLUR_DURATION_PHASE2 = 0.3f;
	private const float BLUR_DURATION_PHASE3_SHORT = 0f;
	private const float BLUR_DURATION_PHASE3_LONG = 0.3f;
	private const float BLUR_DURATION_PHASE4 = 0.6f;

	private UIAnimator	m_Animator;
	private UINode		m_Background;
	private UINode		m_Blured1;
	private UINode		m_Blured2;

	private bool m_FlagAnimationPlaying = false;
	private bool m_Screenshot2Taken = false;


	public UILobbySplash() {}

	public static UILobbySplash Create(UINode _Group, string _ID, Rect _Rect, bool _ShortAnimation, System.Action _SwitchColor)
	{
		UILobbySplash splash = UITools.CreateObject<UILobbySplash>(_Group, _ID);
		splash.Create(_Rect, _ShortAnimation, _SwitchColor);
		return splash;
	}

	private void Create(Rect _Rect, bool _ShortAnimation, System.Action _SwitchColor)
	{
		base.Create(_Rect);
		m_Background = UINode.Create(this, "background", RectInLCS);
		m_Animator = UIAnimator.Create(this, "animator", RectInLCS);
		// Shifts the animator's offset by half its size and recenters its local rect so its local
		// origin lies at its center; CreateFlag does the same for the star and the glow.
		m_Animator.Offset += m_Animator.Rect.size / 2f;
		m_Animator.RectInLCS = new Rect(-m_Animator.Rect.size / 2f, m_Animator.Rect.size);

		ScreenshotManager.instance.TakeScreenshot(
			(Texture2D _Screenshot1) =>
			{
				// The capture completes through a callback; if the splash was destroyed in the
				// meantime, nothing is built and neither coroutine starts.
				if (this.IsNULL())
					return;

				if (_Screenshot1 != null)
				{
					// Falls back to the raw capture if blurring returns null. The half-gray tint
					// darkens the image, and alpha starts at zero so BlurAnimation can fade it in.
					// With no capture, a transparent black blank image is used instead.
					m_Blured1 = UITextureImage.Create(m_Background, "blured1", m_Background.RectInLCS, UIUtils.BlurTexture(_Screenshot1) ?? _Screenshot1, UIScaleMode.StretchToFill);
					m_Blured1.Color = new Color(0.5f, 0.5f, 0.5f, 0f);
				}
				else
				{
					m_Blured1 = UIImage.Create(m_Background, "blured1", m_Background.RectInLCS, UIRender.GetStyle("blank_image"));
					m_Blured1.Color = new Color(0f, 0f, 0f, 0f);
				}

				StartCoroutine( BlurAnimation(_ShortAnimation, _SwitchColor));
				StartCoroutine( FlagAnimation(_ShortAnimation));
			}, Vector2.zero, m_Animator.RectInWCS, false,0,false
		);
	}

	protected override void DoDisable()
	{
		Remove(0f);
	}

	/// <summary>
	/// Lays out the crown, flags, logo, text, star and glow relative to the center of a new node
	/// under the animator, which the LobbyProCategory animation is played on.
	/// </summary>
	private void CreateFlag()
	{
		UINode flag = UINode.Create(m_Animator, "flag", m_Animator.RectInLCS, true);
	    
	    //coroun
	    float crownWidth = 84f;
	    float crownHeight = 75f;
        UIImage crown = UIImage.Create(flag, "crown", new Rect(flag.RectInLCS.center.x - crownWidth/2f, flag.RectInLCS.center.y - 170f, crownWidth, crownHeight), UIRender.GetStyle("lobby_poker_anim_crown"));
        
        //flags
        float flagHeight = 264f;
        float flagWidth = 500f;
        
        float offsetY = 110f;
        float flagCenterY = flag.RectInLCS.center.y - offsetY;
        // The two 500-wide halves meet at the center x: the left one ends there and the right one
        // starts there, both with top edge at center y minus 110.
        UIImage.Create(flag, "flag_left", new Rect(flag.RectInLCS.center.x - flagWidth, flagCenterY, flagWidth, flagHeight), UIRender.GetStyle("lobby_poker_anim_flag_left"));
        UIImage.Create(flag, "flag_right",new Rect(flag.RectInLCS.center.x, flagCenterY, flagWidth, flagHeight), UIRender.GetStyle("lobby_poker_anim_flag_right"));
        
        float tableCategoryTextPaddingY = 7.5f;
        float logoHeight = 69f;
        float logoWidth = 312f;
        // Logo top works out to flagCenterY + 132 - 34.5 - 7.5 - 59 = flagCenterY + 31, and the
        // logo is centered on x.
        UIImage.Create(flag, "logo",
	        new Rect(flag.RectInLCS.center.x - logoWidth/2f,
		        flagCenterY + flagHeight/2 - logoHeight/2 - tableCategoryTextPaddingY - 59,
		        logoWidth,
		        logoHeight), UIRender.GetStyle("lobby_poker_anim_logo"));
		float tableCategoryTextWidth = 450;
		float tableCategoryTextHeight = 80;
        // Text top is flagCenterY + 7.5 + 78.5 = flagCenterY + 86, in a 450-wide box centered on
        // x.
        UIText.Create(flag, "pro_text", new Rect(flag.RectInLCS.center.x - tableCategoryTextWidth/2, flagCenterY + tableCategoryTextPaddingY + 78.5f, tableCategoryTextWidth, tableCategoryTextHeight),
        	Language.Get("LOBBY_TABLE_PRO_CATEGORIES").ToUpperInvariant(), UIRender.GetStyle("lobby_poker_anim_pro_text"));
        
        //stars
        float starSize = 70;
        float glowSize = 200;
        
        float starOffsetX = 11.5f;
        float starOffsetY = 25f;
        
        // The glow and the star share one center point, 11.5 and 25 in from the crown's xMin and
        // yMin, with sizes 200 and 70.
        float starGlowX = crown.Rect.xMin + starOffsetX;
        float starGlowY = crown.Rect.yMin + starOffsetY;
        UINode star_glow = UIImage.Create(flag, "glow_star", new Rect(starGlowX - glowSize/2f, starGlowY - glowSize/2f, glowSize, glowSize), UIRender.GetStyle("lobby_poker_anim_glow_star"));
        star_glow.Offset += star_glow.Rect.size / 2f;
        star_glow.RectInLCS = new Rect(-star_glow.Rect.size / 2f, star_glow.Rect.size);
        
        float starX = crown.Rect.xMin + starOffsetX;
        float starY = crown.Rect.yMin + starOffsetY;
	    UINode star = UIImage.Create(flag, "star", new Rect(starX - starSize/2, starY - starSize/2, starSize, starSize), UIRender.GetStyle("lobby_poker_anim_star"));
        star.Offset += star.Rect.size / 2f;
        star.RectInLCS = new Rect(-star.Rect.size / 2f, star.Rect.size);
	}

	IEnumerator BlurAnimation(bool _Short, System.Action _SwitchColor)
	{
		float t = 0f;
		// t advances by deltaTime / duration, so at 60 fps the 0.3 s phase takes about 18 frames.
		// Alpha is pinned to 1 after the loop because the last applied t stays below 1.
		while (t < 1f)
		{
			m_Blured1.Alpha = Utility.EaseInQuadFunc(0f, 1f, t);
			t += Time.deltaTime / BLUR_DURATION_PHASE1;
			yield return null;
		}

		m_Blured1.Alpha = 1f;

		// The first blurred capture is now fully opaque, so the caller can switch colors behind
		// it.
		_SwitchColor();

		// Captures the view again after the color switch; the two trailing callbacks hide and then
		// re-show the background and animator through SetSplashVisible.
		ScreenshotManager.instance.TakeScreenshot(
			(Texture2D _Screenshot2) =>
			{
				if (this.IsNULL())
					return;

				if (_Screenshot2 != null)
				{
					m_Blured2 = UITextureImage.Create(m_Background, "blured2", m_Background.RectInLCS, UIUtils.BlurTexture(_Screenshot2) ?? _Screenshot2, UIScaleMode.StretchToFill);
					m_Blured2.Color = new Color(0.5f, 0.5f, 0.5f, 0f);
				}
				else
				{
					m_Blured2 = UIImage.Create(m_Background, "blured2", m_Background.RectInLCS, UIRender.GetStyle("blank_image"));
					m_Blured2.Color = new Color(0f, 0f, 0f, 0f);
				}

				m_Screenshot2Taken = true;
			}, Vector2.zero, m_Animator.RectInWCS, false,0,false,
			() =>
			{
				SetSplashVisible(false);
			},
			() =>
			{
				SetSplashVisible(true);
			});

		// Polls once per frame until the second capture's callback has created m_Blured2, which
		// the fades below need.
		while (!m_Screenshot2Taken)
			yield return null;

		t = 0f;
		while (t < 1f)
		{
			m_Blured2.Alpha = Mathf.Lerp(0f, 1f, t);
			t += Time.deltaTime / BLUR_DURATION_PHASE2;
			yield return null;
		}

		m_Blured2.Alpha = 1f;
		// Once the second image is opaque the first is hidden, so the final fade-out reveals the
		// scene beneath rather than the first capture.
		m_Blured1.gameObject.SetActive(false);

		yield return new WaitForSeconds(_Short ? BLUR_DURATION_PHASE3_SHORT : BLUR_DURATION_PHASE3_LONG);

		t = 0f;
		while (t < 1f)
		{
			m_Blured2.Alpha = Utility.EaseOutQuadFunc(1f, 0f, t);
			t += Time.deltaTime / BLUR_DURATION_PHASE4;
			yield return null;
		}

		m_Blured2.gameObject.SetActive(false);

		OnAnimationFinished();
	}

	/// <summary>
	/// Called at the end of the blur sequence and at the end of the flag animation. It removes the
	/// splash only while the flag animation is not marked as playing. In the short variant that
	/// flag is never set, so the end of the blur alone removes the splash.
	/// </summary>
	private void OnAnimationFinished()
	{
		if (!m_FlagAnimationPlaying)
			Remove(-1f);
	}

	IEnumerator FlagAnimation(bool _Short)
	{
		yield return null;

		if (!_Short)
		{
			CreateFlag();

			// The first callback marks the flag animation as playing, which holds back removal
			// when the blur ends; the second clears the mark and retries removal.
			m_Animator.Play(UIRender.GetAnimation("LobbyProCategory"),
				() =>
				{
					m_FlagAnimationPlaying = true;
				},
				() => {
					m_FlagAnimationPlaying = false;
					OnAnimationFinished();
				});
		}
	}

	private void SetSplashVisible(bool _Visible)
	{
		// Null checks let this run even if either node is gone by the time the capture callbacks
		// fire.
		if (m_Background.IsNotNULL())
			m_Background.gameObject.SetActive(_Visible);

		if (m_Animator.IsNotNULL())
			m_Animator.gameObject.SetActive(_Visible);
	}
}
