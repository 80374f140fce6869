using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network.Packets
{
	/// <summary>
	/// The reply value that sends the client to another server: Login.ResponseArgs.ServerID names it.
	/// </summary>
	public static class LoginResult
	{
		public const int Redirect = 3;
	}

	/// <summary>
	/// The base of every login command. It appends the client's login parameters and parses the
	/// login reply, whose payload under /R/P is:
	/// LOGIN (VALUE, SERVER_ID, AUTHTOKEN, ACCOUNT_CREATED, ACCOUNT_LINKED, SOC_AVATAR,
	/// ESSENTIAL_UPDATE, UPDATE_PATH, LOTTERY, MAX_LOTTERY_WIN, FB_BONUS, FB_REG_BONUS, SELL_COEFF),
	/// PLAYER, and the lists DESKS/DESK, DESKTYPES/DESKTYPE, PRODESKTYPES/DESKTYPE,
	/// SITNGO_DESKTYPES/DESKTYPE, SHOOTOUT_DESKTYPES/DESKTYPE, ROULETTE_CATEGORIES/CATEGORY,
	/// BLACKJACK_CATEGORIES/CATEGORY, SHOP/GROUP, QUESTS/QUEST, COLLECTIONS/COLLECTION,
	/// ACHIEVEMENTS/GROUP, CUPS/CUP, PEDESTALS/PEDESTAL, WEEKLY_TNS/WEEKLY_TN, MARATHON, ABTESTS/TEST
	/// and GAMES/GAME.
	/// </summary>
	public class LoginBase : Packet
	{
		public enum ResponseErrors
		{
			OK = 0,
			SERVER_ERROR = LoginResult.Redirect,
		}

		private Login.ResponseArgs m_Response;

		public LoginBase(string _Command, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled, bool _Resend)
			: base(_Command + " " + AppConfig.LOGIN_PARAMS, null, _Failed, _Cancelled, _Resend)
		{
			Success = () => { if (_Success != null) _Success(m_Response); };
		}

		public override void ResponseParser(XContainer _Packet)
		{
			base.ResponseParser(_Packet);
			if (!IsOK)
				return;

			try {
				m_Response = Parse(_Packet.SelectSingleElement("/R/P"));
			} catch (Exception ex) {
				Print.LogException(ex);
				IsOK = false;
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}

		private static Login.ResponseArgs Parse(XElement _P)
		{
			XElement login = _P.SelectSingleElement("LOGIN");
			Login.ResponseArgs args = new Login.ResponseArgs();
			args.Value = login.GetIntAttr("VALUE");
			args.ServerID = login.GetStrAttr("SERVER_ID", string.Empty);
			args.AuthToken = login.GetStrAttr("AUTHTOKEN", string.Empty);
			args.AccountCreated = login.GetBoolAttr("ACCOUNT_CREATED");
			args.AccountLinked = login.GetBoolAttr("ACCOUNT_LINKED");
			args.SocNetworkAvatar = login.GetStrAttr("SOC_AVATAR", string.Empty);
			args.EssentialUpdate = login.GetBoolAttr("ESSENTIAL_UPDATE");
			args.UpdatePath = login.GetStrAttr("UPDATE_PATH", string.Empty);
			args.Lottery = login.GetDoubleAttr("LOTTERY");
			args.MaxLotteryWin = login.GetDoubleAttr("MAX_LOTTERY_WIN");
			args.FBBonus = login.GetDoubleAttr("FB_BONUS");
			args.HasFbRegBonus = login.GetBoolAttr("FB_REG_BONUS");
			args.SellCoeff = login.GetFloatAttr("SELL_COEFF", 1f);

			// A redirect carries only the server to go to.
			if (args.Value == LoginResult.Redirect)
				return args;

			args.Player = new PlayerInfo(_P.SelectSingleElement("PLAYER"));
			args.Tables = TableInfo.ParseAll(_P.SelectElements("DESKS/DESK"));
			args.ProDeskTypes = DeskType.ParseAllDeskTypes(_P.SelectElements("PRODESKTYPES/DESKTYPE")).ToArray();
			args.DeskTypes = DeskType.ParseCommonDeskTypes(_P.SelectElements("DESKTYPES/DESKTYPE"), args.ProDeskTypes).ToArray();
			args.SitnGoTournamentDeskTypes = _P.SelectElements("SITNGO_DESKTYPES/DESKTYPE").Select(_Node => new SitNGoTournamentDeskType(_Node)).ToArray();
			args.ShootoutTournamentDeskTypes = _P.SelectElements("SHOOTOUT_DESKTYPES/DESKTYPE").Select(_Node => new ShootoutTournamentDeskType(_Node)).ToArray();
			args.RouletteCategories = ParseCategories(_P.SelectElements("ROULETTE_CATEGORIES/CATEGORY"), (_Node, _Index) => new RouletteCategory(_Node, _Index));
			args.BlackjackCategories = ParseCategories(_P.SelectElements("BLACKJACK_CATEGORIES/CATEGORY"), (_Node, _Index) => new BlackjackCategory(_Node, _Index));
			args.ShopGroups = ShopClass.ParseAll(_P.SelectElements("SHOP/GROUP"));
			args.Quests = QuestInfo.ParseAll(_P.SelectElements("QUESTS/QUEST"));
			args.Collections = CollectionInfo.ParseAll(_P.SelectElements("COLLECTIONS/COLLECTION"));
			args.AchievementGroups = AchievementGroup.ParseAll(_P.SelectElements("ACHIEVEMENTS/GROUP"));
			args.Cups = CupInfo.ParseAll(_P.SelectElements("CUPS/CUP"));
			args.Pedestals = CupPedestal.ParseAll(_P.SelectElements("PEDESTALS/PEDESTAL"));
			args.WeeklyTournaments = WeeklyTournamentInfo.ParseAll(_P.SelectElements("WEEKLY_TNS/WEEKLY_TN"));
			XElement marathon = _P.SelectSingleElement("MARATHON");
			args.MarathonInfo = marathon == null ? null : new MarathonInfo(marathon);
			args.ABTest = ABTest.Parse(_P.SelectElements("ABTESTS/TEST"));
			args.Games = GameInfo.ParseAll(_P.SelectElements("GAMES/GAME"));
			return args;
		}

		/// <summary>
		/// Categories keyed by their ID, indexed in the order the server sent them.
		/// </summary>
		private static Dictionary<int, Category> ParseCategories(IEnumerable<XElement> _Nodes, Func<XElement, int, Category> _Create)
		{
			Dictionary<int, Category> categories = new Dictionary<int, Category>();
			int index = 0;
			foreach (XElement node in _Nodes) {
				Category category = _Create(node, index++);
				categories[category.ID] = category;
			}
			return categories;
		}
	}
}
