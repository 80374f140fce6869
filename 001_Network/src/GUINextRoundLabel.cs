/*
 * Shows the next-round balloon above the local account's player view, using the layout and fades
 * from GUILabelBase. Create adds two ways to close it: an automatic Disappear after SHOW_TIME
 * seconds, and an invisible button over the whole balloon that also calls Disappear. The guard in
 * Disappear turns whichever call comes second into a no-op. UpdatePosition anchors the balloon
 * each frame to the horizontal center and yMin edge of the account's view rect. It hides the
 * balloon when no such view exists.
 */
using UnityEngine;

public class GUINextRoundLabel : GUILabelBase
{
	public const float SHOW_TIME = 4.0f;
	private const float FADE_IN_TIME = 0.5f;
	private const float FADE_OUT_TIME = 0.5f;

	//============================================================================================//
	//
	protected override float ArrowOffset { get { return AppConfig.IS_HD ? 7.0f : 12.0f; } }
	protected override string Text       { get { return Language.Get("BLACKJACK_NEXT_ROUND_BALOON"); } }
	protected override UIStyle Style     { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_tutorial_banner_text_hd") : UIRender.GetStyle("blackjack_tutorial_banner_text"); } }
	protected override UIStyle StyleLeft  { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_tutorial_banner_l_hd") : UIRender.GetStyle("blackjack_tutorial_banner_l"); } }
	protected override UIStyle StyleRight { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_tutorial_banner_r_hd") : UIRender.GetStyle("blackjack_tutorial_banner_r"); } }
	
	//============================================================================================//
	//
	public GUINextRoundLabel() { }
	public static GUINextRoundLabel Instantiate(UINode _Group, string _ID, Blackjack _BJ)
	{
		GUINextRoundLabel Label = UITools.CreateObject<GUINextRoundLabel>(_Group, _ID);
		Label.Create(_BJ);
		return Label;
	}
	
	//============================================================================================//
	//

	protected override void Create(Blackjack _BJ)
	{
		base.Create(_BJ);
		// Invoke by method name calls Disappear after 4 seconds, unless the label was destroyed
		// before then.
		Invoke("Disappear", SHOW_TIME);

		// The button shares RectInLCS with the text, so a tap anywhere on the balloon dismisses
		// it.
		UIButton.Create(this, "disappear", RectInLCS, string.Empty, UIStyle.none, () => Disappear(), null);
	}

	protected override void UpdatePosition()
	{
		if (m_BJ.IsNULL()) return;

		bool IsVisible = false;
		foreach (PlayerBlackjack Player in m_BJ.Players)
		{
			if (Player.Info.IsAccount)
			{
				// The view is looked up by BjInfo.Place. GetPlayerView returns null when no
				// registered, non-leaving player has that place index.
				GUIPlayerView Place = m_BJ.GUIPlayersAnim.GetPlayerView(Player.BjInfo.Place);
				if (Place.IsNotNULL())
				{
					IsVisible = true;
					// Combined with the base rect, which spans from -height to 0, the balloon's
					// edge sits on the view's yMin, centered horizontally.
					Offset = new Vector2(Place.RectInWCS.center.x, Place.RectInWCS.yMin);
				}
			}
		}
		m_BaloonNode.gameObject.SetActive(IsVisible);
	}

	//============================================================================================//
}
