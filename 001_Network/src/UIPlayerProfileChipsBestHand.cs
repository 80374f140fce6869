using System.Linq;
using UnityEngine;

/// <summary>
/// The best win of a player's profile in builds with several games: the most chips he has won in
/// one game (the largest MAXAMOUNTWON of his game statistics), with the chips icon and the badge
/// of the block; "no wins yet" when there is none.
/// </summary>
public class UIPlayerProfileChipsBestHand : UINode
{
	#region Constants

	private const float TITLE_HEIGHT = 30f;

	#endregion

	#region Create

	public static UIPlayerProfileChipsBestHand Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _BadgeOffset)
	{
		UIPlayerProfileChipsBestHand node = UITools.CreateObject<UIPlayerProfileChipsBestHand>(_Group, _ID);
		node.Create(_Rect, _Player, _BadgeOffset);
		return node;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, float _BadgeOffset)
	{
		base.Create(_Rect);

		long best = BestWin(_Player);
		UIText.Create(this, "title", new Rect(_BadgeOffset, 0f, RectInLCS.width - _BadgeOffset, TITLE_HEIGHT),
			Language.Get("PROFILE_BEST_WIN"), UIRender.GetStyle("profile_best_hand_title"), false);

		float iconSize = Mathf.Max(0f, RectInLCS.height - TITLE_HEIGHT - 5f);
		UIImage.Create(this, "chips", new Rect(_BadgeOffset, TITLE_HEIGHT + 5f, iconSize, iconSize), UIRender.GetStyle("profile_best_win_chips"));
		UIText.Create(this, "amount", new Rect(_BadgeOffset + iconSize + 10f, TITLE_HEIGHT + 5f, RectInLCS.width - _BadgeOffset - iconSize - 10f, iconSize),
			best > 0 ? best.ToDisplayCurrencyString() : Language.Get("PROFILE_NO_BEST_WIN"), UIRender.GetStyle("profile_best_hand_text"), false);
	}

	#endregion

	#region Static

	/// <summary>The most chips the player has won in one game, in any game (0: none).</summary>
	public static long BestWin(PlayerInfo _Player)
	{
		if (_Player == null || _Player.Stats == null || _Player.Stats.Count == 0)
			return 0L;
		return _Player.Stats.Values.Where(s => s != null).Select(s => s.BestWin).DefaultIfEmpty(0L).Max();
	}

	#endregion
}
