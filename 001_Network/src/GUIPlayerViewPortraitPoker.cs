/*
 * Draws one poker seat on top of the portrait player view. It places a stake label and chip stack,
 * a dealer chip, a timeout progress ring, face-down pocket cards and two face-up player cards,
 * using positions read from the assigned UIPokerPlace. CreateView builds these nodes once.
 * UpdateView then, each frame, slides the view between places, refreshes the stake text, tints the
 * progress ring and swaps the name label for the state label. The deal and hide methods animate
 * cards from or toward the board centre, through coroutines timed by the table's TimeProvider or
 * iTween callbacks found by method name. StartRebase moves the view to a new place and reapplies
 * the place-dependent rects, so it expects CreateView to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GUIPlayerViewPortraitPoker : GUIPlayerViewPortrait
{
	/// <summary>
	/// Zero-size anchor at the vertical centre of the view. It sits on the right edge for Left
	/// orientation and at x 0 otherwise, and AssignToNewPlace recomputes it after the orientation
	/// changes.
	/// </summary>
	protected Rect VipBadgeRect
	{
		get
		{
			var rect = Orientation == PlayerViewOrientation.Left ?
				new Rect(ViewRect.xMax, ViewRect.center.y, 0, 0) :
				new Rect(0, ViewRect.center.y, 0, 0);

			return rect;
		}
	}

	protected override bool HasConfirmView { get { return false; } }

	protected override float GiftViewOffs { get { return ViewRect.center.y; } }

	/// <summary>
	/// Duration in seconds shared by place slides, chip moves to the pot and the player-card
	/// scale-in. It also sets the fade-in part of the 0.6 second pocket-card deal.
	/// </summary>
	private const float ANIM_TIME = 0.3f;

	private UINode m_StakeNode = null;

	private UILabel m_StakeLabel = null;
	private UINode m_StakeChipsNode = null;

	private UIChipStack m_ChipStack = null;

	private UINode m_VipBadge = null;

	private UIText m_StateLabel = null;

	private UINode m_PocketCardsRoot = null;
	private UINode m_PocketCards = null;
	private UIImage m_PocketCardsSprite = null;

	private UIImage m_DealerChip = null;
	private UISplineMesh m_Progress = null;

	private UINode m_PlayerCardsRoot = null;
	/// <summary>
	/// 0 while no face-up cards are shown and 2 after DealPlayerCards or ShowCardsAboveAvatar.
	/// ShowCardsAboveAvatar picks fresh placement or an animated move based on it.
	/// </summary>
	private int m_PlayerCardsCount = 0;
	/// <summary>
	/// CreateView fills this with exactly two cards, and the fixed indexes 0 and 1 used elsewhere
	/// depend on that.
	/// </summary>
	private readonly List<UIPokerCard> m_PlayerCards = new List<UIPokerCard>(2);

	private UILabel m_MoneyChangedLabel;

	/// <summary>
	/// Duration and start of the turn timeout, both on the TimeProvider clock. A duration of zero
	/// keeps the progress ring hidden in UpdateView.
	/// </summary>
	private float m_TimeoutTime = 0;
	private float m_TimeoutStartTime = 0;

	/// <summary>
	/// Slide state for StartRebase: the target place, the start time and the rect the view had
	/// before it was reassigned.
	/// </summary>
	private bool m_IsMoving = false;
	private UIPokerPlace m_NewPlace = null;
	private float m_StartMovingTime = 0;
	private Rect m_StartMovingRect;

	/// <summary>
	/// World-space centre of the table board; dealt cards fly out from here and hidden pocket cards
	/// head toward it.
	/// </summary>
	private Vector2 DealerPosition { get { return m_Table.Board.RectInWCS.center; } }

	public UIPokerPlace Place { get; private set; }

	public List<UIPokerCard> PlayerCards { get { return m_PlayerCards; } }

	public static float PokerPlaceWidth { get { return DEFAULT_WIDTH; } }

	public static float PokerPlaceHeight { get { return DEFAULT_HEIGHT; } }

	private PokerBase m_Table;
	public override Table Table
	{
		get { return m_Table; }
		// Accepts null or a PokerBase; any other type only logs an error, and the previous table
		// is kept.
		protected set
		{
			if (!(value is PokerBase) && value.IsNotNULL())
				Print.LogError("GUIPlayerViewPortraitPoker.Table should be of type PokerBase!");
			else
				m_Table = value as PokerBase;
		}
	}

	public static GUIPlayerViewPortraitPoker Instantiate(UINode _Group, Table _Table, UIPokerPlace _Place, PlayerPoker _Player, bool _EnableGiftButton = true)
	{
		var obj = UITools.CreateObject<GUIPlayerViewPortraitPoker>(_Group, "PlayerViewPoker");
		obj.Create(_Table, _Place, _Player, _EnableGiftButton);
		return obj;
	}

	private void Create(Table _Table, UIPokerPlace _Place, PlayerPoker _Player, bool _EnableGiftButton = true)
	{
		// Place is set first: the rect passed to base.Create uses its Offset, and CreateView and
		// CreateStakeNode read Place.PositionConfig.
		Place = _Place;
		base.Create(new Rect(_Place.Offset.x, _Place.Offset.y, PokerPlaceWidth, PokerPlaceHeight),
			_Table, _Player, true, _Place.Orientation, _EnableGiftButton);
	}

	/// <summary>
	/// Called on every UpdateView frame while the ring is shown, not once per timeout.
	/// </summary>
	protected virtual void OnProgressStart() { }

	protected virtual void OnProgressStop() { }

	/// <summary>
	/// UpdateView drains the ring from full to empty over _Time seconds, counted from the current
	/// TimeProvider time.
	/// </summary>
	public void StartTimeout(float _Time)
	{
		m_TimeoutStartTime = Table.TimeProvider.time;
		m_TimeoutTime = _Time;
	}

	public void EndTimeout()
	{
		m_TimeoutTime = 0;
	}

	public void ShowDim()
	{
		// Halves the avatar's RGB channels and keeps it fully opaque.
		if (m_Avatar.IsNotNULL())
			m_Avatar.Color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	}

	public void HideDim()
	{
		if (m_Avatar.IsNotNULL())
			m_Avatar.Color = Color.white;
	}

	protected override void CreateView()
	{
		base.CreateView();

		// Throws InvalidCastException if Player is not a PlayerPoker; the other casts in this
		// class behave the same way.
		var player = (PlayerPoker)Player;

		CreateStakeNode();

		m_StakeChipsNode = UINode.Create(m_ContentNode, "stake_chips_parent", Place.PositionConfig.StakeChipsRect, false);

		// The ring matches the avatar size and sits 2 units lower on y than the avatar rect.
		m_Progress = UISplineMesh.Create(m_ContentNode, "splash_poker_progress",
			new Rect(new Vector2(AvatarRect.x, AvatarRect.y - 2), AvatarRect.size), "PortraitSpline");
		m_Progress.Progress = 0.0f;

		var dealerChipStyle = UIRender.GetStyle("dealer_chip");
		m_DealerChip = UIImage.Create(m_ContentNode, "DealerChip", Place.PositionConfig.ChipRect, dealerChipStyle, false);

		CreatePocketCards();

		// The state label shares NameRect with the name view, and UpdateView shows only one of
		// them at a time.
		m_StateLabel = UIText.Create(m_PlayerView, "game_opponent_state", NameRect,
			!String.IsNullOrEmpty(player.State) ? Language.Get(player.State) : String.Empty);

		UpdateStateLabelStyle();

		m_PlayerCardsRoot = UINode.Create(m_ContentNode, "player_cards", ViewRect, false);

		var info = (PokerPlayerInfo)player.Info;

		// The badge exists only for VIP players, so later code must null-check m_VipBadge.
		if (info.Vip)
		{
			m_VipBadge = UIImage.Create(
					m_PlayerView,
					"vip_badge",
					VipBadgeRect,
					UIRender.GetStyle("game_opponent_vip_badge"),
				false);
		}

		// The two slots are 35 units apart and 84 wide, so the second card overlaps the first.
		var playerCardRects = new Rect[]
		{
			new Rect(ViewRect.x + 170, ViewRect.y + 112, 84, 112),
			new Rect(ViewRect.x + 205, ViewRect.y + 112, 84, 112),
		};

		m_PlayerCardsCount = 0;

		// Cards start hidden; DealPlayerCards or ShowCardsAboveAvatar activate them.
		for (int i = 0; i < 2; i++)
		{
			var card = UIPokerCard.Create(m_PlayerCardsRoot, playerCardRects[i]);
			card.gameObject.SetActive(false);

			m_PlayerCards.Add(card);
		}
	}

	private void UpdateStateLabelStyle()
	{
		// Picks "game_opponent_state" or "game_opponent_state_vip" based on HasVipSuffix.
		// AttachAttribute calls this again when a force-suffix attribute arrives.
		if (m_StateLabel.IsNotNULL())
			m_StateLabel.TextStyle = UIRender.GetStyle(string.Format("game_opponent_state{0}", this.HasVipSuffix() ? "_vip" : string.Empty));
	}

	public void DealPocketCards(bool _Animate)
	{
		// Existing cards are shown again at alpha 0 when animating, since the coroutine fades them
		// in, or at alpha 1 straight away.
		if (m_PocketCards.IsNULL())
			CreatePocketCards();
		else
		{
			m_PocketCards.gameObject.SetActive(true);
			SetPocketCardsAlpha(_Animate ? 0 : 1);
		}

		if (_Animate)
			StartCoroutine(DealPocketCardsCoroutine());
		else
		{
			// Without animation the root is mirrored on x (-1) for Left seats so the cards face
			// the table.
			var scale = m_PocketCardsRoot.transform.localScale;
			scale.x = (Orientation == PlayerViewOrientation.Left) ? -1.0f : 1.0f;
			m_PocketCardsRoot.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Scale x is forced to 1 during the flight so the motion is not mirrored. Over 0.6 seconds the
	/// cards ease from DealerPosition to the root, rotate from 180 to 0 degrees and fade in over
	/// the first 0.3 seconds; the clamp then holds alpha at 1. For example, at time 0.15 t is 0.25,
	/// the angle is 135 and the alpha input is 0.5.
	/// </summary>
	private IEnumerator DealPocketCardsCoroutine()
	{
		var scale = m_PocketCardsRoot.transform.localScale;
		scale.x = 1;
		m_PocketCardsRoot.transform.localScale = scale;

		float time = 0;

		while (time < 0.6f)
		{
			float t = time / 0.6f;

			m_PocketCards.transform.position = new Vector3(
				Utility.EaseOutQuadFunc(DealerPosition.x, m_PocketCardsRoot.transform.position.x, t),
				Utility.EaseOutQuadFunc(DealerPosition.y, m_PocketCardsRoot.transform.position.y, t),
				m_PocketCards.transform.position.z
			);

			m_PocketCards.transform.localEulerAngles = new Vector3(0, 0, 180 * Mathf.Clamp01(1.0f - t));

			SetPocketCardsAlpha(Utility.EaseOutQuadFunc(0, 1, Mathf.Clamp01(time / ANIM_TIME)));

			yield return new WaitForEndOfFrame();

			// Stops if the component was destroyed during the frame wait, before any field is
			// touched.
			if (this.IsNULL())
				yield break;

			time += Table.TimeProvider.deltaTime;
		}

		// Snaps to the exact final pose, because the last loop step can end short of t = 1.
		m_PocketCards.transform.position = new Vector3(
			m_PocketCardsRoot.transform.position.x,
			m_PocketCardsRoot.transform.position.y,
			m_PocketCards.transform.position.z
		);

		m_PocketCards.transform.localEulerAngles = new Vector3(0, 0, 0);

		SetPocketCardsAlpha(1.0f);

		// Flip back if needed
		scale = m_PocketCardsRoot.transform.localScale;
		scale.x = (Orientation == PlayerViewOrientation.Left) ? -1.0f : 1.0f;
		m_PocketCardsRoot.transform.localScale = scale;
	}

	/// <summary>
	/// iTween also calls this by name as onupdate and oncomplete, so renaming it breaks the hide
	/// fade.
	/// </summary>
	private void SetPocketCardsAlpha(float _Value)
	{
		m_PocketCardsSprite.SetAlpha(_Value);
	}

	public void HidePocketCards(bool _Animate)
	{
		if (m_PocketCards.IsNotNULL())
		{
			if (_Animate)
			{
				// The card should disappear at the dealer point. We should know exact
				// direction for it to do so. We'll try to approximate the answer nevertheless.

				// Point the card should move to
				var targetPoint = Vector2.MoveTowards(m_PocketCards.transform.position, DealerPosition, 50);

				iTween.MoveTo(m_PocketCards.gameObject, iTween.Hash(
					"position", new Vector3(targetPoint.x, targetPoint.y, m_PocketCards.transform.position.z),
					"time", 0.6f,
					"easetype", iTween.EaseType.easeOutQuad
				));

				// oncompleteparams captures the position from before the move, so the callback
				// returns the hidden cards to their resting spot.
				iTween.RotateAdd(m_PocketCards.gameObject, iTween.Hash(
					"z", -90,
					"time", 0.6f,
					"easetype", iTween.EaseType.easeOutQuad,
					"oncompletetarget", gameObject,
					"oncomplete", "HidePocketCardsCallback",
					"oncompleteparams", m_PocketCards.transform.position
				));

				iTween.ValueTo(gameObject, iTween.Hash(
					"from", 1.0f,
					"to", 0.0f,
					"time", 0.6f,
					"onupdate", "SetPocketCardsAlpha",
					"easetype", iTween.EaseType.easeInOutQuad,
					"oncomplete", "SetPocketCardsAlpha",
					"oncompleteparams", 1.0f
				));
			}
			else
			{
				// Stops any running tweens on the cards before deactivating them, so a later deal
				// is not moved by a leftover hide tween.
				SetPocketCardsAlpha(0);

				iTween.Stop(m_PocketCards.gameObject);
				m_PocketCards.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Called by iTween when the hide rotation finishes; it hides the cards at once and restores
	/// their pre-animation position.
	/// </summary>
	private void HidePocketCardsCallback(Vector3 _InititialPosition)
	{
		if (m_PocketCards.IsNotNULL())
		{
			HidePocketCards(false);
			m_PocketCards.gameObject.transform.position = _InititialPosition;
		}
	}

	public void SetStake(double _Value, bool _Instant = false)
	{
		// Zero or negative values are ignored; they do not clear an existing stake.
		// DeletePlayerStake does that.
		if (_Value <= 0d)
			return;

		// The value is truncated to long for the chip style, so 12.9 is treated as 12.
		var chips = UIUtils.GetChipStyleFromValue((long)_Value);

		((PlayerPoker)Player).Stake = _Value;

		if (m_ChipStack.IsNULL())
		{
			m_ChipStack = UIChipStack.Create(m_StakeChipsNode, m_StakeChipsNode.RectInLCS, 10);
			m_ChipStack.CreateChips(chips);
		}
		else
		{
			// The stack is rebuilt from scratch on every call, so repeated stakes do not pile
			// chips together.
			m_ChipStack.DeleteChips();
			m_ChipStack.CreateChips(chips);
		}

		// The player view centre is converted into the stack's local space. A non-instant move
		// starts from there, so chips appear to travel from the avatar to the stake spot.
		var goalPosition = m_ChipStack.ChipTransform.InverseTransformPoint(m_PlayerView.RectInWCS.center);
		var initialPosition = m_ChipStack.ChipTransform.localPosition;

		if (_Instant)
			m_ChipStack.MoveChips(initialPosition, initialPosition, 1.0f, 1, false, false);
		else
			m_ChipStack.MoveChips(goalPosition, initialPosition, 0.0f, 1, false, false);

	}

	public void FinishBetRound(Rect _TablePotRect)
	{
		((PlayerPoker)Player).Stake = 0;

		if (m_ChipStack.IsNotNULL() && m_ChipStack.ChipTransform != null)
		{
			var from = m_ChipStack.ChipTransform.localPosition;
			// The target is the pot rect's origin minus half its size. For a pot rect (400, 300,
			// 100, 60) that is (350, 270) in world space, converted into the stack's local space.
			var to = m_ChipStack.ChipTransform.InverseTransformPoint(new Vector2(_TablePotRect.x - _TablePotRect.width / 2.0f, _TablePotRect.y - _TablePotRect.height / 2.0f));

			m_ChipStack.MoveChips(from, to, 1, ANIM_TIME, true, true);
		}
	}

	/// <summary>
	/// Last stake shown in the label, so the text and layout are recomputed only when the stake
	/// changes. CreateStakeNode sets it to double.MaxValue to force one refresh.
	/// </summary>
	private double m_PlayerPreviousStake;

	protected override void UpdateView()
	{
		base.UpdateView();

		var player = (PlayerPoker)Player;

		if (m_IsMoving)
		{
			// Linear slide from the saved rect to the new place offset. With a start x of 100, a
			// target of 400 and 0.15 seconds elapsed, t is 0.5 and x is 250.
			if (Table.TimeProvider.time - m_StartMovingTime < ANIM_TIME)
			{
				float t = (Table.TimeProvider.time - m_StartMovingTime) / ANIM_TIME;

				float x = (m_NewPlace.Offset.x - m_StartMovingRect.x) * t;
				float y = (m_NewPlace.Offset.y - m_StartMovingRect.y) * t;

				Rect = new Rect(m_StartMovingRect.x + x, m_StartMovingRect.y + y, Rect.width, Rect.height);
			}
			else
			{
				// Once ANIM_TIME has passed, the view snaps exactly onto the place and sliding
				// ends.
				Rect = new Rect(m_NewPlace.Offset.x, m_NewPlace.Offset.y, Rect.width, Rect.height);
				m_IsMoving = false;
			}
		}

		if (m_StakeLabel.IsNotNULL() && player.Stake != m_PlayerPreviousStake)
		{
			if (player.Stake > 0.0d)
			{
				var stakeStr = Utility.ToDisplayCurrencyString(player.Stake, true);
				var size = m_StakeLabel.Style.CalcScreenSize(stakeStr, 0.0f);
				var width = m_StakeLabel.Style.CalcWidth(stakeStr);

				// Seats on the right, and local index 4, anchor the label at x 0 so it grows
				// rightward. Other seats offset it by -width so it ends at the node origin.
				m_StakeLabel.Rect = new Rect(
					Orientation == PlayerViewOrientation.Right || Place.LocalIndex == 4 ?
						0.0f :
						-width,
					m_StakeLabel.Rect.y,
					size.x,
					m_StakeLabel.Rect.height
					);

				m_StakeLabel.gameObject.SetActive(true);
				m_StakeLabel.Text = stakeStr;
			}
			else
				m_StakeLabel.gameObject.SetActive(false);

			m_PlayerPreviousStake = player.Stake;
		}

		if (m_DealerChip.IsNotNULL())
			m_DealerChip.gameObject.SetActive(player.IsDealer);

		if (m_Progress.IsNotNULL())
		{
			// cur runs from 1 down to 0. Green fades into red through yellow: at cur 0.75, r is
			// 0.5 and g is 1; at cur 0.25, r is 1 and g is 0.5. Below 0.02 the ring also fades, so
			// cur 0.01 gives alpha 0.5. With no timeout the elapsed time is never below zero, so
			// the ring stays hidden.
			if (Table.TimeProvider.time - m_TimeoutStartTime < m_TimeoutTime)
			{
				float cur = 1.0f - (Table.TimeProvider.time - m_TimeoutStartTime) / m_TimeoutTime;

				float r = cur < 0.5 ? 1 : 1 - ((cur - 0.5f) * 2);
				float g = cur > 0.5 ? 1 : (cur * 2);
				float b = 0;
				float a = 1;
				if (cur < 0.02f)
				{
					a -= (0.02f - cur) * 50;
				}

				// Winners never see the ring, even while a timeout runs.
				m_Progress.gameObject.SetActive(!Winner);

				OnProgressStart();

				m_Progress.Progress = cur;
				m_Progress.Color = new Color(r, g, b, a);
			}
			else
			{
				m_Progress.gameObject.SetActive(false);

				OnProgressStop();
			}
		}

		if (m_StateLabel.IsNotNULL() && m_NameView.IsNotNULL())
		{
			// A non-empty state takes the place of the player's name until the state is cleared.
			if (!String.IsNullOrEmpty(player.State))
			{
				m_NameView.gameObject.SetActive(false);
				m_StateLabel.gameObject.SetActive(true);
				m_StateLabel.Text = !String.IsNullOrEmpty(player.State) ? Language.Get(player.State) : String.Empty;
			}
			else
			{
				m_StateLabel.gameObject.SetActive(false);
				m_NameView.gameObject.SetActive(true);
			}
		}
	}

	void CreateStakeNode()
	{
		// The node is reused on rebase; only its rect follows the new place.
		if (m_StakeNode.IsNULL())
			m_StakeNode = UINode.Create(m_ContentNode, "Stake", Place.PositionConfig.StakeRect, false);
		else
			m_StakeNode.Rect = Place.PositionConfig.StakeRect;

		// Forces UpdateView to lay out the new label even if the stake is unchanged.
		m_PlayerPreviousStake = double.MaxValue;
		if (m_StakeLabel.IsNotNULL())
			m_StakeLabel.Remove(-1);

		// Side-specific background style with an HD variant; the side rule matches the one
		// UpdateView uses for the label offset.
		var labelStyle = Orientation == PlayerViewOrientation.Right || Place.LocalIndex == 4 ?
			AppConfig.IS_HD ? UIRender.GetStyle("pot_back_right_hd")
			: UIRender.GetStyle("pot_back_right")
			: AppConfig.IS_HD ? UIRender.GetStyle("pot_back_left_hd")
			: UIRender.GetStyle("pot_back_left");

		var size = PokerEventBased.StakeSize;

		// The label is centred on the stake node, sized by PokerEventBased.StakeSize.
		m_StakeLabel = UILabel.Create(m_StakeNode, "PotLabel",
			new Rect(-size.x / 2, -size.y / 2, size.x, size.y), String.Empty, labelStyle);
	}

	void CreatePocketCards()
	{
		// The first call builds the root at CardsRect, a child covering it, and a sprite centred
		// on the child at the "two_cards" sprite size, all hidden. Later calls only reposition for
		// the current place and clear rotation, leaving visibility and alpha as they were.
		if (m_PocketCards.IsNULL())
		{
			var cardStyle = UIRender.GetStyle("two_cards");

			m_PocketCardsRoot = UINode.Create(m_ContentNode, "pocket_cards_root", Place.PositionConfig.CardsRect, false);

			m_PocketCards = UINode.Create(m_PocketCardsRoot, "pocket_cards", m_PocketCardsRoot.RectInLCS, false);

			m_PocketCardsSprite = UIImage.Create(
				m_PocketCards, "pocket_cards_sprite",
				new Rect(-cardStyle.SpriteSize.width / 2, -cardStyle.SpriteSize.height / 2, cardStyle.SpriteSize.width, cardStyle.SpriteSize.height),
				cardStyle);

			m_PocketCards.gameObject.SetActive(false);
		}
		else
		{
			m_PocketCardsRoot.Rect = Place.PositionConfig.CardsRect;
			m_PocketCards.Rect = m_PocketCardsRoot.RectInLCS;

			m_PocketCards.transform.localEulerAngles = new Vector3(0, 0, 0);
		}
	}

	public void StartRebase(UIPokerPlace _NewPlace, bool _Created)
	{
		// With _Created true the view jumps at once; otherwise UpdateView slides it from the saved
		// rect.
		m_NewPlace = _NewPlace;

		m_StartMovingTime = Table.TimeProvider.time;
		// Saved before AssignToNewPlace overwrites Rect, so the slide starts from the old position
		// on the next frame.
		m_StartMovingRect = Rect;

		m_IsMoving = !_Created;
		AssignToNewPlace(m_NewPlace);
	}

	private void AssignToNewPlace(UIPokerPlace _NewPlace)
	{
		// Orientation is set before the stake node, VIP badge and gift rects are rebuilt, because
		// they read it.
		Place = _NewPlace;

		Rect = new Rect(_NewPlace.Offset.x, _NewPlace.Offset.y, Rect.width, Rect.height);
		Orientation = _NewPlace.Orientation;

		CreateStakeNode();
		m_StakeChipsNode.Rect = Place.PositionConfig.StakeChipsRect;

		if (m_ChipStack.IsNotNULL())
			m_ChipStack.Reset();

		m_DealerChip.Rect = Place.PositionConfig.ChipRect;

		m_GiftView.Rect = GiftViewRect;
		m_Gift.Flip = Orientation == PlayerViewOrientation.Right;

		if (m_VipBadge.IsNotNULL())
			m_VipBadge.Rect = VipBadgeRect;

		CreatePocketCards();
	}

	public void ShowCardsAboveAvatar(CardInfo[] _Cards)
	{
		// Despite its name this is the player-cards root rect. The cards sit at its left and right
		// edges, 24 units below its top, sized from the first card's style. _Cards must hold at
		// least two entries.
		var avatarRect = m_PlayerCardsRoot.Rect;
		UIStyle style = UIRender.GetStyle(_Cards[0].ToString());

		var playerCardRects = new Rect[]
		{
			new Rect(avatarRect.xMin + style.SpriteSize.width / 2, avatarRect.yMax - style.SpriteSize.height / 2 - 24, style.SpriteSize.width, style.SpriteSize.height),
			new Rect(avatarRect.xMax - style.SpriteSize.width / 2, avatarRect.yMax - style.SpriteSize.height / 2 - 24, style.SpriteSize.width, style.SpriteSize.height),
		};

		// Moves the gift view out of the cards' way; DeletePlayerCards moves it back.
		ShiftGiftView = true;

		if (m_PlayerCardsCount == 0)
		{
			// With no cards showing, both faces are set and the root scales up from half size.
			m_PlayerCardsCount = 2;

			for (int i = 0; i < 2; ++i)
			{
				m_PlayerCards[i].SetCard(_Cards[i]);
				m_PlayerCards[i].Rect = playerCardRects[i];

				m_PlayerCards[i].gameObject.SetActive(true);
			}

			m_PlayerCardsRoot.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "scale", new Vector3(1.0f, 1.0f, 1.0f), "time", ANIM_TIME));
		}
		else
		{
			// Cards already dealt keep their faces. They are moved from their dealt slots to the
			// new rects, and the end positions are found by setting the rects before restoring the
			// start positions.
			if (m_PlayerCards.Count != 2)
			{
				Print.LogError("Invalid player's cards number. Player should have exactly 2 cards.");
				return;
			}

			m_PlayerCards[0].gameObject.SetActive(true);
			m_PlayerCards[1].gameObject.SetActive(true);

			var localStartPositions = new List<Vector3>(2);
			localStartPositions.Add(m_PlayerCards[0].transform.localPosition);
			localStartPositions.Add(m_PlayerCards[1].transform.localPosition);

			m_PlayerCards[0].Rect = playerCardRects[0];
			m_PlayerCards[1].Rect = playerCardRects[1];

			var localEndPositions = new List<Vector3>(2);
			localEndPositions.Add(m_PlayerCards[0].transform.localPosition);
			localEndPositions.Add(m_PlayerCards[1].transform.localPosition);

			iTween.ScaleTo(m_PlayerCardsRoot.gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "scale", new Vector3(1.0f, 1.0f, 1.0f), "time", ANIM_TIME));

			for (int i = 0; i < 2; ++i)
			{
				m_PlayerCards[i].transform.localPosition = localStartPositions[i];
				iTween.MoveTo(m_PlayerCards[i].gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", ANIM_TIME,
					"position", localEndPositions[i], "islocal", true));
			}

			// Straightens the second card, which the deal tilts by 11 degrees.
			iTween.RotateTo(m_PlayerCards[1].gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "time", ANIM_TIME, "z", 0));
		}

	}
	public void HideCardsAboveAvatar()
	{
		DeletePlayerCards();
	}

	public void ShowMoneyChanged(double _Diff)
	{
		var str = Utility.ToDisplayCurrencyString(_Diff, true, true, false, true);
		var labelStyle = UIRender.GetStyle("player_money_changed");

		if (m_MoneyChangedLabel.IsNotNULL())
		{
			// A new change replaces any label still animating; both tweens share this name, so
			// both stop.
			iTween.StopByName(gameObject, "money_changed");
			m_MoneyChangedLabel.Remove();
		}

		m_MoneyChangedLabel = UILabel.Create(m_PlayerView, "money_diff", new Rect(), String.Empty, labelStyle);
		float width = labelStyle.CalcScreenWidth(str);
		float height = 28;

		// Centres the label on its offset, at three quarters of the view width and 20 units above
		// the bottom edge.
		m_MoneyChangedLabel.RectInLCS = new Rect(-width * 0.5f, -height * 0.5f, width, height);
		m_MoneyChangedLabel.Text = str;
		m_MoneyChangedLabel.Offset = new Vector2(
			ViewRect.width * 0.75f,
			ViewRect.yMax - 20
			);

		// Rises to the top of the view over 2.4 seconds and fades to 0.4 over 2.1 seconds, then is
		// removed.
		iTween.ValueTo(
				gameObject,
				iTween.Hash(
						"name", "money_changed",
						"easetype", iTween.EaseType.easeInQuad,
						"time", 2.4f,
						"onupdate", "UpdateMoneyPosition",
						"from", m_MoneyChangedLabel.Rect.y,
						"to", ViewRect.yMin,
						"oncompletetarget", gameObject,
						"oncomplete", "ShowMoneyChangedCallback"
					)
			);

		iTween.ValueTo(
				gameObject,
				iTween.Hash(
						"name", "money_changed",
						"easetype", iTween.EaseType.easeInQuint,
						"from", 1.0f,
						"to", 0.4f,
						"time", 2.1f,
						"onupdate", "SetMoneyChangedLabelAlpha"
					)
			);
	}

	/// <summary>
	/// iTween callback by name, run when the rise finishes.
	/// </summary>
	void ShowMoneyChangedCallback()
	{
		m_MoneyChangedLabel.Remove();
	}

	void UpdateMoneyPosition(float _Y)
	{
		if (m_MoneyChangedLabel.IsNotNULL())
		{
			Vector3 to = m_MoneyChangedLabel.transform.localPosition;
			to.y = _Y;
			m_MoneyChangedLabel.transform.localPosition = to;
		}
	}

	void SetMoneyChangedLabelAlpha(float value)
	{
		m_MoneyChangedLabel.SetAlpha(value);
	}

	public void HighlightPlayerCards(CardCombination _Combination, List<CardInfo> _Cards, bool _DoDim)
	{
		// With hints off, the only effect is dimming cards outside _Cards when _DoDim is set.
		if (Account.instance.EnableCardHints == false)
		{
			if (_DoDim)
				foreach (var card in m_PlayerCards)
					if (_Cards.Contains(card.Card) == false) card.EnableDim();
			return;
		}

		var num = _Combination.GetCardsNum();
		// The combination's cards are the first GetCardsNum entries of _Cards; a shorter list
		// makes GetRange throw.
		var cardsToHighlight = _Cards.GetRange(0, num);

		foreach (var card in m_PlayerCards)
		{
			if (cardsToHighlight.Contains(card.Card) == false && _DoDim)
				card.EnableDim();
			else if (cardsToHighlight.Contains(card.Card))
				card.EnableHighlight();
			else
			{
				card.DisableDim();
				card.DisableHighlight();
			}
		}
	}

	/// <summary>
	/// Clears both highlight and dim on both cards.
	/// </summary>
	public void ResetPlayerCardsHighlight() // just remove all hints
	{
		foreach (var card in m_PlayerCards)
		{
			card.DisableHighlight();
			card.DisableDim();
		}
	}

	public void DealPlayerCards(CardInfo[] _Cards, bool _Animate = true)
	{
		// Exactly two cards are required; anything else logs an error and changes nothing.
		if (_Cards.Length != 2)
		{
			Print.LogError("Invalid collection of player cards. Should always contain 2 cards.");
			return;
		}

		DeletePlayerCards();

		// Same slots as CreateView, so cards return there after ShowCardsAboveAvatar moved them.
		var cardRects = new Rect[]
		{
			new Rect(ViewRect.x + 170, ViewRect.y + 112, 84, 112),
			new Rect(ViewRect.x + 205, ViewRect.y + 112, 84, 112),
		};

		m_PlayerCardsCount = 2;

		for (int i = 0; i < 2; ++i)
		{
			m_PlayerCards[i].gameObject.SetActive(true);
			m_PlayerCards[i].SetCard(_Cards[i]);
			m_PlayerCards[i].Rect = cardRects[i];
		}

		StartCoroutine(DealPlayerCardsCoroutine(m_PlayerCards, m_PlayerCardsCount, _Animate));
	}

	/// <summary>
	/// Records each card's final local position, moves it to DealerPosition flipped and half size,
	/// then eases it back over 0.9 seconds. The first card ends at 0 degrees and the second at 11,
	/// with fade-in during the first 0.6 seconds. Destroyed cards are skipped.
	/// </summary>
	private IEnumerator DealPlayerCardsCoroutine(List<UIPokerCard> _Cards, int _Count, bool _Animate)
	{
		var localStartPositions = new Vector3[_Count];
		var localEndPositions = new Vector3[_Count];

		for (int i = 0; i < _Count; ++i)
		{
			if (_Cards[i].IsNULL())
				continue;
			localEndPositions[i] = _Cards[i].transform.localPosition;
			_Cards[i].transform.position = new Vector3(DealerPosition.x, DealerPosition.y, _Cards[i].transform.position.z);
			_Cards[i].transform.localEulerAngles = new Vector3(0, 0, 180);
			_Cards[i].transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
			localStartPositions[i] = _Cards[i].transform.localPosition;
		}

		if (_Animate)
		{
			float time = 0;

			while (time <= 0.9f)
			{
				for (int i = 0; i < _Count; ++i)
				{
					if (_Cards[i].IsNULL())
						continue;

					var localPosX = Utility.EaseOutQuadFunc(localStartPositions[i].x, localEndPositions[i].x, time / 0.9f);
					var localPosY = Utility.EaseOutQuadFunc(localStartPositions[i].y, localEndPositions[i].y, time / 0.9f);

					_Cards[i].transform.localPosition = new Vector3(localPosX, localPosY, _Cards[i].transform.localPosition.z);

					var angle = Utility.EaseOutQuadFunc(180, i == 0 ? 0 : 11, time / 0.9f);
					_Cards[i].transform.localEulerAngles = new Vector3(
						_Cards[i].transform.localEulerAngles.x,
						_Cards[i].transform.localEulerAngles.y,
						angle
						);

					var scale = Utility.EaseOutQuadFunc(0.5f, 1.0f, time / 0.9f);
					_Cards[i].transform.localScale = new Vector3(scale, scale, 1.0f);
				}

				if (time <= 0.6f)
				{
					var alpha = Utility.EaseOutQuadFunc(0, 1, time / 0.6f);

					foreach (var card in _Cards)
						if (card.IsNotNULL())
							card.SetAlpha(alpha);
				}

				yield return new WaitForEndOfFrame();
				if (this.IsNULL())
					yield break;

				time += Table.TimeProvider.deltaTime;
			}
		}

		// Final snap for both paths; without animation this is the only step after the setup.
		for (int i = 0; i < _Count; ++i)
		{
			if (_Cards[i].IsNULL())
				continue;
			_Cards[i].transform.localPosition = new Vector3(localEndPositions[i].x, localEndPositions[i].y, _Cards[i].transform.localPosition.z);
			_Cards[i].transform.localEulerAngles = new Vector3(
				_Cards[i].transform.localEulerAngles.x,
				_Cards[i].transform.localEulerAngles.y,
				i == 0 ? 0 : 11
				);
			_Cards[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			_Cards[i].SetAlpha(1.0f);
		}
	}

	/// <summary>
	/// Hides only the matching cards and leaves m_PlayerCardsCount unchanged.
	/// </summary>
	public void HidePlayerCards(List<CardInfo> _Cards)
	{
		foreach (var card in m_PlayerCards)
			if (_Cards.Contains(card.Card))
				card.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resetting the count to 0 makes the next ShowCardsAboveAvatar place cards afresh.
	/// </summary>
	public void DeletePlayerCards()
	{
		ShiftGiftView = false;

		foreach (var card in m_PlayerCards)
			card.gameObject.SetActive(false);

		m_PlayerCardsCount = 0;
	}

	/// <summary>
	/// Clears the player model's dealer flag and state, so the next UpdateView hides the dealer
	/// chip and shows the name again.
	/// </summary>
	public void ResetToDefaultState()
	{
		HideDim();
		DeletePlayerStake();
		HidePocketCards(false);
		DeletePlayerCards();

		EndTimeout();

		var player = (PlayerPoker)Player;
		player.IsDealer = false;
		player.State = String.Empty;
	}

	/// <summary>
	/// Chips vanish without animation, and the label hides on the next UpdateView since the stake
	/// becomes 0.
	/// </summary>
	public void DeletePlayerStake()
	{
		if (m_ChipStack.IsNotNULL())
			m_ChipStack.DeleteChips();

		((PlayerPoker)Player).Stake = 0;
	}

	public override void HideContent()
	{
		base.HideContent();

		// The content node holds the stake, chips, ring, dealer chip and both card sets, so all of
		// them hide with it.
		m_ContentNode.gameObject.SetActive(false);
	}

	public override void ShowContent()
	{
		base.ShowContent();

		m_ContentNode.gameObject.SetActive(true);
	}

	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);

		// A force-suffix attribute can change HasVipSuffix, so the state label style is chosen
		// again.
		if (_Attribute is UIAttributeForceSuffix)
			this.UpdateStateLabelStyle();
	}
}
