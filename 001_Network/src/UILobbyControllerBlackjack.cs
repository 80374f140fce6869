/*
 * Runs the blackjack lobby's table list. It keeps a selected desk category, read lazily from the
 * account and saved back to it, asks the game server for that category's tables, and passes
 * category changes on to the registered table filters. With no category selected, it first asks
 * the server to suggest one, and that reply goes through UpdateCategory, which can trigger a table
 * refresh. Server replies are dropped once the component is destroyed or inactive, or when a newer
 * refresh has started. BlackjackTableFilters is created in Awake, so UpdateCategory must not run
 * before Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Network.Packets;

public class UILobbyControllerBlackjack : UILobbyController
{
	/// <summary>
	/// Null means the category has not been loaded yet; the getter fills it from the account's
	/// saved blackjack desk category on first read.
	/// </summary>
	private int? m_CategoryID;

	public override bool ShowCreatePrivateTables => !ShowFriends;

	public int CurrentCategoryID
	{
		get
		{
			int? num = m_CategoryID;
			if (!num.HasValue)
			{
				m_CategoryID = Account.instance.GetDeskCategoryID(GameID.BLACKJACK);
			}
			return m_CategoryID.Value;
		}
		set
		{
			// The field accepts any ID, but only IDs present in the account's BlackjackCategories
			// are written back to the account.
			m_CategoryID = value;
			BlackjackCategory blackjackCategory = GetBlackjackCategory(value);
			if (blackjackCategory != null)
			{
				Account.instance.SetDeskCategoryID(GameID.BLACKJACK, value);
			}
		}
	}

	public HashSet<IUIBlackjackTableFilter> BlackjackTableFilters { get; private set; }

	public override void CreatePrivateTable()
	{
		// If the current category is not among the account's categories, no table is created.
		BlackjackCategory blackjackCategory = GetBlackjackCategory(CurrentCategoryID);
		if (blackjackCategory != null)
		{
			TableManager.instance.Create(new BlackjackTableInfo
			{
				ID = ulong.MaxValue,
				CategoryID = blackjackCategory.ID,
				Buyin = blackjackCategory.Buyin,
				Private = true,
				GameID = GameID.BLACKJACK
			}, Return);
		}
	}

	public override void UpdateValuesToDefault()
	{
		CurrentCategoryID = Category.INVALID_ID;
		RefreshTables();
	}

	public void UpdateCategory(int _CategoryID, bool _Instant)
	{
		// In friends mode the category is neither changed nor refreshed, but the filters below are
		// notified on every call, even when the ID is unchanged.
		if (!ShowFriends && CurrentCategoryID != _CategoryID)
		{
			CurrentCategoryID = _CategoryID;
			RefreshTables();
		}
		foreach (IUIBlackjackTableFilter blackjackTableFilter in BlackjackTableFilters)
		{
			blackjackTableFilter.UpdateCategory(_CategoryID, _Instant);
		}
	}

	public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
	{
		return UIBlackjackPrivateView.Create(_TableList, "private", CreatePrivateTable);
	}

	public override void PushValues()
	{
		CurrentCategoryID = Account.instance.GetDeskCategoryID(GameID.BLACKJACK);
		// With friends shown or no saved category, a plain refresh runs; through
		// RefreshTableNoFriends it may ask the server to choose a category.
		if (ShowFriends || CurrentCategoryID == Category.INVALID_ID)
		{
			RefreshTables();
		}
		else
		{
			UpdateCategory(CurrentCategoryID, _Instant: true);
		}
		UpdateShowFriend(ShowFriends, _UpdateCategory: false);
		base.PushValues();
	}

	public override bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
	{
		if (!base.UpdateShowFriend(_Value, _UpdateCategory, _Refresh))
		{
			return false;
		}
		if (_UpdateCategory)
		{
			UpdateCategory(CurrentCategoryID, _Instant: false);
		}
		return true;
	}

	protected override void RefreshTableNoFriends(float _InternalTimeStamp)
	{
		if (CurrentCategoryID == Category.INVALID_ID)
		{
			FindSuitableTables(_InternalTimeStamp, _Instant: false);
		}
		else
		{
			RequestTablesGeneric(_InternalTimeStamp);
		}
	}

	private void FindSuitableTables(float _InternalTimeStamp, bool _Instant)
	{
		GameClient.instance.Send(new ShowTablesForMe(GameID.BLACKJACK, delegate(int _CategoryID)
		{
			// Unity's null check catches a destroyed component; IsFreshRefresh drops replies from
			// refreshes that a newer one has replaced.
			if (!(this == null) && base.gameObject.activeInHierarchy && IsFreshRefresh(_InternalTimeStamp))
			{
				UpdateCategory(_CategoryID, _Instant);
			}
		}, global::Print.LogError));
	}

	public override void FindMaxPossibleBuyin()
	{
		base.FindMaxPossibleBuyin();
		if (!(Account.instance != null))
		{
			return;
		}
		BlackjackCategory blackjackCategory = null;
		// The loop keeps the last available category in the order Category.Sort returns, not the
		// first.
		foreach (BlackjackCategory item in Category.Sort(Account.instance.BlackjackCategories))
		{
			if (item.Available)
			{
				blackjackCategory = item;
			}
		}
		if (blackjackCategory != null)
		{
			UpdateCategory(blackjackCategory.ID, _Instant: false);
		}
	}

	private void RequestTablesGeneric(float _InternalTimeStamp)
	{
		GameClient.instance.Send(new ShowBlackjackTables(CurrentCategoryID, delegate(TableInfo[] _Tables)
		{
			if (!(this == null) && base.gameObject.activeInHierarchy && IsFreshRefresh(_InternalTimeStamp))
			{
				// "usable" counts tables with at least one player; "stake" takes only the first
				// table's minimum buy-in.
				if (_Tables != null && _Tables.Count() > 0)
				{
					MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
					{
						{
							"count",
							_Tables.Length.ToString()
						},
						{
							"usable",
							_Tables.Count((TableInfo tbl) => tbl.Players.Length > 0).ToString()
						},
						{
							"stake",
							_Tables[0].Buyin.MinBuyin.ToString()
						}
					});
				}
				else
				{
					MetricsManager.instance.Send(MetricsEventType.DESKS_LIST, new Dictionary<string, string>
					{
						{
							"count",
							"0"
						}
					});
				}
				ShowTables(_Tables);
			}
		}, delegate(string _Msg)
		{
			if (!(this == null) && base.gameObject.activeInHierarchy && IsFreshRefresh(_InternalTimeStamp))
			{
				MetricsManager.instance.Send(MetricsEventType.DESKS_LIST_ERROR, null);
				// On failure, each non-null collection is given a null table list before the error
				// dialog appears.
				foreach (UITableCollection tableCollection in TableCollections)
				{
					if (tableCollection.IsNotNULL())
					{
						tableCollection.UpdateTableView(null, true);
					}
				}
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SHOWTABLES"), true, UIDialog.BehaviourType.HideIfHidden);
				StatisticManager.LogErrorMessage("ERROR_PACKET_SHOWTABLES");
			}
		}));
	}

	private BlackjackCategory GetBlackjackCategory(int _CategoryID)
	{
		if (Account.instance != null && Account.instance.BlackjackCategories.ContainsKey(_CategoryID))
		{
			return (BlackjackCategory)Account.instance.BlackjackCategories[_CategoryID];
		}
		return null;
	}

	protected override void Awake()
	{
		base.Awake();
		BlackjackTableFilters = new HashSet<IUIBlackjackTableFilter>();
	}
}
