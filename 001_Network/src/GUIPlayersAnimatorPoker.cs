/*
 * Keeps the poker players' portrait views in step with the table. The static factory creates the
 * node under the poker's player root, and Init must then supply the seat places before any place
 * lookup. RegisterPlayer and UnregisterPlayer add and remove one view per player ID and toggle
 * each seat's empty-chair graphic. Per-seat commands find a view by place index and pass the call
 * to it. When the account's own player registers, seat numbers are rotated across the places, and
 * a hint over that seat is shown on at most three registrations, counted in saved preferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/PlayersAnimatorPoker")]
public class GUIPlayersAnimatorPoker : UINode
{
	/// <summary>
	/// Views on the table, at most one per player ID, because RegisterPlayer ignores an ID that is
	/// already present.
	/// </summary>
	private readonly List<GUIPlayerViewPortraitPoker> m_Players = new List<GUIPlayerViewPortraitPoker>();

	/// <summary>
	/// Places given to Init; RepositionPlayers rewrites their PlaceIndex values in place, so list
	/// order stays fixed while seat numbers rotate.
	/// </summary>
	private List<UIPokerPlace> m_Places;

	private PokerEventBased m_Poker;

	/// <summary>
	/// Seat whose countdown is running; EndTimeout resets it to 0, so the next StartTimeout ends
	/// the timeout at index 0.
	/// </summary>
	private int m_TimeoutPlaceIndex;

	/// <summary>
	/// Last Spectate flag read from the session, first taken in Init and refreshed by Update.
	/// </summary>
	private bool m_PrevSpectate;

	/// <summary>
	/// Set only by Init, and only when it is given a places list; GetPokerPlace logs an error while
	/// this is false.
	/// </summary>
	private bool m_Initialized;

	/// <summary>
	/// Create gets a zero-size rect at the root's center, then RectInLCS becomes a full-size rect
	/// centered on the origin, e.g. an 800x600 root gives (-400, -300, 800, 600).
	/// </summary>
	public static GUIPlayersAnimatorPoker Instantiate(PokerEventBased _Poker)
	{
		GUIPlayersAnimatorPoker gUIPlayersAnimatorPoker = UITools.CreateObject<GUIPlayersAnimatorPoker>(_Poker.UIRootForPlayers, "PlayersAnimator");
		UnityEngine.Rect rectInLCS = _Poker.UIRootForPlayers.RectInLCS;
		gUIPlayersAnimatorPoker.Create(_Poker, new UnityEngine.Rect(rectInLCS.center.x, rectInLCS.center.y, 0f, 0f));
		gUIPlayersAnimatorPoker.RectInLCS = new UnityEngine.Rect((0f - rectInLCS.width) / 2f, (0f - rectInLCS.height) / 2f, rectInLCS.width, rectInLCS.height);
		return gUIPlayersAnimatorPoker;
	}

	private void Create(PokerEventBased _Poker, UnityEngine.Rect _Rect)
	{
		base.Create(_Rect);
		OptimizeStrategy = UIOptimizeStrategy.Parallel;
		m_Poker = _Poker;
	}

	/// <summary>
	/// Runs only after Init, and only while the poker and its session exist; on a change it just
	/// records the new flag.
	/// </summary>
	private void Update()
	{
		if (m_Initialized && ExtensionUINode.IsNotNULL(m_Poker) && m_Poker.Session != null && m_PrevSpectate != m_Poker.Session.Spectate)
		{
			m_PrevSpectate = m_Poker.Session.Spectate;
		}
	}

	/// <summary>
	/// Spectate is read before the null check, so Session must exist even when the places are null;
	/// null places log an error and leave the node uninitialized.
	/// </summary>
	public void Init(List<UIPokerPlace> _Places)
	{
		m_PrevSpectate = m_Poker.Session.Spectate;
		if (_Places == null)
		{
			m_Poker.LogError("Can't init with null places!");
			return;
		}
		m_Places = _Places;
		m_Initialized = true;
	}

	/// <summary>
	/// A player whose ID already has a view is skipped. Otherwise the seat is found by place index,
	/// a view is created and the chair is hidden; for the account's own player the seats are also
	/// rotated and the hint is offered.
	/// </summary>
	public void RegisterPlayer(PlayerPoker _Player, bool _Created)
	{
		if (ExtensionUINode.IsNotNULL(m_Players.Find((GUIPlayerViewPortraitPoker item) => item.Player != null && item.Player.Info.ID == _Player.Info.ID)))
		{
			return;
		}
		UIPokerPlace pokerPlace = GetPokerPlace(_Player.PlaceIndex);
		GUIPlayerViewPortraitPoker gUIPlayerViewPortraitPoker = GUIPlayerViewPortraitPoker.Instantiate(this, m_Poker, pokerPlace, _Player, m_Poker.EnableGiftButtons);
		m_Players.Add(gUIPlayerViewPortraitPoker);
		pokerPlace.HideChair();
		if (_Player.Info.IsAccount)
		{
			RepositionPlayers(pokerPlace, _Created);
			ShowYourPlaceHintIfNecessary(gUIPlayerViewPortraitPoker);
		}
	}

	/// <summary>
	/// A null player is ignored. The chair comes back only when a view with that ID was found and
	/// removed.
	/// </summary>
	public void UnregisterPlayer(PlayerPoker _Player)
	{
		if (!(_Player == null))
		{
			UIPokerPlace pokerPlace = GetPokerPlace(_Player.PlaceIndex);
			GUIPlayerViewPortraitPoker gUIPlayerViewPortraitPoker = m_Players.Find((GUIPlayerViewPortraitPoker item) => item.Player != null && item.Player.Info.ID == _Player.Info.ID);
			if (!ExtensionUINode.IsNULL(gUIPlayerViewPortraitPoker))
			{
				m_Players.Remove(gUIPlayerViewPortraitPoker);
				gUIPlayerViewPortraitPoker.Remove(false);
				pokerPlace.ShowChair();
			}
		}
	}

	/// <summary>
	/// Compares each view's place index, not the player's, and clears the flag on every other
	/// player so exactly the matching seats are dealer.
	/// </summary>
	public void SetDealer(int _PlaceIndex)
	{
		foreach (GUIPlayerViewPortraitPoker player in m_Players)
		{
			if (ExtensionUINode.IsNotNULL(player))
			{
				if (player.Place.PlaceIndex == _PlaceIndex)
				{
					((PlayerPoker)(object)player.Player).IsDealer = true;
				}
				else
				{
					((PlayerPoker)(object)player.Player).IsDealer = false;
				}
			}
		}
	}

	public void SetStake(int _PlaceIndex, double _Stake)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.SetStake(_Stake, false);
		}
	}

	public void SetMoney(int _PlaceIndex, double _Money)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.Player.Money = _Money;
		}
	}

	/// <summary>
	/// Ends the previous countdown first so only one runs, and records the new index even when no
	/// view is found.
	/// </summary>
	public void StartTimeout(int _PlaceIndex, int _Time)
	{
		EndTimeout(m_TimeoutPlaceIndex);
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.StartTimeout(_Time);
		}
		m_TimeoutPlaceIndex = _PlaceIndex;
	}

	public void EndTimeout(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.EndTimeout();
		}
		m_TimeoutPlaceIndex = 0;
	}

	/// <summary>
	/// A manual player in the Sitout phase keeps the timer; every other found view has it ended.
	/// </summary>
	public void EndStakeTimeout(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView) && ((object)playerView.Player as PlayerManualPoker == null || ((object)playerView.Player as PlayerManualPoker).Phase != PokerPlayerPhase.Sitout))
		{
			playerView.EndTimeout();
		}
	}

	public void DealPocketCards(int _PlaceIndex, bool _Animate)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		// Players whose Type is 0 get no pocket cards.
		if (ExtensionUINode.IsNotNULL(playerView) && !(playerView.Player == null) && playerView.Player.Type != 0)
		{
			playerView.DealPocketCards(_Animate);
		}
	}

	public void EnableWinnerEffect(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.EnableWinnerEffect(null, -1f);
		}
	}

	public void HidePocketCards(int _PlaceIndex, bool _Animate)
	{
		GUIPlayerViewPortraitPoker playerView = GetPlayerView(_PlaceIndex);
		if (ExtensionUINode.IsNotNULL(playerView))
		{
			playerView.HidePocketCards(_Animate);
		}
	}

	/// <summary>
	/// Returns the first view whose player sits at the index, or null after a warning; the callers
	/// above check the result before using it.
	/// </summary>
	public GUIPlayerViewPortraitPoker GetPlayerView(int _PlaceIndex)
	{
		GUIPlayerViewPortraitPoker gUIPlayerViewPortraitPoker = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker item) => ExtensionUINode.IsNotNULL(item) && item.Player != null && item.Player.PlaceIndex == _PlaceIndex);
		if (ExtensionUINode.IsNULL(gUIPlayerViewPortraitPoker))
		{
			m_Poker.LogWarning("Poker player not found, place index: " + _PlaceIndex);
		}
		return gUIPlayerViewPortraitPoker;
	}

	/// <summary>
	/// Same lookup keyed by player ID instead of seat.
	/// </summary>
	public GUIPlayerViewPortraitPoker GetPlayerView(ulong _PlayerId)
	{
		GUIPlayerViewPortraitPoker gUIPlayerViewPortraitPoker = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker item) => ExtensionUINode.IsNotNULL(item) && item.Player != null && item.Player.Info.ID == _PlayerId);
		if (ExtensionUINode.IsNULL(gUIPlayerViewPortraitPoker))
		{
			m_Poker.LogWarning("Poker player not found, ID=" + _PlayerId);
		}
		return gUIPlayerViewPortraitPoker;
	}

	/// <summary>
	/// The initialization error is only logged; the lookup still runs, and a missing place is
	/// logged and returned as null.
	/// </summary>
	public UIPokerPlace GetPokerPlace(int _PlaceIndex)
	{
		if (!m_Initialized)
		{
			m_Poker.LogError("GUIPlayersAnimatorPoker.GetPokerPlace called before initialization!");
		}
		UIPokerPlace uIPokerPlace = m_Places.FirstOrDefault((UIPokerPlace item) => item.PlaceIndex == _PlaceIndex);
		if (ExtensionUINode.IsNULL(uIPokerPlace))
		{
			m_Poker.LogError("Poker place not found, place index: " + _PlaceIndex);
		}
		return uIPokerPlace;
	}

	/// <summary>
	/// Picks balloon alignment and arrow side from the seat's LocalIndex 0 to 8; an unknown place
	/// or any other index gets a centered arrow on top.
	/// </summary>
	public GUIPlayerChatView.BaloonStyle GetBaloonStyle(int _Place)
	{
		UIPokerPlace pokerPlace = GetPokerPlace(_Place);
		if (ExtensionUINode.IsNULL(pokerPlace))
		{
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		}
		switch (pokerPlace.LocalIndex)
		{
		case 0:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		case 1:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		case 2:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
		case 3:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.LEFT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
		case 4:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
		case 5:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
		case 6:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnBottom);
		case 7:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		case 8:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.RIGHT, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		default:
			return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
		}
	}

	private void RepositionPlayers(UIPokerPlace _Place, bool _Created)
	{
		// With 9 places the offset is 4 minus the local index, e.g. local 1 gives 3; with any
		// other count it is halved with truncation toward zero, e.g. local 0 gives 2 and local 7
		// gives -1.
		int offset = (4 - _Place.LocalIndex) / ((m_Places.Count == 9) ? 1 : 2);
		if (offset != 0)
		{
			m_Poker.Log($"Repositioning players, bottom place index={_Place.PlaceIndex}, local={_Place.LocalIndex}, offset={offset}");
			bool shiftForward = offset > 0;
			// Each pass rotates the PlaceIndex values by one list position: forward moves the last
			// value to the front, backward moves the first to the end.
			for (int i = 0; i < Mathf.Abs(offset); i++)
			{
				if (shiftForward)
				{
					int placeIndex = m_Places[m_Places.Count - 1].PlaceIndex;
					for (int index = m_Places.Count - 1; index > 0; index--)
					{
						m_Places[index].PlaceIndex = m_Places[index - 1].PlaceIndex;
					}
					m_Places[0].PlaceIndex = placeIndex;
				}
				else
				{
					int placeIndex2 = m_Places[0].PlaceIndex;
					for (int j = 0; j < m_Places.Count - 1; j++)
					{
						m_Places[j].PlaceIndex = m_Places[j + 1].PlaceIndex;
					}
					m_Places[m_Places.Count - 1].PlaceIndex = placeIndex2;
				}
			}
			// After rotation each place carries a new seat number, so the view for that seat is
			// rebased onto it and places without a player show the chair.
			foreach (UIPokerPlace place in m_Places)
			{
				// Unlike GetPlayerView, this match reads pl.Player without a null check.
				GUIPlayerViewPortraitPoker gUIPlayerViewPortraitPoker = m_Players.FirstOrDefault((GUIPlayerViewPortraitPoker pl) => pl.Player.PlaceIndex == place.PlaceIndex);
				if (ExtensionUINode.IsNULL(gUIPlayerViewPortraitPoker))
				{
					place.ShowChair();
					continue;
				}
				place.HideChair();
				gUIPlayerViewPortraitPoker.StartRebase(place, _Created);
			}
		}
	}

	private void ShowYourPlaceHintIfNecessary(GUIPlayerViewPortraitPoker _Parent)
	{
		// The key holds how many times the hint has been shown; from 3 on it is skipped.
		string text = "YOUR_PLACE_HINT_SHOW_COUNT";
		int showCount = PlayerPrefsController.GetInt(text);
		if (showCount >= 3)
		{
			return;
		}
		// The hint node has the parent's size and x, placed 160 units lower in y.
		UnityEngine.Rect rect = default(UnityEngine.Rect);
		UnityEngine.Rect rectInLCS = _Parent.RectInLCS;
		float x = rectInLCS.x;
		UnityEngine.Rect rectInLCS2 = _Parent.RectInLCS;
		float y = rectInLCS2.y - 160f;
		UnityEngine.Rect rectInLCS3 = _Parent.RectInLCS;
		float width = rectInLCS3.width;
		UnityEngine.Rect rectInLCS4 = _Parent.RectInLCS;
		rect = new UnityEngine.Rect(x, y, width, rectInLCS4.height);
		UINode uINode = UINode.Create(_Parent, "YourPlaceHint", rect);
		UIStyle style = UIRender.GetStyle("your_place_hint_arrow");
		UILabel.Create(uINode, "balloon", new UnityEngine.Rect(uINode.RectInLCS.x, uINode.RectInLCS.y, 130f, 70f), Language.Get("POKER_YOUR_PLACE_HINT"), UIRender.GetStyle("your_place_hint_balloon"), false, null);
		// Centers the arrow under the 130-wide balloon, its top 10 units plus one pixel above the
		// balloon's bottom edge.
		UIImage.Create(uINode, "arrow", new UnityEngine.Rect((uINode.RectInLCS.x + (130f - style.SpriteSize.width) / 2f), uINode.RectInLCS.y + 70f - 10f - UICamera.pixelSize, style.SpriteSize.width, style.SpriteSize.height), style);
		// Bobs the hint 25 units in y and back, each leg taking 0.5 seconds.
		iTween.MoveBy(uINode.gameObject, new Hashtable
		{
			{
				"y",
				25
			},
			{
				"easetype",
				iTween.EaseType.easeOutQuad
			},
			{
				"looptype",
				iTween.LoopType.pingPong
			},
			{
				"time",
				0.5f
			}
		});
		// The hint removes itself after 3 seconds, and the stored count goes up by one for each
		// time it is shown.
		uINode.Remove(3f);
		PlayerPrefsController.SetInt(text, showCount + 1);
	}
}
