/*
 * Manages the seat-level UI for the table's three places: portrait views for registered players
 * and, outside single sessions, a sit button and an invite button per seat. Every position comes
 * from a place's avatar transform in the 3D table, projected through the game camera onto the UI
 * camera. Instantiate creates the node, and Init must follow it to build the root node and the
 * avatar cache. LateUpdate does nothing until Init sets m_Inited; after that it refreshes the
 * chair buttons and player view rects every frame. RegisterPlayer and UnregisterPlayer maintain
 * m_Players, and the removed view of an account player stays pinned to its seat until it is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.Packets;

public class GUIPlayersAnimatorBlackjack : UINode
{
	private const float AVATAR_ANIMATION_TIME = 1.0f; // sec

	private List<UINode> m_ChairsSit = null;
	private List<UINode> m_ChairsInv = null;
	private Blackjack m_Blackjack;
	private bool m_Inited = false;
	private UINode m_ViewRoot;
	private float m_ChairButtonSize;

	/// <summary>
	/// Indexed by place, then kind: [place, 0] is the avatar place transform used for occupied
	/// seats, and [place, 1] is its first child, used for empty-seat buttons.
	/// </summary>
	private Transform[,] m_Avatars = new Transform[3, 2];
	private List<PlayerViewDesc> m_Players = new List<PlayerViewDesc>();

	//--------------------------------------------------------------------------
	public static GUIPlayersAnimatorBlackjack Instantiate(Blackjack _blackjack)
	{
		GUIPlayersAnimatorBlackjack playersAnimator = UITools.CreateObject<GUIPlayersAnimatorBlackjack>(_blackjack, "PlayersAnimator");
		playersAnimator.Create(_blackjack);

		return playersAnimator;
	}

	//--------------------------------------------------------------------------
	public void Init()
	{
		m_ViewRoot = UINode.Create(this, "root", RectInLCS, false);
		m_ViewRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		// Requires TableSetup to have at least three player places, each with a child under
		// AvatarPlace.
		for (int count = 0; count < 3; ++count)
		{
			m_Avatars[count, 0] = m_Blackjack.TableSetup.PlayerPlaces[count].AvatarPlace;
			m_Avatars[count, 1] = m_Blackjack.TableSetup.PlayerPlaces[count].AvatarPlace.GetChild(0);
		}

		// In single sessions the chair lists stay null, so UpdateChairsView returns at once and
		// m_ChairButtonSize stays 0.
		if (!m_Blackjack.Session.IsSingle)
		{
			m_ChairsSit = new List<UINode>();
			m_ChairsInv = new List<UINode>();

			//Control view
			for (int count = 0; count < 3; ++count)
			{
				UIStyle hiddenButtonStyleSit = UIRender.GetStyle("blackjack_opponent_chair_sit");
				UIStyle hiddenButtonStyleInv = UIRender.GetStyle("blackjack_opponent_chair_invite");
				// The invite sprite's width is used as both the width and the height of every
				// empty-seat rect.
				m_ChairButtonSize = hiddenButtonStyleInv.SpriteSize.width;
				Rect scRect = CalcRectForPlace(count);
				// Each lambda needs its own copy of the loop index. Capturing count would make
				// every sit button use the final value of the shared loop variable.
				int pickedPlace = count;
				UINode groupSit = UIButton.Create(m_ViewRoot, "sit_button", scRect, string.Empty, hiddenButtonStyleSit, () => SitToTable(pickedPlace), UIButtonHoverModificator.DarkeningEffect);
				// Both buttons share one rect, and UpdateChairsView keeps at most one of them
				// active per seat.
				UINode groupInv = UIButton.Create(m_ViewRoot, "invite_button", scRect, string.Empty, hiddenButtonStyleInv, () => InviteToTable(), UIButtonHoverModificator.DarkeningEffect);

				m_ChairsSit.Add(groupSit);
				m_ChairsInv.Add(groupInv);
			}
		}

		UpdateChairsView();
		m_Inited = true;
	}

	//--------------------------------------------------------------------------
	public void RegisterPlayer(PlayerBlackjack _Player)
	{
		// Ignores a second registration at an already-used place index, even when the earlier
		// player has Leave set.
		PlayerViewDesc lookDesc = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.PlaceIndex == _Player.PlaceIndex);
		if (lookDesc != null)
		{
			return;
		}

		PlayerViewDesc viewDesc = new PlayerViewDesc(CreatePlayerView(_Player));
		m_Players.Add(viewDesc);

		if (viewDesc.PlayerView.IsNotNULL())
		{
			viewDesc.PrevRect = viewDesc.PlayerView.Rect;
			// If GetWorldPlayerPos returns false, both vectors keep their prior values
			// (NewWorldPos starts at zero).
			GetWorldPlayerPos(viewDesc.PlayerView.Player, ref viewDesc.NewWorldPos);
			GetWorldPlayerPos(viewDesc.PlayerView.Player, ref viewDesc.PrevWorldPos);
		}
	}

	//--------------------------------------------------------------------------
	public void UnregisterPlayer(PlayerBlackjack _Player)
	{
		if (_Player == null)
		{
			return;
		}

		// Unlike RegisterPlayer, this matches by account ID, not by place.
		PlayerViewDesc viewDesc = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID);
		if (viewDesc == null)
		{
			return;
		}

		m_Players.Remove(viewDesc);
		viewDesc.PlayerView.Remove(false);

		if (viewDesc.PlayerView.Player.Info.IsAccount)
		{
			// The view was just removed. For the account player it is still snapped to its seat
			// every frame until it is actually destroyed.
			StartCoroutine(BindToPlaceCoroutine(viewDesc.PlayerView, viewDesc.PlayerView.Player.PlaceIndex));
		}
	}

	//--------------------------------------------------------------------------
	private IEnumerator BindToPlaceCoroutine(GUIPlayerView _PlayerView, int _Index)
	{
		while (_PlayerView.IsNotNULL())
		{
			Vector3 worldPos = GetWorldPlace(_Index);
			// Only x and y follow the seat; the view's own z is kept.
			_PlayerView.transform.position = new Vector3(worldPos.x, worldPos.y, _PlayerView.transform.position.z);
			yield return null;
		}

		yield return null;
	}

	//--------------------------------------------------------------------------
	public bool GetWorldPlayerPos(PlayerBase _Player, ref Vector3 _Pos)
	{
		// Accepts only place indices 0 to 2 for players who have not left; otherwise it returns
		// false and leaves _Pos unchanged.
		if (_Player == null || _Player.Leave || _Player.PlaceIndex < 0 || _Player.PlaceIndex >= 3)
		{
			return false;
		}
		_Pos = GetWorldPlace(_Player.PlaceIndex);
		return true;
	}

	//--------------------------------------------------------------------------
	public Vector3 GetWorldPlace(int _Index, bool _specialButton = false)
	{
		// No bounds check is made here; the callers in this class pass indices 0 to 2.
		return UICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(
				m_Blackjack.GUICamera.GetComponent<Camera>().WorldToScreenPoint(_specialButton ?
					m_Avatars[_Index, 1].position : m_Avatars[_Index, 0].position));
	}

	//--------------------------------------------------------------------------
	public bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		if (_Player == null || _Player.Leave)
		{
			return false;
		}

		foreach (PlayerViewDesc viewDesc in m_Players)
		{
			// Only valid, live views count; the first matching ID wins.
			if (viewDesc != null && viewDesc.PlayerView.IsNotNULL() && viewDesc.PlayerView.IsValid
				&& viewDesc.PlayerView.Player.Info.ID == _Player.Info.ID)
			{
				_Rect = viewDesc.PlayerView.RectInWCS;
				return true;
			}
		}

		return false;
	}

	//--------------------------------------------------------------------------
	public UINode GetGiftView(ulong _PlayerID)
	{
		// If any entry's view, player or info lookup throws, for example on a null reference, the
		// result is null instead of an exception.
		try
		{
			for (int count = 0; count < m_Players.Count; ++count)
			{
				if (_PlayerID == m_Players[count].PlayerView.Player.Info.ID)
				{
					return m_Players[count].PlayerView.GiftView;
				}
			}
		}

		catch (System.Exception)
		{
			return null;
		}

		return null;
	}

	#region show timeout
	//--------------------------------------------------------------------------
	public void StartTimeout(int _PlaceIndex, int _Time)
	{
		GUIPlayerViewPortraitBlackjack playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.StartTimeout(_Time, -1.0f);
		}
	}

	//--------------------------------------------------------------------------
	public void EndTimeout(int _PlaceIndex)
	{
		GUIPlayerViewPortraitBlackjack playerView = GetPlayerView(_PlaceIndex);
		if (playerView.IsNotNULL())
		{
			playerView.StopTimeout();
		}
	}
	#endregion

	//--------------------------------------------------------------------------
	public void SitToTable(int _Place)
	{
		// Only spectators can take a seat. After the buy-in is confirmed, a processing overlay is
		// shown, the auto-rebuy choice is saved, and a join request is sent with a 1-based seat
		// number, so place 0 becomes seat 1. Each of the three response callbacks removes the
		// overlay; the error callback also shows a dialog and logs the error.
		if (m_Blackjack.Spectate)
		{
			UIDialogChipsBuyInGame.Instantiate(m_Blackjack, m_Blackjack.Session.Table, this,
				(_Amount, _AutoRebuyEnabled) =>
				{
					UIProcessing.Instantiate();
					m_Blackjack.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
					GameClient.instance.Send(new JoinBlackjackTable(m_Blackjack.Session.Table.ID, (_Place + 1), _Amount, _AutoRebuyEnabled,
																	 _Table => { UIProcessing.DestroyInstance(); },
			                                                         _Error =>
			                                                         {
																		UIProcessing.DestroyInstance();
																		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_JOINTABLE"), true,UIDialog.BehaviourType.HideIfHidden);
																		StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
																	},
																	() => { UIProcessing.DestroyInstance(); }));
				},
				() => { },
				m_Blackjack.Session.AutoRebuyEnabled,
				_Place);
		}
	}

	//--------------------------------------------------------------------------
	// views
	//--------------------------------------------------------------------------
	private class PlayerViewDesc
	{
		/// <summary>
		/// This class writes PrevRect and the world positions only at registration.
		/// </summary>
		public GUIPlayerViewPortraitBlackjack PlayerView = null;
		public Rect PrevRect;
		public Vector3 PrevWorldPos;
		public Vector3 NewWorldPos = Vector3.zero;

		public PlayerViewDesc(GUIPlayerViewPortraitBlackjack _View)
		{
			this.PlayerView = _View;
		}
	}
	#region unity methods

	//--------------------------------------------------------------------------
	void LateUpdate()
	{
		if (!m_Inited)
		{
			return;
		}

		UpdateChairsView();
		foreach (PlayerViewDesc viewDesc in m_Players)
		{
			if (viewDesc == null || viewDesc.PlayerView.Player == null)
			{
				continue;
			}

			// Views whose players have out-of-range places keep their last rect.
			if (viewDesc.PlayerView.Player.PlaceIndex >= 0 && viewDesc.PlayerView.Player.PlaceIndex < 3)
			{
				// Outside HD, the account's own view sits at the bottom center of the screen
				// instead of at its seat.
				if (viewDesc.PlayerView.Player.Info.IsAccount && !AppConfig.IS_HD)
				{
					viewDesc.PlayerView.Rect = CalcRectForAccount();
				}
				else
				{
					viewDesc.PlayerView.Rect = CalcRectForPlace(viewDesc.PlayerView.Player.PlaceIndex);
				}
			}
		}
	}

	//--------------------------------------------------------------------------
	// simple inited methods
	//--------------------------------------------------------------------------
	private Vector2 PlayerViewLandscapeRectSize
	{
		get { return new Vector2(GUIPlayerViewLandscape.DEFAULT_WIDTH, GUIPlayerViewLandscape.DEFAULT_HEIGHT); }
	}

	private Vector2 PlayerViewRectSize
	{
		// HD uses a fixed 100x140 view size.
		get { return AppConfig.IS_HD ? new Vector2(100.0f, 140.0f) : new Vector2(GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT); }
	}

	void Create(Blackjack _Blackjack)
	{
		base.Create(_Blackjack.RectInLCS);
		m_Blackjack = _Blackjack;
	}


	//--------------------------------------------------------------------------
	/// <summary>
	/// Creates the player view.
	/// </summary>
	/// <returns>The player view.</returns>
	/// <param name="_Player">Player.</param>
	private GUIPlayerViewPortraitBlackjack CreatePlayerView(PlayerBlackjack _Player)
	{
		return GUIPlayerViewPortraitBlackjack.Instantiate(m_ViewRoot,
				new Rect(0, 0, PlayerViewRectSize.x, PlayerViewRectSize.y), m_Blackjack, _Player,
				(_Player.PlaceIndex < 1 ? PlayerViewOrientation.Left : PlayerViewOrientation.Right));
	}

	//--------------------------------------------------------------------------
	/// <summary>
	/// Calculates the rect for account.
	/// </summary>
	/// <returns>The rect for account.</returns>
	private Rect CalcRectForAccount()
	{
		// Centers the view horizontally, with its bottom edge at yMax minus a margin of 118 (HD)
		// or 5. For example, a width of 1000 and a view width of 100 give x + 450.
		return new Rect(RectInLCS.x + (RectInLCS.width - PlayerViewRectSize.x) * .5f,
				RectInLCS.yMax - PlayerViewRectSize.y - (AppConfig.IS_HD ? 118 : 5),
				PlayerViewRectSize.x,
				PlayerViewRectSize.y);
	}

	//--------------------------------------------------------------------------
	private Rect CalcRectForPlace(int _Index)
	{
		float width = PlayerViewRectSize.x;
		float height = PlayerViewRectSize.y;
		PlayerBase player = GetPlayerOnThePlaceIndex(_Index);
		// An empty or left seat uses the square button size and the avatar's child transform. With
		// a size of 64 at world (300, 200), the rect is (268, 168, 64, 64).
		bool isEmptySlot = player == null || player.Leave;
		if (isEmptySlot)
		{
			width = m_ChairButtonSize;
			height = m_ChairButtonSize;
		}
		Vector3 worldPos = GetWorldPlace(_Index, isEmptySlot);
		Rect scRect = new Rect();
		scRect = new Rect(worldPos.x - .5f * width, worldPos.y - .5f * height, width, height);
		return scRect;
	}

	//--------------------------------------------------------------------------
	private void UpdateChairsView()
	{
		if (m_ChairsSit == null || m_ChairsInv == null)
		{
			return;
		}

		for (int count = 0; count < m_ChairsSit.Count; ++count)
		{
			bool freePlace = IsPlaceFree(count);
			// Occupied seats whose buttons are already hidden are skipped, so their rects are not
			// recomputed every frame.
			if (!freePlace && !m_ChairsSit[count].gameObject.activeSelf && !m_ChairsInv[count].gameObject.activeSelf)
			{
				continue;
			}
			// A spectator sees the sit button on free seats; a seated player sees the invite
			// button.
			m_ChairsSit[count].gameObject.SetActive(freePlace && m_Blackjack.Spectate);
			m_ChairsInv[count].gameObject.SetActive(freePlace && !m_Blackjack.Spectate);
			Rect scRect = CalcRectForPlace(count);
			m_ChairsSit[count].Rect = scRect;
			m_ChairsInv[count].Rect = scRect;
		}
	}

	//--------------------------------------------------------------------------
	private bool IsPlaceFree(int _Index)
	{
		foreach (PlayerViewDesc viewDesc in m_Players)
		{
			// A seat is free unless a registered, non-leaving player holds that index.
			if (viewDesc.PlayerView.Player != null && viewDesc.PlayerView.Player.PlaceIndex == _Index && !viewDesc.PlayerView.Player.Leave)
			{
				return false;
			}
		}

		return true;
	}

	//--------------------------------------------------------------------------
	public GUIPlayerViewPortraitBlackjack GetPlayerView(int _Index)
	{
		GUIPlayerViewPortraitBlackjack view = null;
		foreach (PlayerViewDesc viewDesc in m_Players)
		{
			view = viewDesc.PlayerView;
			// Returns the first match in registration order.
			if (view.Player != null && !view.Player.Leave && view.Player.PlaceIndex == _Index)
			{
				return view;
			}
		}

		return null;
	}

	//--------------------------------------------------------------------------
	private PlayerBlackjack GetPlayerOnThePlaceIndex(int _Index)
	{
		GUIPlayerViewPortraitBlackjack playerView = GetPlayerView(_Index);
		if (playerView.IsNULL())
		{
			return null;
		}
		return (PlayerBlackjack)playerView.Player;
	}

	//--------------------------------------------------------------------------
	private void InviteToTable()
	{
		UIDialogTableInvite.Instantiate(m_Blackjack);
	}

	#endregion
}
