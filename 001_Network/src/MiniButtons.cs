/*
 * Builds a paged, draggable strip of shortcut buttons whose order adapts to use.
 * UpdateButtonConfig adds each type's remote-config base weight to a per-type counter kept in
 * player prefs. ParseLayoutToButtons sorts the types by descending weight and turns each type that
 * can currently be shown into a ButtonDesc, and a subclass's CreateButtonConfig lays those
 * descriptors out into pages. Each click adds 2 to that type's stored counter, so the new order
 * appears only on the next rebuild. Rebuilds run on Create, on remote-config updates (deferred
 * while the object is inactive) and when the offer tab changes, and Update auto-scrolls to the
 * next page after an idle timeout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a button type with a weight; higher weights are placed earlier in the strip.
/// </summary>
public class MiniButtonDesc
{
	public MiniButtonDesc(MiniButtonType _Type, int _Weight)
	{
		ButtonType = _Type;
		Weight = _Weight;
	}

	public MiniButtonType ButtonType { get; private set; }
	public int Weight { get; set; }
}

public abstract class UIMiniButtons : UINode
{
	/// <summary>
	/// Everything a concrete layout needs to draw one button: styles, caption, click handler and an
	/// optional unread-count source, left null when the button shows no badge.
	/// </summary>
	protected class ButtonDesc
	{
		public UIStyle Style = null;
		public UIStyle Icon = null;
		public string Text = null;
		public System.Action<UIButton> Action = null;
		public System.Func<int> GetUnread = null;
	}

	protected float m_Margin = 10.0f;

	/// <summary>
	/// Prefix of the player-prefs key holding a type's accumulated click weight; the enum name is
	/// appended, e.g. "MINIBUTTON_WEIGHT_Store".
	/// </summary>
	const string MINIBUTTON_WEIGHT_KEY = "MINIBUTTON_WEIGHT_";
	
	/// <summary>
	/// Layout of the buttons actually shown, in base-weight order; types that produced no button
	/// are removed from it inside ParseLayoutToButtons.
	/// </summary>
	List<MiniButtonDesc> m_ButtonsLayout = new List<MiniButtonDesc>();

	public float Margin { get { return m_Margin; } }
	
	/// <summary>
	/// True when the heaviest shown button is SignIn; on equal weights the earlier layout entry
	/// wins because OrderByDescending keeps input order for ties. False when no button is shown.
	/// </summary>
	public bool IsSigninFirst { get { 
			MiniButtonDesc _desc = m_ButtonsLayout.OrderByDescending(desc => desc.Weight).FirstOrDefault();
			return _desc != null && _desc.ButtonType == MiniButtonType.SignIn;
		}
	}
	/// <summary>
	/// Must run before any rebuild can work, because it creates m_MiniButtons, which
	/// UpdateButtonConfig clears and refills.
	/// </summary>
	protected void Create(Rect _Rect, float _ButtonSize, float _Margin) {
		base.Create(_Rect);
		
		m_ButtonSize = _ButtonSize;
		m_Margin = _Margin;
		
		// The draggable is created inside the argument list, so it exists before the page dots
		// that track it; the dots sit 10 or 17 units above the bottom edge depending on IS_HD,
		// DOTS_SIZE high.
		UIPageDots.Create(this, "mini_buttons_dots",
		                  new Rect(RectInLCS.x, RectInLCS.yMax - (AppConfig.IS_HD ? 10 : 17 ), RectInLCS.width, DOTS_SIZE),
		                  m_MiniButtons = UIDraggable.Create(this, "mini_buttons", RectInLCS, new Vector2(1f, 0f), true));
		// Clipping hides pages scrolled outside the strip's rect.
		m_MiniButtons.EnableAttribute(UIAttributeClipping.ID, true);
		UpdateButtonConfig();
	}
	
	const float PAGE_MARGIN = 5f;
	const float DOTS_SIZE = 8.0f;
	
	protected UIDraggable m_MiniButtons;
	protected float m_ButtonSize;
	
	void Update() {
		// Auto-advance applies only with more than one page and once
		// RemoteConfig.MinibuttonsMoveTimeout seconds have passed since the last recenter or
		// rebuild.
		if (m_MiniButtons.IsNotNULL() && m_MiniButtons.Movable.transform.childCount > 1 && Time.time > m_MiniButtons.LastChangeTime + RemoteConfig.MinibuttonsMoveTimeout) {	
			UINode _closerChild = m_MiniButtons.GetClosestChild();
			if (_closerChild.IsNotNULL()) {
				// Finds the index of the page closest to centre and moves to the next one,
				// wrapping around: with 3 pages, index 2 goes to (2 + 1) % 3 = 0.
				List<UINode> _childs = m_MiniButtons.Movable.GetChilds();
				int _iChild = -1;
				for (int _i = 0; _i < _childs.Count; ++_i) {
					if (_childs[_i].IsEqual(_closerChild)) {
						_iChild = _i;
						break;
					}
				}
				if (_iChild >= 0) {
					m_MiniButtons.Recenter(_childs[(_iChild + 1) % _childs.Count]);
					// Restarts the timeout so the next advance waits a full interval.
					m_MiniButtons.LastChangeTime = Time.time;
				}
			}
		}
		if ( m_UpdateAction != null){
			m_UpdateAction();
		}
	}
	
	#region Buttons config
	/// <summary>
	/// Per-frame callback run at the end of Update; ParseLayoutToButtons adds to it, and
	/// UpdateButtonConfig resets it to null first so handlers from earlier rebuilds don't pile up.
	/// </summary>
	protected System.Action m_UpdateAction = null;

	List<MiniButtonDesc> m_ButtonBaseWeights;
	/// <summary>
	/// Read from RemoteConfig on first access and kept afterwards, so later rebuilds reuse that
	/// same list reference instead of reading it again.
	/// </summary>
	List<MiniButtonDesc> MinibuttonBaseWeights { get {
			if (m_ButtonBaseWeights == null) {
				m_ButtonBaseWeights = RemoteConfig.MinibuttonBaseWeights;
			}
			return m_ButtonBaseWeights;
		}
	}


	protected override void DoAwake()
	{
		base.DoAwake();
		
		// Rebuilds whenever remote config changes; DoDestroy removes the handler so a destroyed
		// node is not called back.
		RemoteConfig.OnUpdateConfig += UpdateButtonConfig;
	}
	
	protected override void DoDestroy()
	{	
		base.DoDestroy();
		
		RemoteConfig.OnUpdateConfig -= UpdateButtonConfig;
	}
	
	/// <summary>
	/// Set when a rebuild was requested while inactive, so DoEnable can replay it.
	/// </summary>
	bool m_NeedToUpdate = false;

	protected override void DoEnable()
	{
		base.DoEnable();
		
		// Catches up on a rebuild skipped while hidden, then clears drag state and snaps back to a
		// page centre.
		if (m_NeedToUpdate) {
			UpdateButtonConfig();
		}
		
		if (m_MiniButtons.IsNotNULL()) {
			m_MiniButtons.ResetMoves();
			m_MiniButtons.Recenter(true);
		}
	}

	/// <summary>
	/// Skipped and flagged while the game object is inactive; otherwise clears all pages,
	/// recomputes weights and passes the surviving descriptors to CreateButtonConfig.
	/// </summary>
	private void UpdateButtonConfig() {
		if (!gameObject.activeSelf) {
			m_NeedToUpdate = true;
			return;
		}

		m_NeedToUpdate = false;

		m_UpdateAction = null;

		// Old pages go first so buttons are not duplicated by the new ones.
		m_MiniButtons.Movable.RemoveAllNodes();

				var buttonsLayout = new List<MiniButtonDesc>();
				foreach (var btnDesc in MinibuttonBaseWeights) {
					// Effective weight is base plus stored clicks: base 10 and three Store clicks
					// (3 × 2 = 6 stored) gives 16.
					buttonsLayout.Add (new MiniButtonDesc (btnDesc.ButtonType, GetButtonPrefsWeight (btnDesc.ButtonType) + btnDesc.Weight));
				}

				// With no base weights configured no pages are created and the strip stays empty.
				if (buttonsLayout.Count != 0) {
					CreateButtonConfig (ParseLayoutToButtons(buttonsLayout));
				}
				// Assigned after ParseLayoutToButtons has pruned the list to shown types, so
				// IsSigninFirst and the weight log see only visible buttons.
				m_ButtonsLayout = buttonsLayout;

		// Resetting the change time delays auto-advance by a full timeout after each rebuild.
		m_MiniButtons.LastChangeTime = Time.time;
		m_MiniButtons.Recenter(true);

		if (RemoteConfig.LogMinibuttonsWeights) {
			StatisticManager.LogUIMinibuttonWeights (GetAllMinibuttonWeights ());
		}
	} 
	
	/// <summary>
	/// Walks a weight-sorted copy so the original list can be pruned during the loop; each case
	/// either builds a descriptor or leaves it null, and types left null are removed from _Layout.
	/// Result order is descending weight, ties keeping input order.
	/// </summary>
	List<ButtonDesc> ParseLayoutToButtons(List<MiniButtonDesc> _Layout) {
		
		List<MiniButtonDesc> _SortedLayout = _Layout.OrderByDescending(_Layer => _Layer.Weight).ToList();
		List<ButtonDesc> _ButtonsIDs = new List<ButtonDesc>();
		
		if (_SortedLayout != null) {
			foreach (MiniButtonDesc _Button in _SortedLayout) {

				ButtonDesc        _buttonDescr = null;

				switch (_Button.ButtonType) {
				case MiniButtonType.SignIn:
					// Guests see a sign-in label, other login types a sign-out label; both run the
					// same exit action.
					string _text = Account.instance.LoginType == AccountType.Guest ? Language.Get("MENU_BASE_SIGNIN") : Language.Get("MENU_BASE_SIGNOUT");
					_buttonDescr = new ButtonDesc {
		                Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_signin_hd") : UIRender.GetStyle("scroll_button_signin"),
		                Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_signin_icon_hd") : UIRender.GetStyle("scroll_button_signin_icon"),
		                Text = _text,
		                Action = delegate(UIButton a) {
							// Each click handler adds 2 to its type's stored weight, so frequently
							// used buttons move forward after the next rebuild, and logs the click
							// with the current weight map.
							AddButtonPrefsWeight(MiniButtonType.SignIn, 2);
							LogButtonClick(MiniButtonType.SignIn);
							MenuUtils.TryExitFromGame();
		                }
					};
					break;
				case MiniButtonType.Tutorial:
					_buttonDescr = new ButtonDesc {
						Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_tutorial_hd") : UIRender.GetStyle("scroll_button_tutorial"),
			            Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_tutorial_icon_hd") : UIRender.GetStyle("scroll_button_tutorial_icon"),
						Text = Language.Get("MAIN_FLOATING_TUTORIAL"),
						Action = delegate(UIButton a) {
							AddButtonPrefsWeight(MiniButtonType.Tutorial, 2);
							LogButtonClick(MiniButtonType.Tutorial);
							// Poker opens its own tutorial; any other game opens the help page for
							// its game id.
							GameID gameId = Account.instance.CurrentGame;
							switch (gameId)
							{
							case GameID.POKER:
								PokerTutorial.Instantiate(true); 
								break;
							default:
								MenuHelp.Instantiate(UIHelp.GetHelpPageByGameID(Account.instance.CurrentGame));
								break;
							}
						}
					};
					break;
				case MiniButtonType.Tournaments:
					// Shown only when poker is among the configured games and the build is not HD.
					if(AppConfig.GAMES_ID.Contains(GameID.POKER) && !AppConfig.IS_HD) {
						_buttonDescr = new ButtonDesc {
						     Style = UIRender.GetStyle("scroll_button_tournaments"),
							 Icon = UIRender.GetStyle("scroll_button_tournaments_icon"),
						     Text = Language.Get("MAIN_FLOATING_TOURNAMENTS"),
						     Action = delegate(UIButton a) {
								StatisticManager.LogTournamentListOpen("mini_buttons");
						         MenuTournaments.InstantiateMenuOrDialog();
								AddButtonPrefsWeight(MiniButtonType.Tournaments, 2);
								LogButtonClick(MiniButtonType.Tournaments);
							},
							GetUnread = delegate() { 
								return TournamentManager.instance.GetUnreadCount();
							}
						};
					}
					break;
				// Bonus never gets a descriptor, so it is always dropped from the layout.
				case MiniButtonType.Bonus:
					break;
				case MiniButtonType.Store:
					_buttonDescr = new ButtonDesc {
						Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_store_hd") : UIRender.GetStyle("scroll_button_store"),
			            Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_store_icon_hd") : UIRender.GetStyle("scroll_button_store_icon"),
						Text = Language.Get("STORE_MENU_TITLE"),
						Action = delegate(UIButton a) {
							AddButtonPrefsWeight(MiniButtonType.Store, 2);
							LogButtonClick(MiniButtonType.Store);
							MenuStore.Instantiate(UIStore.PageType.Chips);
						}
					};	
					break;
				case MiniButtonType.Offerwall:
					// Chosen once at build time and captured, so the button keeps opening this tab
					// until the next rebuild.
					UIStore.PageType tabToOpen = GetTabToOpenOffers();
					if (tabToOpen != UIStore.PageType.None) {
						_buttonDescr = new ButtonDesc {
							Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_freechips_hd") : UIRender.GetStyle("scroll_button_freechips"),
							Text = Language.Get("MAIN_FLOATING_FREE_CHIPS"),
							Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_freechips_icon_hd") : UIRender.GetStyle("scroll_button_freechips_icon"),
							Action = delegate(UIButton a) {
								AddButtonPrefsWeight(MiniButtonType.Offerwall, 2);
								LogButtonClick(MiniButtonType.Offerwall);
								// Preselects the free item of that tab; Chips gives the id
								// "FREE_ITEM_CHIPS".
								MenuStore.Instantiate(tabToOpen, StoreItem.SelectItemByID(string.Format("FREE_ITEM_{0}", tabToOpen.ToString().ToUpper())));
							},
							GetUnread = delegate() { 
								return UIStore.GetUnreadCount();
							}
						};
					} else {
						// With no tab to open, polls every frame and rebuilds as soon as a tab
						// becomes available, which brings the button in.
						m_UpdateAction += delegate() {
							if (GetTabToOpenOffers() != tabToOpen) {
								UpdateButtonConfig();
							}
						};
					}
					break;
				case MiniButtonType.Lottery:
					if (!RemoteConfig.LotteryUnavailable) {
						_buttonDescr = new ButtonDesc {
							Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_lottery_hd") : UIRender.GetStyle("scroll_button_lottery"),
				            Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_lottery_icon_hd") : UIRender.GetStyle("scroll_button_lottery_icon"),
							Text = Language.Get("LOTTERY_MINI_BUTTON"),
							Action = delegate(UIButton a) {
								AddButtonPrefsWeight(MiniButtonType.Lottery, 2);
								LogButtonClick(MiniButtonType.Lottery);
								UIDialogLottery.Instantiate(true);
							},
							GetUnread = delegate() {
								// Badge shows the ticket count, or 0 before account info is
								// loaded.
								return Account.instance.Info == null ? 0 : Account.instance.Info.LotteryTicketsNum;
							}
						};
					}
					break;
				case MiniButtonType.DailyBonus:
					// Needs marathon info to be loaded as well as the feature being enabled.
					if (!RemoteConfig.DailyBonusUnavailable && Account.instance.MarathonInfo != null) {
						_buttonDescr = new ButtonDesc {
							Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_daily_bonus_hd") : UIRender.GetStyle("scroll_button_daily_bonus"),
							Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_daily_bonus_icon_hd") : UIRender.GetStyle("scroll_button_daily_bonus_icon"),
							Text = Language.Get("DAILY_BONUS_MINI_BUTTON"),
							Action = delegate(UIButton _PressedButton) {
								AddButtonPrefsWeight(MiniButtonType.DailyBonus, 2);
								LogButtonClick(MiniButtonType.DailyBonus);
								UIDialogMarathon.Instantiate();
							}
						};
					}
					break;
				case MiniButtonType.Quests:
					if (DailyQuestManager.QuestsSupported) {
				        _buttonDescr = new ButtonDesc {
							Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_dailyquests_hd") : UIRender.GetStyle("scroll_button_dailyquests"),
				            Text = Language.Get("DAILY_QUESTS_MENU_TITLE"),
				            Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_dailyquests_icon_hd") : UIRender.GetStyle("scroll_button_dailyquests_icon"),
				            Action = delegate(UIButton _PressedButton) {
							AddButtonPrefsWeight(MiniButtonType.Quests, 2);
							LogButtonClick(MiniButtonType.Quests);
				                UIDialogDailyQuests.Instantiate();
				            },
				            GetUnread = delegate() {
				                return (int)DailyQuestManager.GetUnclaimedQuests();
				            }
				        };
				    }
				    break;
				case MiniButtonType.MoreGames:
					if (UIDialogMoreGames.CanShow) {
						_buttonDescr = new ButtonDesc {
							Style = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_moregames_hd") : UIRender.GetStyle("scroll_button_moregames"),
				            Text = Language.Get("MORE_GAMES_TITLE"),
				            Icon = AppConfig.IS_HD ? UIRender.GetStyle("scroll_button_moregames_icon_hd") : UIRender.GetStyle("scroll_button_moregames_icon"),
				            Action = delegate(UIButton a) {
							AddButtonPrefsWeight(MiniButtonType.MoreGames, 2);
							LogButtonClick(MiniButtonType.MoreGames);
				                UIDialogMoreGames.Instantiate();
				            }
				        };
					}
					break;
				}
				if (_buttonDescr != null) {
					_ButtonsIDs.Add(_buttonDescr);
				} else {
					_Layout.Remove(_Button);
				}
			}
		}
		return _ButtonsIDs;
	}
	
	protected abstract void CreateButtonConfig(List<ButtonDesc> _Buttons);
	#endregion
	
	#region Bonus
	/// <summary>
	/// Priority: chips with unread items, coins with unread items, chips offers, coins offers; None
	/// when nothing applies, which hides the Offerwall button.
	/// </summary>
	private static UIStore.PageType GetTabToOpenOffers() {
		if (UIStoreBase.GetUnreadCount(UIStore.PageType.Chips) > 0) {
			return UIStore.PageType.Chips;
		}
		if (UIStoreBase.GetUnreadCount(UIStore.PageType.Coins) > 0) {
			return UIStore.PageType.Coins;
		}
		if (OffersManager.HasOffers(StoreItem.ItemType.Chips)) {
			return UIStore.PageType.Chips;
		}
		if (OffersManager.HasOffers(StoreItem.ItemType.Coins)) {
			return UIStore.PageType.Coins;
		}
		return UIStore.PageType.None;
	}
	
	/// <summary>
	/// Coroutine that shows a modal hint, removes it after 3 seconds if it still exists, opens the
	/// bonus URL built from the automation domain, account id, client type and callback scheme,
	/// then calls _Finish if one was given.
	/// </summary>
	System.Collections.IEnumerator OpenBonus(Action _Finish) {
		UIDialogModal _dialog = null;
		_dialog = UIDialogModal.Instantiate("bonus_hint", new Rect(0, 0, 400, 130), 
		                                    (UnityEngine.Rect _DialogRect) => {
			UINode window = UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, UnityEngine.Rect _FrameRect) => {
				Rect _RectTitle = new UnityEngine.Rect(_FrameRect);
				_RectTitle.height = 20;
				UIText.Create(_Frame, "title", _RectTitle, Language.Get("BONUS_HINT_TITLE"),
				              UIRender.GetStyle("dialog_title"));
				Rect _RectText = new Rect(_FrameRect);
				_RectText.y += 40;
				UIText.Create(_Frame, "text", _RectText, Utility.StringFormat(Language.Get("BONUS_HINT_TEXT"), 
				      AppConfig.LOCALIZED_TITLE_NAME), UIRender.GetStyle("dialog_message"));
				return _DialogRect;
			}, null);
		    return window;
		}, UIDialogModal.PropertyFlag.UnlockBackButton | UIDialogModal.PropertyFlag.NoFadeIn | UIDialogModal.PropertyFlag.NoFadeOut, UIDialog.BehaviourType.HideIfHidden, 
		                                    UIPriority.Dialog, null, 3);
			// Waits the same 3 seconds that were passed to the dialog.
			yield return new WaitForSeconds(3);
		if (_dialog.IsNotNULL()) {
			_dialog.Remove(false);
		}
		string _Url = string.Format(
			AppConfig.DEFAULT_HTTP_SCHEME + "{0}/a/?uid={1}&type={2}&c=none&callback={3}", AppConfig.AUTOMATION_DOMAIN_NAME, 
				Account.instance.ID, 
			      	AppConfig.CLIENT_TYPE, 
				AppConfig.DEFAULT_URL_SCHEME);
		Print.Log("Get bonus: " + _Url);
		
		UrlProcessor.Open(_Url);
		
		if (_Finish != null) {
				_Finish();
		}
	}
	
	#endregion

	#region Weights

	/// <summary>
	/// Types without a name are only warned about; the click event carries the full current weight
	/// map.
	/// </summary>
	private void LogButtonClick(MiniButtonType _Type) {
		var _dict = GetButtonNamesDict();
		if (!_dict.ContainsKey(_Type)) {
			Print.LogWarning(string.Format("Unknown name for minibutton: {0}", _Type));
			return;
		}
		StatisticManager.LogUIMinibuttonClick(_dict[_Type], GetAllMinibuttonWeights());
	}

	/// <summary>
	/// Base weight falls back to 0 when the type is missing from the remote list.
	/// </summary>
	private int GetButtonWeight(MiniButtonType _Type) {
		var _baseWDesc = MinibuttonBaseWeights.FirstOrDefault(_btn => _btn.ButtonType == _Type);
		int _baseWeight = _baseWDesc != null ? _baseWDesc.Weight : 0;
		return GetButtonPrefsWeight(_Type) + _baseWeight;
	}

	/// <summary>
	/// Maps statistic names to effective weights for the shown layout; each type must appear once,
	/// because Dictionary.Add throws on a repeated key.
	/// </summary>
	private Dictionary<string, int> GetAllMinibuttonWeights() {
				var _wDict = new Dictionary<string, int>();
				var _names = GetButtonNamesDict();
				foreach (var _desc in m_ButtonsLayout) {
					if (!_names.ContainsKey(_desc.ButtonType)) {
						Print.LogWarning(string.Format("Unknown name for minibutton: {0}", _desc.ButtonType));
						continue;
					}
					_wDict.Add(_names[_desc.ButtonType], GetButtonWeight(_desc.ButtonType));
				}
				return _wDict;
			}

	private static int GetButtonPrefsWeight(MiniButtonType _Type) {
		// Defaults to 0 for a type never clicked.
		return PlayerPrefsController.GetInt(MINIBUTTON_WEIGHT_KEY + _Type.ToString(), 0);
	}

	private static void AddButtonPrefsWeight(MiniButtonType _Type, int _Weight) {
		var _newWeight = GetButtonPrefsWeight(_Type) + _Weight;
		PlayerPrefsController.SetInt(MINIBUTTON_WEIGHT_KEY + _Type.ToString(), _newWeight);
	}

	/// <summary>
	/// Names used as statistic keys; a fresh dictionary is built on every call.
	/// </summary>
	private static Dictionary<MiniButtonType, string> GetButtonNamesDict() {
		return new Dictionary<MiniButtonType, string> {
					{MiniButtonType.SignIn, "scroll_button_signin"},
					{MiniButtonType.Tutorial, "scroll_button_tutorial"},
					{MiniButtonType.Tournaments, "scroll_button_tournaments"},
					{MiniButtonType.Bonus, "scroll_button_get_bonus"},
					{MiniButtonType.Store, "scroll_button_store"},
					{MiniButtonType.Offerwall, "scroll_button_freechips"},
					{MiniButtonType.Lottery, "scroll_button_lottery"},
					{MiniButtonType.DailyBonus, "scroll_button_daily_bonus"},
					{MiniButtonType.Quests, "scroll_button_dailyquests"},
					{MiniButtonType.MoreGames, "scroll_button_moregames"}
			};
	}

	#endregion
}

/// <summary>
/// Grid variant: splits buttons into pages of m_Rows × m_Columns and places the pages side by side
/// horizontally.
/// </summary>
public class UIMiniButtonsHD : UIMiniButtons {
	const float PAGE_MARGIN = 5f;
	
	public static UIMiniButtons Create(UINode         _Group, string _ID, Rect _Rect, int _Rows, int _Columns, int _Margin) {
		UIMiniButtonsHD _Node = UITools.CreateObject<UIMiniButtonsHD>(_Group, _ID);
		// The instance Create sets rows and columns before the base Create triggers the first
		// rebuild, since CreateButtonConfig depends on PageCapacity.
		_Node.Create(_Rect, _Rows , _Columns , _Margin);
		return _Node;
	}
	
	private int PageCapacity { get { return m_Columns * m_Rows;} }
	
	/// <summary>
	/// Each page is PAGE_MARGIN wider on both sides than the visible rect.
	/// </summary>
	private float PageWidth { get { return RectInLCS.width + PAGE_MARGIN * 2;} }
	private float PageHeight { get { return (m_ButtonSize + m_Margin*2)*m_Rows;} }
	
	int m_Rows;
	int m_Columns;
	
	public void Create(Rect _Rect, int _Rows, int _Columns, int _Margin)
	{
		m_Columns = _Columns;
		m_Rows = _Rows;
		
		// Button size is the rect width divided by the column count, margin included.
		Create(_Rect, _Rect.width / _Columns, _Margin);
	}
	
	protected override void CreateButtonConfig(List<ButtonDesc> _Buttons)
	{
		// Ceiling division: 7 buttons on a 2 × 2 grid give (7 + 3) / 4 = 2 pages holding 4 and
		// then min(4, 7 − 4) = 3. PageCapacity must be non-zero.
		int _pagesCount = (_Buttons.Count + PageCapacity - 1 ) / PageCapacity;
		for( int i = 0; i < _pagesCount; ++i){
			int _pageButtonCount = Mathf.Min(PageCapacity, _Buttons.Count - i*PageCapacity);
			CreateMiniButtonsPage(m_MiniButtons.Movable, i, _Buttons.GetRange(i*PageCapacity, _pageButtonCount));
		}
		// Dragging is locked when everything fits on one page.
		m_MiniButtons.Lock = _pagesCount <= 1;
		// Resizes the scroll content to bound all pages so dragging reaches each of them.
		m_MiniButtons.Movable.ApplyBoundChildRectToSelf();
	}

	
	private void CreateMiniButtonsPage(UINode _Group, int _Page, List<ButtonDesc> _Buttons)
	{
		// Page i starts at i × PageWidth, laying pages out left to right.
		UINode _PageNode = UINode.Create(_Group, string.Format("page_{0}",_Page), new UnityEngine.Rect(_Page*PageWidth, 0, PageWidth, PageHeight) , false);
		
		_PageNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		
		if (_Buttons != null && _Buttons.Count > 0) {
			int _buttonIndex = 0;
			for (int _row = 0; _row < m_Rows; ++_row) {
				for (int _column = 0; _column< m_Columns; ++_column) {
					// Cell origin is shifted by PAGE_MARGIN and m_Margin, and each button is inset
					// by m_Margin on every side within an m_ButtonSize cell.
					UnityEngine.Rect _Rect = new UnityEngine.Rect(PAGE_MARGIN + m_Margin + m_ButtonSize*_column,
					                                              m_Margin + m_ButtonSize*_row,
					                                              m_ButtonSize - m_Margin*2, m_ButtonSize - m_Margin*2);
					ButtonDesc buttonDesc = _Buttons[_buttonIndex];
					UIButton _Button = null;
					
					// Cells fill row by row, left to right; the caption is upper-cased with
					// invariant culture.
					_Button = UIButton.Create(_PageNode, "scroll_button_" + _column, _Rect, true, true, AppConfig.IS_HD, buttonDesc.Text.ToUpperInvariant(),
					delegate(UINode _GroupNode) {
						UIImage.Create(_GroupNode, "icon_" + _buttonIndex, _GroupNode.RectInLCS, buttonDesc.Icon);
					}, buttonDesc.Style, delegate {
						buttonDesc.Action(_Button);
					}, UIButtonHoverModificator.AppearingEffect);
					
					// Badge only for descriptors that supply an unread count, placed at the
					// button's top right.
					if (buttonDesc.GetUnread != null) {
						UILabelInCircle.Create(_Button, "unread_count", new Vector2(_Rect.width + 6f, 6f), buttonDesc.GetUnread, TextAnchor.MiddleRight);
					}
					
					// Stops once every button is placed, leaving a partly filled last page.
					if(++_buttonIndex >= _Buttons.Count){
						return;
					}
				}
				
			}
		}
	}
}
