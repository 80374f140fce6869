// The game server's plain stand-in: the store. Its lists on the HTTP side (the client's
// PaymentManager.ItemRequestDesc URLs under base.{AUTOMATION_DOMAIN_NAME}) and BUYITEM, the purchase
// of a coin-priced item, on the game side. Money-priced items are paid at the platform store
// (the billing stand-in), which knows the same product IDs and prices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
	public static class StoreHandlers
	{
		/// <summary>
		/// One store item: the list (the URL's page, or list_goods' type) it stands in, its price in
		/// dollars or in coins (Coins &gt; 0), what it gives, its bonus multiplier, and its badge
		/// (StoreItem.BadgeType; a sale lasts SaleSeconds).
		/// </summary>
		public sealed class Item
		{
			public string List, ID, Name, Event;
			public double Usd;
			public long Coins, Amount;
			public int Bonus, Badge, SaleSeconds;
		}

		public static readonly Item[] ITEMS =
		{
			new Item { List = "buy_chips_actions", ID = "chips_100000", Name = "100 000 chips", Usd = 4.99, Amount = 100000, Event = "BOUGHT_CHIPS" },
			new Item { List = "buy_chips_actions", ID = "chips_500000", Name = "500 000 chips", Usd = 19.99, Amount = 500000, Event = "BOUGHT_CHIPS", Badge = 1 },
			new Item { List = "buy_chips_actions", ID = "chips_10000_coins", Name = "10 000 chips", Coins = 5, Amount = 10000, Event = "BOUGHT_CHIPS" },
			new Item { List = "buy_chips_actions", ID = "chips_50000_coins", Name = "50 000 chips", Coins = 20, Amount = 50000, Event = "BOUGHT_CHIPS" },
			new Item { List = "buy_gold_actions", ID = "gold_50", Name = "50 coins", Usd = 4.99, Amount = 50, Event = "BOUGHT_GOLD" },
			new Item { List = "buy_gold_actions", ID = "gold_300", Name = "300 coins", Usd = 19.99, Amount = 300, Event = "BOUGHT_GOLD", Bonus = 1, Badge = 3, SaleSeconds = 86400 },
			new Item { List = "buy_vip_actions", ID = "vip_30", Name = "VIP for 30 days", Usd = 9.99, Amount = 30, Event = "BOUGHT_VIP" },
			new Item { List = "lottery", ID = "tickets_20", Name = "20 lottery tickets", Usd = 2.99, Amount = 20, Event = "BOUGHT_LOTTERY_TICKETS" },
		};

		private const string PATH = "poker/automation/";

		public static void Register(Server _Server)
		{
			_Server.Handle("BUYITEM", BuyItem);
		}

		#region HTTP
		/// <summary>
		/// The JSON list of a store page (_Path without the leading '/', _Target with its query), or
		/// null when the path is not one. buy_*_actions.php answer the old format (type=json:
		/// itemCost, appstoreId), list_goods.php?type=.. the new one (format=json: itemPrice, itemId).
		/// </summary>
		public static string List(string _Path, string _Target)
		{
			if (!_Path.StartsWith(PATH, StringComparison.Ordinal) || !_Path.EndsWith(".php", StringComparison.Ordinal))
				return null;
			string page = _Path.Substring(PATH.Length, _Path.Length - PATH.Length - 4);
			Dictionary<string, string> query = Query(_Target);
			bool newFormat = page == "list_goods";
			if (newFormat)
				query.TryGetValue("type", out page);
			else if (!page.StartsWith("buy_", StringComparison.Ordinal))
				return null;

			List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
			foreach (Item item in ITEMS.Where(i => i.List == page))
			{
				string price = (item.Coins > 0 ? item.Coins : item.Usd).ToString(CultureInfo.InvariantCulture);
				Dictionary<string, string> entry = new Dictionary<string, string>
				{
					{ "itemName", item.Name },
					{ "itemAmount", item.Amount.ToString(CultureInfo.InvariantCulture) },
					{ "priceInCoins", item.Coins > 0 ? "1" : "0" },
					{ newFormat ? "itemPrice" : "itemCost", price },
					{ newFormat ? "itemId" : "appstoreId", item.ID },
					{ "bonusMultiplier", item.Bonus.ToString(CultureInfo.InvariantCulture) },
					{ "maxMultiplier", item.Bonus.ToString(CultureInfo.InvariantCulture) },
					{ "badgeTypeId", item.Badge.ToString(CultureInfo.InvariantCulture) },
					{ "saleLeftTime", item.SaleSeconds.ToString(CultureInfo.InvariantCulture) },
				};
				list.Add(entry);
			}
			return JsonSerializer.Serialize(list);
		}

		private static Dictionary<string, string> Query(string _Target)
		{
			Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.Ordinal);
			int start = _Target.IndexOf('?');
			foreach (string pair in (start < 0 ? string.Empty : _Target.Substring(start + 1)).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
					query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			return query;
		}
		#endregion

		#region Game side
		/// <summary>
		/// "BUYITEM -tVR -i{id}": buys a coin-priced item for the player's coins. The item is credited,
		/// its bought event kept and pushed, and the new balance (BALANCE) and coins (PROFILE) pushed.
		/// </summary>
		private static void BuyItem(Connection _Connection, Command _Command)
		{
			UserAccount me = _Connection.Account;
			string id = _Command.Get('i', string.Empty) ?? string.Empty;
			Item item = ITEMS.FirstOrDefault(i => i.Coins > 0 && i.ID == id);
			if (me == null || item == null)
			{
				_Connection.Fail(_Command, me == null ? "NOT_LOGGED_IN" : "ITEM_NOT_FOUND");
				return;
			}
			Server server = _Connection.Server;
			XElement player;
			long chips;
			lock (server.Accounts.Sync)
			{
				if (me.Gold < item.Coins)
				{
					_Connection.Fail(_Command, "NOT_ENOUGH_COINS");
					return;
				}
				me.Gold -= item.Coins;
				if (item.Event == "BOUGHT_CHIPS")
					me.Chips += item.Amount;
				else
					me.LotteryTickets += (int)item.Amount;
				player = LoginHandlers.Player(me);
				chips = me.Chips;
			}
			_Connection.Reply(_Command);
			Push(server, me.ID, "BALANCE", new XElement("M", new XAttribute("AMOUNT", chips), new XAttribute("FREEAMOUNT", chips)));
			Push(server, me.ID, "PROFILE", new XElement("M", player));
			EventHandlers.Add(server, me.ID, new XElement("EVENT", new XAttribute("TYPE", item.Event),
				new XAttribute("AMOUNT", item.Amount), new XAttribute("COMMENT", item.ID), new XAttribute("REASON", "PURCHASE")));
		}

		private static void Push(Server _Server, long _AccountID, string _Name, XElement _M)
		{
			_Server.Push(_AccountID, new XElement("R", new XElement("P", new XElement("C", new XAttribute("N", _Name), _M))).ToString(SaveOptions.DisableFormatting));
		}
		#endregion
	}
}
