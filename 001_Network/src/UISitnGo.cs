/*
 * Builds the Sit'n'Go buy-in dialog. It has a banner, a framed table of prize places with chips
 * (and weekly points), a buy-in wheel, a balance line and a play button. Create stores the current
 * weekly tournament in m_Tournament before calling base.Create. Whether that tournament is null
 * picks the banner colour and titles, the two- or three-column table layout and the extra points
 * text. Choosing a category on the wheel calls OnUpdateCategory, which records m_Category and
 * fills the text nodes cached when the table was built. The play button later reads m_Category to
 * price the entry as buy-in plus fee.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISitnGo : UIDialogNotificationContent
{
	/// <summary>
	/// The *_WEEK constants describe the three-column layout and the others the two-column one; the
	/// properties below pick between them.
	/// </summary>
	private const float COL1_POS_X_WEEK = 35f;
	private const float COL2_POS_X_WEEK = 182f;
	private const float COL3_POS_X_WEEK = 347f;
	private const float COL1_POS_X = 40f;
	private const float COL2_POS_X = 295f;
	private const float COL1_WIDTH_WEEK = 105f;
	private const float COL2_WIDTH_WEEK = 130f;
	private const float COL3_WIDTH_WEEK = 150f;
	private const float COL1_WIDTH = 175f;
	private const float COL2_WIDTH = 155f;
	private const string SEP_STR = "•";
	private const float SEP_WIDTH = 20f;
	private const float SEP1_POS_X_WEEK = 152f;
	private const float SEP2_POS_X_WEEK = 332f;
	private const float SEP1_POS_X = 247f;
	/// <summary>
	/// Cached so OnUpdateCategory can rewrite the buy-in title and the chip amounts for places 1 to
	/// 3 each time the wheel category changes.
	/// </summary>
	private UIText m_TitleBuyIn;
	private UIText m_FirstPlaceChips;
	private UIText m_SecondPlaceChips;
	private UIText m_ThirdPlaceChips;
	/// <summary>
	/// Created only in the weekly layout; in the two-column layout they stay null and
	/// OnUpdateCategory skips them.
	/// </summary>
	private UILabel m_FirstPlacePoints;
	private UILabel m_SecondPlacePoints;
	private UILabel m_ThirdPlacePoints;
	/// <summary>
	/// Snapshot taken once in Create; IsWeeklyTnNow and every layout choice depend on whether it is
	/// null.
	/// </summary>
	private WeeklyTournamentInfo m_Tournament;
	/// <summary>
	/// -1 means no category chosen yet, so the first valid index from the wheel always passes the
	/// change check in OnUpdateCategory.
	/// </summary>
	private int m_Category = (-1);
	/// <summary>
	/// Blue banner with the Sit'n'Go caption and empty subtitle normally; red banner with the
	/// weekly tournament title and an upper-cased short description when a weekly tournament was
	/// captured.
	/// </summary>
	protected override Action<Rect> CreateBannerNode
	{
		get
		{
			return delegate(Rect _Rect)
			{
				CreateBanner(this, _Rect, GetBannerColor(), GetTitle(), GetSubtitle());
			};
		}
	}
	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get
		{
			return CreateInnerFrameContent;
		}
	}
	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			return CreateTexts;
		}
	}
	/// <summary>
	/// Unlike the inner content node, which forces its height to 362, the buttons node hands back
	/// the rectangle it was given unchanged.
	/// </summary>
	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			return delegate(Rect _Rect)
			{
				CreateButtons(this, _Rect, GetButtons());
				return _Rect;
			};
		}
	}
	/// <summary>
	/// Each layout property returns the *_WEEK value in the three-column weekly layout, e.g. column
	/// 1 starts at x 35 with width 105 instead of x 40 with width 175.
	/// </summary>
	private float Col1PosX
	{
		get
		{
			return IsWeeklyTnNow ? COL1_POS_X_WEEK : COL1_POS_X;
		}
	}
	private float Col2PosX
	{
		get
		{
			return IsWeeklyTnNow ? COL2_POS_X_WEEK : COL2_POS_X;
		}
	}
	private float Col1Width
	{
		get
		{
			return IsWeeklyTnNow ? COL1_WIDTH_WEEK : COL1_WIDTH;
		}
	}
	private float Col2Width
	{
		get
		{
			return IsWeeklyTnNow ? COL2_WIDTH_WEEK : COL2_WIDTH;
		}
	}
	private float Sep1PosX
	{
		get
		{
			return IsWeeklyTnNow ? SEP1_POS_X_WEEK : SEP1_POS_X;
		}
	}
	/// <summary>
	/// Reflects the snapshot in m_Tournament, not a fresh read from the manager.
	/// </summary>
	private bool IsWeeklyTnNow
	{
		get
		{
			return m_Tournament != null;
		}
	}
	public override void Create(Rect _Rect, Action _Close)
	{
		m_Tournament = TournamentManager.instance.CurrentWeeklyTournament;
		TournamentManager.instance.Read();
		base.Create(_Rect, _Close);
	}
	/// <summary>
	/// Ignores a null desk-type list, an index outside the list, and a repeat of the current index.
	/// For example, if the wheel reports 2 twice, the second call changes nothing. Points are read
	/// from WeeklyTnPointsAward[0..2] only when the matching label exists, so that array is indexed
	/// only in the weekly layout.
	/// </summary>
	private void OnUpdateCategory(int _Category)
	{
		SitNGoTournamentDeskType[] sitNGoTournamentDeskTypes = TournamentManager.instance.SitNGoTournamentDeskTypes;
		if (sitNGoTournamentDeskTypes != null && _Category >= 0 && _Category < sitNGoTournamentDeskTypes.Length && _Category != m_Category)
		{
			SitNGoTournamentDeskType sitNGoTournamentDeskType = sitNGoTournamentDeskTypes[_Category];
			m_Category = _Category;
			// Buy-in and fee are formatted separately; GetTitleBuyIn joins them as "buy-in+fee".
			string titleBuyIn = GetTitleBuyIn(Utility.ToDisplayCurrencyString(sitNGoTournamentDeskType.TournamentBuyIn, true, false, false, true), Utility.ToDisplayCurrencyString(sitNGoTournamentDeskType.TournamentFee, true, false, false, true));
			if (m_TitleBuyIn.IsNotNULL())
			{
				m_TitleBuyIn.Text = titleBuyIn;
			}
			if (m_FirstPlaceChips.IsNotNULL())
			{
				m_FirstPlaceChips.Text = Utility.ToDisplayCurrencyString(sitNGoTournamentDeskType.PlaceAward(0), true, false, false, true);
			}
			if (m_SecondPlaceChips.IsNotNULL())
			{
				m_SecondPlaceChips.Text = Utility.ToDisplayCurrencyString(sitNGoTournamentDeskType.PlaceAward(1), true, false, false, true);
			}
			if (m_ThirdPlaceChips.IsNotNULL())
			{
				m_ThirdPlaceChips.Text = Utility.ToDisplayCurrencyString(sitNGoTournamentDeskType.PlaceAward(2), true, false, false, true);
			}
			if (m_FirstPlacePoints.IsNotNULL())
			{
				m_FirstPlacePoints.Text = sitNGoTournamentDeskType.WeeklyTnPointsAward[0].ToString();
			}
			if (m_SecondPlacePoints.IsNotNULL())
			{
				m_SecondPlacePoints.Text = sitNGoTournamentDeskType.WeeklyTnPointsAward[1].ToString();
			}
			if (m_ThirdPlacePoints.IsNotNULL())
			{
				m_ThirdPlacePoints.Text = sitNGoTournamentDeskType.WeeklyTnPointsAward[2].ToString();
			}
		}
	}
	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		return IsWeeklyTnNow ? UIDialogNotificationContent.BannerColor.Red : UIDialogNotificationContent.BannerColor.Blue;
	}
	private string GetTitle()
	{
		// The weekly title is read again from the manager here rather than from the m_Tournament
		// snapshot.
		return IsWeeklyTnNow ? TournamentManager.instance.CurrentWeeklyTournament.Title : Language.Get("TOURNAMENTS_SITNGO_CAPTION");
	}
	private string GetSubtitle()
	{
		return IsWeeklyTnNow ? Language.Get("TOURNAMENTS_WEEKLY_DESCRIPTION_SHORT").ToUpperInvariant() : string.Empty;
	}
	/// <summary>
	/// The localized caption becomes the format string, wrapped in a half-transparent white font
	/// tag. The inserted value first closes that tag, then shows "buy-in+fee" in opaque white, then
	/// opens another white tag that the caption's own closing tag ends. With 100 and 10 the value
	/// reads "100+10"; with the empty strings used at creation it reads just "+".
	/// </summary>
	private string GetTitleBuyIn(string _BuyIn, string _Fee)
	{
		return Utility.StringFormat("<font color=\"#FFFFFF80\">" + Language.Get("TOURNAMENTS_SITNGO_TITLE_FEE").ToUpperInvariant() + "</font>", "</font><font color=\"#FFFFFFFF\">" + Utility.StringFormat("{0}+{1}", _BuyIn, _Fee) + "</font><font color=\"#FFFFFFFF\">");
	}
	/// <summary>
	/// Fixes the frame height at 362. It stacks three 505-wide strips centred on the frame (centre
	/// x minus half of 505), at y 50 to 102, 104 to 134 and 136 to 266, with a 2px gap between
	/// them. The triangle sits at y 266, pointing toward the 550-wide wheel at y 288. The wheel is
	/// created after the text nodes that its callback fills.
	/// </summary>
	private Rect CreateInnerFrameContent(Rect _Rect)
	{
		_Rect.height = 362f;
		UINode innerFrame = UINode.Create(this, "inner_frame", _Rect);
		UIUtils.CreateInnerFrame(innerFrame, innerFrame.RectInLCS, null);
		float panelX = innerFrame.RectInLCS.center.x - 252.5f;
		Rect topRect = new Rect(panelX, 50f, 505f, 52f);
		UIImage.Create(innerFrame, "top", topRect, UIRender.GetStyle("background_transparent_top"));
		Rect middleRect = new Rect(panelX, 104f, 505f, 30f);
		UIImage.Create(innerFrame, "middle", middleRect, UIRender.GetStyle("background_transparent_middle"));
		Rect bottomRect = new Rect(panelX, 136f, 505f, 130f);
		UIImage.Create(innerFrame, "bottom", bottomRect, UIRender.GetStyle("background_transparent_bottom"));
		UIImage.Create(innerFrame, "triangle", new Rect(innerFrame.RectInLCS.center.x - 12f, 266f, 24f, 16f), UIRender.GetStyle("background_transparent_triangle"));
		CreateContentTop(innerFrame, topRect);
		CreateContentMiddle(innerFrame, middleRect);
		CreateContentBottom(innerFrame, bottomRect);
		UIBuyInWheelTournaments.Create(innerFrame, new Rect(innerFrame.RectInLCS.center.x - 275f, 288f, 550f, 50f), OnUpdateCategory, AppConfig.IS_HD);
		return _Rect;
	}
	/// <summary>
	/// The 450x40 title is centred in the top strip; it starts with empty buy-in and fee and is
	/// rewritten by OnUpdateCategory.
	/// </summary>
	private void CreateContentTop(UINode _Parent, Rect _Rect)
	{
		UINode topNode = UINode.Create(_Parent, "top", _Rect);
		Rect titleRect = default(Rect);
		titleRect.x = topNode.RectInLCS.center.x - 225f;
		titleRect.y = topNode.RectInLCS.center.y - 20f;
		titleRect.width = 450f;
		titleRect.height = 40f;
		m_TitleBuyIn = UIText.Create(topNode, "title", titleRect, GetTitleBuyIn(string.Empty, string.Empty), UIRender.GetStyle("sitngo_buyin_title"));
	}
	/// <summary>
	/// Column headers. The place header is left-aligned in the weekly layout and centred otherwise.
	/// The chips header reaches 20px past the chip column on each side, and the points header
	/// exists only in the weekly layout.
	/// </summary>
	private void CreateContentMiddle(UINode _Parent, Rect _Rect)
	{
		UINode middleNode = UINode.Create(_Parent, "middle", _Rect);
		middleNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		UIStyle placeTitleStyle = IsWeeklyTnNow ? UIRender.GetStyle("sitngo_buyin_column_title_left") : UIRender.GetStyle("sitngo_buyin_column_title_center");
		UIText.Create(middleNode, "column_place", new Rect(Col1PosX, 0f, Col1Width, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_PLACE").ToUpperInvariant(), placeTitleStyle);
		UIText.Create(middleNode, "column_chips", new Rect(Col2PosX - 20f, 0f, Col2Width + 40f, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_CHIPS").ToUpperInvariant(), UIRender.GetStyle("sitngo_buyin_column_title_center"));
		if (IsWeeklyTnNow)
		{
			UIText.Create(middleNode, "column_points", new Rect(COL3_POS_X_WEEK, 0f, COL3_WIDTH_WEEK, middleNode.RectInLCS.height), Language.Get("TOURNAMENTS_SITNGO_COLUMN_POINTS").ToUpperInvariant(), UIRender.GetStyle("sitngo_buyin_column_title_center"));
		}
	}
	/// <summary>
	/// Three rows, each 38 high, start at y 7, 46 and 85 (1px gaps; 85+38=123 fits the 130-high
	/// strip). Bullet separators sit between the columns. The points labels use x 372 and width
	/// 125, which ends at 497, the same right edge as the points header (347+150).
	/// </summary>
	private void CreateContentBottom(UINode _Parent, Rect _Rect)
	{
		UINode bottomNode = UINode.Create(_Parent, "bottom", _Rect);
		bottomNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		UIStyle placeStyle = IsWeeklyTnNow ? UIRender.GetStyle("sitngo_buyin_column_place_left") : UIRender.GetStyle("sitngo_buyin_column_place_center");
		UIStyle separatorStyle = UIRender.GetStyle("sitngo_buyin_separator");
		UIText.Create(bottomNode, "column_place_1", new Rect(Col1PosX, 7f, Col1Width, 38f), Language.Get("TOURNAMENTS_SITNGO_FIRST_PLACE").ToUpperInvariant(), placeStyle);
		UIText.Create(bottomNode, "column_place_2", new Rect(Col1PosX, 46f, Col1Width, 38f), Language.Get("TOURNAMENTS_SITNGO_SECOND_PLACE").ToUpperInvariant(), placeStyle);
		UIText.Create(bottomNode, "column_place_3", new Rect(Col1PosX, 85f, Col1Width, 38f), Language.Get("TOURNAMENTS_SITNGO_THIRD_PLACE").ToUpperInvariant(), placeStyle);
		UIText.Create(bottomNode, "separator_1_1", new Rect(Sep1PosX, 7f, SEP_WIDTH, 38f), "•", separatorStyle);
		UIText.Create(bottomNode, "separator_1_2", new Rect(Sep1PosX, 46f, SEP_WIDTH, 38f), "•", separatorStyle);
		UIText.Create(bottomNode, "separator_1_3", new Rect(Sep1PosX, 85f, SEP_WIDTH, 38f), "•", separatorStyle);
		UIStyle chipsStyle = UIRender.GetStyle("sitngo_buyin_column_chips");
		m_FirstPlaceChips = UIText.Create(bottomNode, "column_chips_1", new Rect(Col2PosX, 7f, Col2Width, 38f), string.Empty, chipsStyle);
		m_SecondPlaceChips = UIText.Create(bottomNode, "column_chips_2", new Rect(Col2PosX, 46f, Col2Width, 38f), string.Empty, chipsStyle);
		m_ThirdPlaceChips = UIText.Create(bottomNode, "column_chips_3", new Rect(Col2PosX, 85f, Col2Width, 38f), string.Empty, chipsStyle);
		if (IsWeeklyTnNow)
		{
			UIText.Create(bottomNode, "separator_2_1", new Rect(SEP2_POS_X_WEEK, 7f, SEP_WIDTH, 38f), "•", separatorStyle);
			UIText.Create(bottomNode, "separator_2_2", new Rect(SEP2_POS_X_WEEK, 46f, SEP_WIDTH, 38f), "•", separatorStyle);
			UIText.Create(bottomNode, "separator_2_3", new Rect(SEP2_POS_X_WEEK, 85f, SEP_WIDTH, 38f), "•", separatorStyle);
			UIStyle pointsStyle = UIRender.GetStyle("sitngo_buyin_column_points");
			m_FirstPlacePoints = UILabel.Create(bottomNode, "column_points_1", new Rect(372f, 7f, 125f, 38f), string.Empty, pointsStyle);
			m_SecondPlacePoints = UILabel.Create(bottomNode, "column_points_2", new Rect(372f, 46f, 125f, 38f), string.Empty, pointsStyle);
			m_ThirdPlacePoints = UILabel.Create(bottomNode, "column_points_3", new Rect(372f, 85f, 125f, 38f), string.Empty, pointsStyle);
		}
	}
	/// <summary>
	/// A 45-high strip inset 15px on each side. The chip balance line is always present; the weekly
	/// points line is added only when a weekly tournament was captured. Both are passed to
	/// UITournamentRewardString.
	/// </summary>
	private Rect CreateTexts(Rect _Rect)
	{
		_Rect.height = 45f;
		_Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
		List<string> texts = new List<string>
		{
			Utility.StringFormat(Language.Get("DIALOG_CHIPS_BALANCE"), Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false, true, true)).ToUpperInvariant()
		};
		if (IsWeeklyTnNow)
		{
			texts.Add(Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_POINTS_LONG_TEXT"), Account.instance.Info.WeeklyTnPoints).ToUpperInvariant());
		}
		UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, texts.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"), true);
		return _Rect;
	}
	/// <summary>
	/// DontCloseOnPress keeps the dialog open on press, so it closes only through m_Close. The
	/// price is buy-in plus fee for the category chosen on the wheel. If IsEnoughChips returns
	/// true, the table is started with the buy-in alone and the dialog closes. Otherwise only the
	/// IsEnoughChips callback can close it, and it does so when invoked with true.
	/// </summary>
	private UIContentButton[] GetButtons()
	{
		return new UIContentButton[1]
		{
			new UIContentButton
			{
				Text = Language.Get("TOURNAMENTS_SITNGO_PLAY"),
				Type = UIContentButton.ButtonType.PositiveRadial,
				Delegate = delegate
				{
					SitNGoTournamentDeskType[] sitNGoTournamentDeskTypes = TournamentManager.instance.SitNGoTournamentDeskTypes;
					long tournamentBuyIn = sitNGoTournamentDeskTypes[m_Category].TournamentBuyIn;
					long tournamentFee = sitNGoTournamentDeskTypes[m_Category].TournamentFee;
					long moneyCount = tournamentFee + tournamentBuyIn;
					if (GameManager.instance.IsEnoughChips(moneyCount, delegate(bool _Value)
					{
						if (_Value && m_Close != null)
						{
							m_Close();
						}
					}, "NOT_ENOUGH_CHIPS_TITLE", null))
					{
						PokerTableLoader.PlaySitnGoTournament(tournamentBuyIn);
						if (m_Close != null)
						{
							m_Close();
						}
					}
				},
				DontCloseOnPress = true,
				HotKey = KeyCode.Return
			}
		};
	}
}
