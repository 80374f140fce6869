/*
 * Base for short-lived text balloons pinned to table elements. Create builds a child "baloon" node
 * holding two banner images and a text sized to fit the text, and positions it once. It then fades
 * the balloon in over half a second, timed on the Blackjack scene clock. Update repositions the
 * balloon every frame through the subclass's UpdatePosition. Disappear runs once: it stops the
 * fade-in, fades out, then removes the node. Create must run before Disappear, since Disappear
 * reads m_BJ.
 */
using System.Collections;
using UnityEngine;

public abstract class GUILabelBase : UINode
{
	private const float FADE_IN_TIME = 0.5f;
	private const float FADE_OUT_TIME = 0.5f;

	//============================================================================================//
	//
	protected Blackjack m_BJ;
	protected UINode m_BaloonNode;

	protected abstract float ArrowOffset { get; }
	protected abstract string Text { get; }
	protected abstract UIStyle Style { get; }
	protected abstract UIStyle StyleLeft { get; }
	protected abstract UIStyle StyleRight { get; }
	
	private float m_StartTime;
	private bool m_Done;
	
	//============================================================================================//
	//
	protected GUILabelBase() { }

	public void Disappear()
	{
		// Later calls are ignored, so a timer and a button can both trigger Disappear without
		// restarting the fade.
		if (m_Done) return;
		m_Done = true;
		m_StartTime = m_BJ.SceneTime;

		// Stopping a running FadeIn keeps the two coroutines from both setting alpha. The fade-out
		// always starts from full alpha, even if the fade-in had not finished.
		StopAllCoroutines();
		StartCoroutine(FadeOut());
	}

	//============================================================================================//
	//

	protected abstract void UpdatePosition();

	//============================================================================================//
	//
	void Update()
	{
		UpdatePosition();
	}
	
	protected virtual void Create(Blackjack _BJ)
	{
		base.Create(new Rect(0, 0, 0, 0));
		m_BJ = _BJ;

		string Text = this.Text;
		Vector2 TextSize = Style.CalcScreenSize(Text, 0.0f, true);

		// Centers the rect horizontally, with its far vertical edge at the origin. For example,
		// text of 100x30 gives (-50, -30, 100, 30).
		RectInLCS = new Rect(-TextSize.x / 2, -TextSize.y, TextSize.x, TextSize.y);

		// Real hint
		m_BaloonNode = UINode.Create(this, "baloon", new Rect(0, 0, RectInLCS.width, RectInLCS.height), false);
		// The halves meet at center minus ArrowOffset. With width 100 and offset 12, the left
		// image is 38 wide and the right starts at -12 and is 62 wide.
		UIImage.Create(m_BaloonNode, "left", new Rect(RectInLCS.xMin, RectInLCS.yMin, RectInLCS.width / 2 - ArrowOffset, RectInLCS.height), StyleLeft, false);
		UIImage.Create(m_BaloonNode, "right", new Rect(RectInLCS.center.x - ArrowOffset, RectInLCS.yMin, RectInLCS.width / 2 + ArrowOffset, RectInLCS.height), StyleRight, false);
		UIText.Create(m_BaloonNode, "text", RectInLCS, Text, Style, false, null);
		
		UpdatePosition();

		m_StartTime = m_BJ.SceneTime;
		StartCoroutine(FadeIn());
	}

	//============================================================================================//
	//
	private IEnumerator FadeIn()
	{
		float phase = 0.0f;

		while (this.IsNotNULL() && phase <= 1.0f)
		{
			// Phase reaches 1 after 0.5 s. The loop runs one more frame after phase passes 1, so
			// the clamped alpha settles at exactly 1.
			phase = (m_BJ.SceneTime - m_StartTime) / FADE_IN_TIME;
			SetAlpha(Mathf.Clamp01(phase));
			yield return null;
		}

		yield return null;
	}

	private IEnumerator FadeOut()
	{
		float phase = 0.0f;

		while (this.IsNotNULL() && phase <= 1.0f)
		{
			phase = (m_BJ.SceneTime - m_StartTime) / FADE_OUT_TIME;
			SetAlpha(1.0f - Mathf.Clamp01(phase));
			yield return null;
		}
		// The node is removed only if it still exists once the fade ends.
		if (this.IsNotNULL())
		{
			Remove(-1.0f);
		}
		yield return null;
	}
}
