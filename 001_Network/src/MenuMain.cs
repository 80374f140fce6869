/*
 * Builds and runs the main lobby menu in the top-left multiview slot, keeping one shared static
 * instance that Instantiate either creates (choosing an HD or SD subclass by config) or reattaches
 * and reselects. On first creation, Create builds the layered node tree, resolves the creation
 * promise and then runs the start logic. Ad requests queued from OnAttachView wait on that
 * promise, so banners are laid out only once the nodes exist. Each frame, OnUpdateMenu tracks user
 * input and shows the play-now tutorial after five seconds of eligibility with no action.
 * FadeRegion fades the ad layer in and out on a coroutine owned by the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Promises;
using UnityEngine;

public abstract class MenuMain : MenuBase
{
	/// <summary>
	/// Shared menu; Instantiate reuses it while it exists instead of building another view.
	/// </summary>
	private static MenuMain m_MenuInstance;

	protected const string CENTRAL_BANNER_ID = "lobby_center";

	private const float FADE_TIME = 0.3f;

	private const float PLAYNOW_TUTORIAL_DELAY = 5f;

	protected FadeRegion m_AdAreaWithFade;

	protected UINode m_UnderAdNode;

	protected UINode m_TooltipNode;

	protected UINode m_MiddleNode;

	protected UINode m_OverTooltipNode;

	protected UIMenuFriendList m_FriendList;

	protected UIMiniButtons m_MiniButtonsContainer;

	protected UINode m_ToolTipBeforeAdNode;

	protected UINode m_AdNode;

	protected UINode m_ToolTipAfterAdNode;

	private List<UINode> m_bannerNodes;

	private float m_PlayNowTipStartTime;

	private bool m_InvokingPlayNowTipHasStarted;

	private UIPlayNowTutorial m_PlayNowTutorial;

	/// <summary>
	/// Resolved by Create after OnCreateMenu, so callbacks registered by InitAdRequest run only
	/// after the ad node and fade region exist.
	/// </summary>
	private Deferred m_CrtMenuPromise = new Deferred();

	/// <summary>
	/// Static, so the guest sign-in tooltip cooldown carries over when the menu is re-created;
	/// starting at -1000 lets the first check pass, since Time.time minus -1000 is at least 1000,
	/// well over 120.
	/// </summary>
	private static float m_TooltipTimer = -1000f;

	protected UIButton m_PlayNowButton;

	/// <summary>
	/// Updated on a held mouse button or a focused text field; the tutorial waits until five
	/// seconds have passed since this time.
	/// </summary>
	protected float m_LastActionTime;

	protected abstract Rect? LobbyCenterRect { get; }

	protected abstract Rect? LobbyButtonRect { get; }

	protected abstract Rect ProfileRect { get; }

	protected abstract Vector2 FriendsOffset { get; }

	protected abstract float FriendSize { get; }

	protected abstract void CreateSignInTooltip(string _TooltipMessageID);

	protected abstract UINode GetGroupForAd(Rect _BannerRect, string _PlaceID);

	protected abstract void SwitchToAdView();

	protected abstract void SwitchToDefaultView();

	/// <summary>
	/// World-space rect of the friend list, or null when there is none, so GetBannerMetrics can
	/// leave it out.
	/// </summary>
	private Rect? LobbyFriendsRect => (!ExtensionUINode.IsNotNULL(m_FriendList)) ? null : new Rect?(m_FriendList.RectInWCS);

	public override UIMenuBar.MenuKind MenuKind
	{
		get
		{
			return UIMenuBar.MenuKind.Main;
		}
	}

	/// <summary>
	/// True only when a current multiview slot is set, the tutorial is still wanted, no tutorial
	/// instance is already active, and no dialog is open.
	/// </summary>
	protected bool ShowTutorial
	{
		get
		{
			if (MultiviewManager.instance.CurrentSlot == default(MultiviewSlot))
			{
				return false;
			}
			if (!UIPlayNowTutorial.NeedToShow)
			{
				return false;
			}
			if (ExtensionUINode.IsNotNULL(m_PlayNowTutorial) && m_PlayNowTutorial.IsActiveSelf)
			{
				return false;
			}
			if (DialogManager.instance.IsAnyDialogActive)
			{
				return false;
			}
			return true;
		}
	}

	public static void Instantiate()
	{
		Instantiate(true);
	}

	public static void Instantiate(bool _Switch)
	{
		Instantiate(null, _Switch);
	}

	/// <summary>
	/// Removes any open panel first. With no instance, HD builds pick a per-game subclass when at
	/// most one game is configured, or the casino subclass otherwise; SD builds use the SD
	/// subclass. An unknown default game only logs an error and leaves the instance null. An
	/// existing instance is reattached and handed the selected player through Select.
	/// </summary>
	public static void Instantiate(PlayerInfo _Selected, bool _Switch = true)
	{
		MenuBase.RemovePanel();
		if (ExtensionUINode.IsNULL(m_MenuInstance))
		{
			if (AppConfig.IS_HD)
			{
				if (AppConfig.GAMES_ID.Count <= 1)
				{
					GameID defaultGameID = AppConfig.DEFAULT_GAME_ID;
					if (defaultGameID != GameID.POKER)
					{
						if (defaultGameID != GameID.ROULETTE)
						{
							if (defaultGameID != GameID.BLACKJACK)
							{
								Print.LogError("Unknown project!");
							}
							else
							{
								m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHDBlackjack>(MultiviewSlot.TopLeft, _Switch);
							}
						}
						else
						{
							m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHDRoulettist>(MultiviewSlot.TopLeft, _Switch);
						}
					}
					else
					{
						m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHDPokerist>(MultiviewSlot.TopLeft, _Switch);
					}
				}
				else
				{
					m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHDCasino>(MultiviewSlot.TopLeft, _Switch);
				}
			}
			else
			{
				m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainSD>(MultiviewSlot.TopLeft, _Switch);
			}
			// Needed because the unknown-project branch leaves the instance null.
			if (ExtensionUINode.IsNotNULL(m_MenuInstance))
			{
				m_MenuInstance.Create(_Selected);
			}
		}
		else
		{
			MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, _Switch);
			// HD instances rebuild their table views and lobby controller for the current game
			// before Select runs.
			if (AppConfig.IS_HD && ExtensionUINode.IsNotNULL(m_MenuInstance))
			{
				((MenuMainHD)m_MenuInstance).UpdateLobbyController();
			}
			m_MenuInstance.Select(_Selected);
		}
	}

	/// <summary>
	/// Queues an ad request on every attach; it runs once Create has resolved the creation promise.
	/// </summary>
	public override void OnAttachView(MultiviewSlot _Slot, UINode _Node)
	{
		base.OnAttachView(_Slot, _Node);
		if (ExtensionUINode.IsNotNULL(this))
		{
			InitAdRequest();
		}
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		if (ExtensionUINode.IsNotNULL(this) && ExtensionUINode.IsNotNULL(m_PlayNowTutorial))
		{
			m_PlayNowTutorial.Remove();
		}
	}

	public static void DestroyInstance()
	{
		if (ExtensionUINode.IsNotNULL(m_MenuInstance))
		{
			m_MenuInstance.Remove();
		}
	}

	/// <summary>
	/// Stopping the fade fires its finish callback and snaps alpha to the target; resetting the
	/// flag makes the five-second tutorial wait start over after re-enabling.
	/// </summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		if (m_AdAreaWithFade != null)
		{
			m_AdAreaWithFade.StopAnim(this);
		}
		m_InvokingPlayNowTipHasStarted = false;
	}

	/// <summary>
	/// Order matters: the nodes are built first, then the promise is resolved so waiting ad
	/// requests can lay out banners, then the start logic runs.
	/// </summary>
	private void Create(PlayerInfo _Selected)
	{
		OnCreateMenu(_Selected);
		m_CrtMenuPromise.Success();
		OnStartMenu();
	}

	protected virtual void Select(PlayerInfo _Selected)
	{
	}

	protected virtual void OnCreateMenu(PlayerInfo _Selected)
	{
		OnCreateMenu();
	}

	/// <summary>
	/// Creates the full-size ad node and the two tooltip container nodes before the menu bar; the
	/// middle node, profile and friend list then hang under m_BeforeAdNode, which m_UnderAdNode
	/// aliases.
	/// </summary>
	protected override void OnCreateMenu()
	{
		CreateBackground();
		CreateForeground();
		m_AdNode = UINode.Create(this, "ad_node", RectInLCS);
		m_ToolTipAfterAdNode = UINode.Create(this, "tooltip_after_ad_node", RectInLCS);
		m_ToolTipBeforeAdNode = UINode.Create(this, "tooltip_before_ad_node", RectInLCS);
		CreateMenuBar();
		m_MiddleNode = UINode.Create(m_BeforeAdNode, "middle_node", RectInLCS);
		m_UnderAdNode = m_BeforeAdNode;
		// The fade region wraps a node the size of the menu inside the ad node; tooltip layers sit
		// in their own containers so they are not faded with the ads.
		m_AdAreaWithFade = new FadeRegion(UINode.Create(m_AdNode, "ad_view", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height)));
		m_TooltipNode = UINode.Create(m_ToolTipAfterAdNode, "tooltip_layer_node", m_ToolTipAfterAdNode.RectInLCS);
		m_OverTooltipNode = UINode.Create(m_ToolTipBeforeAdNode, "overtooltip_layer_node", m_ToolTipBeforeAdNode.RectInLCS);
		UIMenuProfile.Create(m_UnderAdNode, "main_profile", ProfileRect, delegate
		{
			MenuProfile.Instantiate(UIProfile.PageType.Info);
		});
		m_FriendList = UIMenuFriendList.Create(m_UnderAdNode, "friend_list", FriendsOffset, FriendSize, delegate(PlayerInfo _Info)
		{
			MenuFriends.Instantiate(UIFriends.PageType.Friends, _Info);
		}, delegate(PlayerInfo _Info)
		{
			MenuFriends.Instantiate(UIFriends.PageType.Search, _Info);
		});
	}

	/// <summary>
	/// A guest sees the sign-in tooltip at most once per 120 seconds, and only when the sign-in
	/// mini button comes first. Example counts: 5 or less shows nothing, 7 gives the first message,
	/// 12 the second, 20 the third.
	/// </summary>
	protected virtual void OnStartMenu()
	{
		if (Account.instance.LoginType == AccountType.Guest && Time.time - m_TooltipTimer >= 120f)
		{
			m_TooltipTimer = Time.time;
			int num = Account.instance.LoginCounter;
			// Under this AB test the counter counted after level 10 is used instead of the total
			// login counter.
			if (Account.instance.ABTest != null && Account.instance.ABTest.HideSigninMinibutton)
			{
				num = Account.instance.LoginCounterAfter10Lvl;
			}
			if (num > 5 && m_MiniButtonsContainer.IsSigninFirst)
			{
				string text;
				if (num <= 10)
				{
					text = "MAIN_SIGN_IN_TOOLTIP_MESSAGE";
				}
				else if (num <= 15)
				{
					text = "MAIN_SIGN_IN_TOOLTIP_MESSAGE2";
				}
				else
				{
					text = "MAIN_SIGN_IN_TOOLTIP_MESSAGE3";
				}
				CreateSignInTooltip(text);
			}
		}
		// Refreshes the friend list on every start, whether or not a tooltip was shown.
		if (ExtensionUINode.IsNotNULL(m_FriendList))
		{
			m_FriendList.UpdateFriendList();
		}
	}

	/// <summary>
	/// Fades the ad layer to alpha 0; FadeRegion deactivates its root once the fade ends.
	/// </summary>
	protected void HideAds(Action _OnFinish = null)
	{
		if (m_AdAreaWithFade != null)
		{
			m_AdAreaWithFade.StartAnim(this, 0f, _OnFinish);
		}
	}

	protected void UnhideAds(Action _OnFinish = null)
	{
		if (m_AdAreaWithFade != null)
		{
			m_AdAreaWithFade.StartAnim(this, 1f, _OnFinish);
		}
	}

	/// <summary>
	/// Removes the tutorial and stops it from showing again before asking the table manager to join
	/// a table; when that finishes, the lobby is reinstantiated unless multiview is enabled in
	/// Mode2.
	/// </summary>
	protected void PlayNow()
	{
		StatisticManager.LogUIButtonClick("button_playnow", null);
		Action _OnFinish = delegate
		{
			if (!Account.instance.EnableMultiview || AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
			{
				Instantiate();
			}
		};
		if (ExtensionUINode.IsNotNULL(m_PlayNowTutorial))
		{
			m_PlayNowTutorial.Remove();
		}
		UIPlayNowTutorial.NeedToShow = false;
		TableManager.instance.PlayNow(Account.instance.CurrentGame, _OnFinish);
	}

	/// <summary>
	/// Removes banners from the previous ad response so new ones from CreateAdView don't stack on
	/// them.
	/// </summary>
	private void RemoveBanners()
	{
		if (m_bannerNodes == null)
		{
			return;
		}
		foreach (UINode uinode in m_bannerNodes)
		{
			uinode.Remove();
		}
	}

	/// <summary>
	/// Example: the tutorial becomes eligible at t=10 and the last click is at t=12; both gaps
	/// exceed 5 only after t=17, so it shows on the first frame after that. Losing eligibility
	/// clears the start time so the wait restarts.
	/// </summary>
	protected override void OnUpdateMenu()
	{
		base.OnUpdateMenu();
		if (Input.GetMouseButton(0) || UITextField.IsAnyTextfieldFocused)
		{
			m_LastActionTime = Time.time;
		}
		if (ShowTutorial)
		{
			if (!m_InvokingPlayNowTipHasStarted)
			{
				m_InvokingPlayNowTipHasStarted = true;
				m_PlayNowTipStartTime = Time.time;
			}
			if (Time.time - m_PlayNowTipStartTime > 5f && Time.time - m_LastActionTime > 5f)
			{
				ShowPlayNowTutorial();
			}
		}
		else if (m_InvokingPlayNowTipHasStarted)
		{
			m_InvokingPlayNowTipHasStarted = false;
		}
	}

	/// <summary>
	/// Gives up and resets the wait when the menu or play-now button is gone, or when this view is
	/// not in the current multiview slot; otherwise places the tutorial in the over-tooltip layer
	/// pointing at the button and marks it shown.
	/// </summary>
	private void ShowPlayNowTutorial()
	{
		if (ExtensionUINode.IsNULL(this) || ExtensionUINode.IsNULL(m_PlayNowButton))
		{
			m_InvokingPlayNowTipHasStarted = false;
			return;
		}
		MultiviewSlot? slotByView = MultiviewManager.instance.GetSlotByView(this);
		if (slotByView == null || slotByView.Value != MultiviewManager.instance.CurrentSlot)
		{
			m_InvokingPlayNowTipHasStarted = false;
			return;
		}
		m_PlayNowTutorial = UIPlayNowTutorial.Create(m_OverTooltipNode, m_PlayNowButton);
		UIPlayNowTutorial.NeedToShow = false;
	}

	/// <summary>
	/// After creation, requests a lobby ad for the banner rects; when the ad arrives and the menu
	/// and fade root still exist, old banners are replaced with new views. The show and hide
	/// callbacks switch views only for the central placement and only on SD.
	/// </summary>
	protected void InitAdRequest()
	{
		m_CrtMenuPromise.OnSuccess(delegate()
		{
			AdvertisingManager.instance.RequestNewAd(AdvertisingManager.AdLocation.LOBBY, GetBannerMetrics(), delegate()
			{
				if (ExtensionUINode.IsNotNULL(this) && m_AdAreaWithFade != null)
				{
					if (ExtensionUINode.IsNotNULL(m_AdAreaWithFade.Root))
					{
						RemoveBanners();
						m_bannerNodes = AdvertisingManager.instance.CreateAdView(new AdvertisingManager.GetGroupForBannerHandler(GetGroupForAd), UICamera.viewPort, AdvertisingManager.AdLocation.LOBBY, delegate(string _PlaceID)
						{
							// This placement ID matches CENTRAL_BANNER_ID.
							if (ExtensionUINode.IsNotNULL(this) && _PlaceID == "lobby_center" && !AppConfig.IS_HD)
							{
								SwitchToAdView();
							}
						}, delegate(string _PlaceID)
						{
							if (ExtensionUINode.IsNotNULL(this) && _PlaceID == "lobby_center" && !AppConfig.IS_HD)
							{
								SwitchToDefaultView();
							}
						});
					}
				}
			});
		});
	}

	/// <summary>
	/// Converts each available world-space rect into coordinates relative to this menu's world
	/// position. Example: a center rect at (300, 200) with the menu at (100, 50) becomes (200,
	/// 150), same size. Null rects are left out, so the list can be empty.
	/// </summary>
	private List<AdvertisingManager.BannerMetrics> GetBannerMetrics()
	{
		List<AdvertisingManager.BannerMetrics> list = new List<AdvertisingManager.BannerMetrics>();
		if (LobbyCenterRect != null)
		{
			list.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyCenterRect.Value.x - RectInWCS.x, LobbyCenterRect.Value.y - RectInWCS.y, LobbyCenterRect.Value.width, LobbyCenterRect.Value.height), "lobby_center_rect"));
		}
		if (LobbyFriendsRect != null)
		{
			list.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyFriendsRect.Value.x - RectInWCS.x, LobbyFriendsRect.Value.y - RectInWCS.y, LobbyFriendsRect.Value.width, LobbyFriendsRect.Value.height), "lobby_friends_rect"));
		}
		if (LobbyButtonRect != null)
		{
			list.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyButtonRect.Value.x - RectInWCS.x, LobbyButtonRect.Value.y - RectInWCS.y, LobbyButtonRect.Value.width, LobbyButtonRect.Value.height), "lobby_button_second_rect"));
		}
		return list;
	}

	/// <summary>
	/// Waits one frame, fades the icon out over 0.2 s while shrinking it to zero over 0.3 s, swaps
	/// the style once it is shrunk, then fades it back in over 0.1 s while springing it from 0.1 to
	/// full scale.
	/// </summary>
	protected IEnumerator ChangeIconCoroutine(UIImage _Icon, UIStyle _NewStyle)
	{
		yield return null;
		base.StartCoroutine(Coroutines.ColorLerp(_Icon, Color.white, new Color(1f, 1f, 1f, 0f), 0.2f));
		yield return base.StartCoroutine(Coroutines.ScaleEaseOutCirc(_Icon.transform, new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 1f), 0.3f));
		_Icon.ImageStyle = _NewStyle;
		base.StartCoroutine(Coroutines.ColorLerp(_Icon, new Color(1f, 1f, 1f, 0f), Color.white, 0.1f));
		yield return base.StartCoroutine(Coroutines.ScaleEaseOutSpring(_Icon.transform, new Vector3(0.1f, 0.1f, 1f), new Vector3(1f, 1f, 1f), 0.3f));
		yield break;
	}

	/// <summary>
	/// Shows at most one of three dialogs, in the order marathon, push notifications, social login
	/// reward, and only when there is a single game or the casino game select has been watched.
	/// </summary>
	protected override void OnEnableView()
	{
		base.OnEnableView();
		if (Account.instance != null)
		{
			if (AppConfig.GAMES_ID.Count <= 1 || Account.instance.CasinoGameSelectWatched)
			{
				if (Account.instance.MarathonInfo.ShowAutomatically)
				{
					UIDialogMarathon.Instantiate(true);
				}
				else if (Account.instance.EnableNotificaitonInfo.CanShowMainMenu)
				{
					UIDialogEnablePushNotifications.Instantiate();
				}
				else if (Account.instance.SocialLoginRewardInfo.CanShow)
				{
					UIDialogSocialLoginReward.Instantiate();
				}
			}
		}
	}

	/// <summary>
	/// Fades a node's alpha toward 0 or 1 through a color attribute, deactivating the node when it
	/// ends fully hidden.
	/// </summary>
	protected class FadeRegion
	{
		public FadeRegion(UINode _Root)
		{
			// -1 lies outside 0..1, so the first StartAnim call always differs from the target and
			// starts a fade.
			Target = -1f;
			Root = _Root;
			Root.EnableAttribute(Attribute = new UIAttributeColor(Root));
		}

		public UINode Root { get; private set; }

		private float Target { get; set; }

		private IEnumerator Process { get; set; }

		private UIAttributeColor Attribute { get; set; }

		private Action OnFinish { get; set; }

		/// <summary>
		/// Ignores a repeat of the current target and cancels a running fade before starting a new
		/// one. When the controller is inactive in the hierarchy no coroutine can run, so it jumps
		/// straight to the target through StopAnim.
		/// </summary>
		public void StartAnim(MonoBehaviour _Controller, float _Target, Action _OnFinish)
		{
			if (_Controller == null || ExtensionUINode.IsNULL(Root))
			{
				return;
			}
			if (_Target == Target)
			{
				return;
			}
			OnFinish = _OnFinish;
			Root.gameObject.SetActive(true);
			if (Process != null)
			{
				_Controller.StopCoroutine(Process);
			}
			Process = null;
			if (_Controller.gameObject.activeInHierarchy)
			{
				// StartCoroutine runs AnimCoroutine up to its first yield at once, so Target is
				// set before this call returns.
				_Controller.StartCoroutine(Process = AnimCoroutine(_Controller, _Target));
			}
			else
			{
				Target = _Target;
				StopAnim(_Controller);
			}
		}

		/// <summary>
		/// Cancels any running fade, fires and clears the finish callback, snaps alpha to Target,
		/// and deactivates the root when Target is 0.
		/// </summary>
		public void StopAnim(MonoBehaviour _Controller)
		{
			if (_Controller == null || ExtensionUINode.IsNULL(Root))
			{
				return;
			}
			if (Process != null)
			{
				_Controller.StopCoroutine(Process);
			}
			Process = null;
			if (OnFinish != null)
			{
				OnFinish();
			}
			OnFinish = null;
			if (Attribute != null)
			{
				Attribute.Alpha = Target;
			}
			Root.gameObject.SetActive(Target != 0f);
		}

		/// <summary>
		/// Moves alpha toward the target by deltaTime/0.3 per frame, clamped to 0..1, so a full
		/// fade takes about 0.3 s and the clamp lands exactly on 0 or 1 to end the loop. Exits
		/// without finishing if the controller is destroyed.
		/// </summary>
		private IEnumerator AnimCoroutine(MonoBehaviour _Controller, float _Target)
		{
			this.Target = _Target;
			if (ExtensionUINode.IsNotNULL(this.Root))
			{
				Print.Log("Start fade region " + this.Root.name + " animation to " + _Target);
				do
				{
					yield return null;
					if (_Controller == null)
					{
						yield break;
					}
					this.Attribute.Alpha = Mathf.Clamp01(this.Attribute.Alpha + Mathf.Sign(this.Target - this.Attribute.Alpha) * Time.deltaTime / 0.3f);
				}
				while (this.Attribute.Alpha != this.Target);
				this.StopAnim(_Controller);
			}
			yield break;
		}
	}
}
