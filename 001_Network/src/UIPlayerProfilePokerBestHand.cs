using UnityEngine;

/// <summary>
/// The poker best hand of a player's profile (poker-only builds): the cards of the best
/// combination he has won with (the poker statistics' COST), its name under them and a star with
/// the badge of the block; "no best hand yet" when he has none.
/// </summary>
public class UIPlayerProfilePokerBestHand : UINode
{
	#region Constants

	private const float CARD_GAP = 4f;
	private const float NAME_HEIGHT = 30f;

	#endregion

	#region Create

	public static UIPlayerProfilePokerBestHand Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _BadgeOffset, Vector2 _CardSize, float _StarSize)
	{
		UIPlayerProfilePokerBestHand node = UITools.CreateObject<UIPlayerProfilePokerBestHand>(_Group, _ID);
		node.Create(_Rect, _Player, _BadgeOffset, _CardSize, _StarSize);
		return node;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, float _BadgeOffset, Vector2 _CardSize, float _StarSize)
	{
		base.Create(_Rect);

		UIText.Create(this, "title", new Rect(_BadgeOffset, 0f, RectInLCS.width - _BadgeOffset, NAME_HEIGHT),
			Language.Get("PROFILE_BEST_HAND"), UIRender.GetStyle("profile_best_hand_title"), false);
		UIImage.Create(this, "star", new Rect(0f, 0f, _StarSize, _StarSize), UIRender.GetStyle("profile_best_hand_star"));

		PokerPlayerStats stats = _Player != null ? _Player.GetStatsByGameID(GameID.POKER) as PokerPlayerStats : null;
		WinnerCost best = stats != null ? stats.BestHand : null;
		float top = NAME_HEIGHT + 5f;
		if (best == null || best.Cards == null || best.Cards.Length == 0)
		{
			UIText.Create(this, "none", new Rect(_BadgeOffset, top, RectInLCS.width - _BadgeOffset, NAME_HEIGHT),
				Language.Get("PROFILE_NO_BEST_HAND"), UIRender.GetStyle("profile_best_hand_text"), false);
			return;
		}

		float total = best.Cards.Length * _CardSize.x + (best.Cards.Length - 1) * CARD_GAP;
		float x = Mathf.Max(_BadgeOffset, (RectInLCS.width - total) / 2f);
		for (int i = 0; i < best.Cards.Length; i++)
		{
			CardInfo card = best.Cards[i];
			UIImage.Create(this, "card_" + i, new Rect(x, top, _CardSize.x, _CardSize.y), UIRender.GetStyle(GetCardStyleName(card)));
			x += _CardSize.x + CARD_GAP;
		}
		UIText.Create(this, "combination", new Rect(_BadgeOffset, top + _CardSize.y + 5f, RectInLCS.width - _BadgeOffset, NAME_HEIGHT),
			best.Combination.ToLocalizedName(), UIRender.GetStyle("profile_best_hand_text"), false);
	}

	#endregion

	#region Static

	/// <summary>The style of a card's face ("card_hearts_ace").</summary>
	public static string GetCardStyleName(CardInfo _Card)
	{
		return string.Format("card_{0}_{1}", _Card.Suite, _Card.Value).ToLowerInvariant();
	}

	#endregion
}
