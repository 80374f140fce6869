/*
 * Builds a blackjack table's card in two steps. The static Create sets TableInfo before any child
 * node exists. UpdateView is guarded by m_Created, so the first real fill happens at the end of
 * the instance Create. After that, every TableInfo change and every EnableCtrls call refreshes the
 * seats, labels and button row. All positions are given in a 600 by 420 design space and pass
 * through ScaleRect. Play and Watch hand the table to TableManager with the controller's Return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A blackjack table's card in the lobby's table list: the table, its seats (taken ones show the
/// player's avatar), the buy-in, and Play / Watch buttons while the card is centred.
/// </summary>
internal class UIBlackjackTableView : UIBaseTableView
{
	#region Fields

	/// <summary>
	/// Parallel lists: index i is the same seat in both. The avatar and the empty-seat image share
	/// one rect, and UpdateView keeps exactly one of the two active.
	/// </summary>
	private readonly List<UIPlayerAvatar> m_Avatars = new List<UIPlayerAvatar>();
	private readonly List<UIImage> m_EmptySeats = new List<UIImage>();
	private UIText m_BuyinLabel;
	private UIText m_SeatsLabel;
	private UINode m_Buttons;
	/// <summary>
	/// Stays false until Create has built every node. UpdateView reads it so that the TableInfo
	/// setter, which runs before Create, does not touch null labels.
	/// </summary>
	private bool m_Created;

	#endregion

	#region Properties

	public override TableInfo TableInfo
	{
		get { return base.TableInfo; }
		set
		{
			base.TableInfo = value;
			UpdateView();
		}
	}

	protected override Vector2 DesignSize { get { return new Vector2(600f, 420f); } }

	#endregion

	#region Create

	public static UIBlackjackTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
	{
		UIBlackjackTableView table = UITools.CreateObject<UIBlackjackTableView>(_Group, _ID);
		// The setter's UpdateView returns early here. Create repeats it once the nodes exist.
		table.TableInfo = _TableInfo;
		table.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
		return table;
	}

	protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
	{
		base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

		UIImage.Create(Origin, "lobby_blackjack_table", ScaleRect(new Rect(20f, 40f, 560f, 280f)), UIRender.GetStyle(AppConfig.IS_HD ? "lobby_table_blackjack_hd" : "lobby_table_blackjack"));
		// An unstyled button covering the whole card sends taps anywhere on it to TapToTable.
		UIButton.Create(Origin, "lobby_blackjack_table_button", Origin.RectInLCS, string.Empty, UIStyle.none, TapToTable);

		// Seven seats on an arc along the lower edge of the table.
		int places = 7;
		for (int i = 0; i < places; ++i)
		{
			// The angles run evenly from 200 to 340 degrees in steps of 140 / 6, about 23.3: seat
			// 0 is at 200, seat 3 at 270 and seat 6 at 340.
			float angle = Mathf.Lerp(200f, 340f, i / (float)(places - 1)) * Mathf.Deg2Rad;
			// The ellipse is centred at (300, 120) with radii 240 and 170, and subtracting 32
			// centres the 64 square. At 270 degrees, sin is -1, so seat 3 sits at x 268, y 120 +
			// 170 - 32 = 258: bottom middle.
			Rect seat = ScaleRect(new Rect(300f + Mathf.Cos(angle) * 240f - 32f, 120f - Mathf.Sin(angle) * 170f - 32f, 64f, 64f));
			m_EmptySeats.Add(UIImage.Create(Origin, "seat_" + i, seat, AvatarStyle));
			UIPlayerAvatar avatar = UIPlayerAvatar.Create(Origin, "player_" + i, seat, null);
			avatar.gameObject.SetActive(false);
			m_Avatars.Add(avatar);
		}

		m_BuyinLabel = UIText.Create(Origin, "buyin", ScaleRect(new Rect(0f, 0f, 600f, 36f)), string.Empty, UIRender.GetStyle("lobby_table_label"));
		m_SeatsLabel = UIText.Create(Origin, "seats", ScaleRect(new Rect(0f, 330f, 600f, 30f)), string.Empty, UIRender.GetStyle("lobby_table_label"));

		m_Buttons = UINode.Create(Origin, "buttons", ScaleRect(new Rect(0f, 362f, 600f, 58f)), false);
		// Each half is 5 short of half the row. The Play button starts at half.xMax + 10, so the
		// two buttons leave a 10 gap and fill the row exactly.
		Rect half = new Rect(0f, 0f, m_Buttons.RectInLCS.width * 0.5f - 5f, m_Buttons.RectInLCS.height);
		UIButton.Create(m_Buttons, "lobby_view_button", half, Language.Get("LOBBY_VIEW_BUTTON", false, "Watch"), UIRender.GetStyle("lobby_view_button"), DoView, UIButtonHoverModificator.AppearingEffect);
		UIButton.Create(m_Buttons, "lobby_play_button", new Rect(half.xMax + 10f, 0f, half.width, half.height), Language.Get("LOBBY_PLAY_BUTTON", false, "Play"), UIRender.GetStyle("lobby_play_button"), DoPlay, UIButtonHoverModificator.AppearingEffect);

		m_Created = true;
		UpdateView();
	}

	#endregion

	#region View

	public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
	{
		base.EnableCtrls(_Enable, _Phase);
		UpdateView();
	}

	private void UpdateView()
	{
		if (!m_Created)
			return;

		TableInfo info = TableInfo;
		// Players fill seats from 0 in array order, not by their real seat. Players past the
		// seventh are not shown.
		PlayerInfo[] players = info != null ? info.Players : new PlayerInfo[0];
		for (int i = 0; i < m_Avatars.Count; ++i)
		{
			bool taken = i < players.Length;
			m_Avatars[i].gameObject.SetActive(taken);
			m_EmptySeats[i].gameObject.SetActive(!taken);
			if (taken)
				m_Avatars[i].Player = players[i];
		}

		// With no table or buy-in, the label keeps its previous text.
		if (info != null && info.Buyin != null)
			m_BuyinLabel.Text = string.Format("{0} - {1}", info.Buyin.MinBuyin.ToDisplayCurrencyString(false, false, true, true), info.Buyin.MaxBuyin.ToDisplayCurrencyString(false, false, true, true));
		// Taken against total seats, for example "3/7". With no table it is cleared.
		m_SeatsLabel.Text = info != null ? string.Format("{0}/{1}", players.Length, info.Places) : string.Empty;
		// Play and Watch show only while the card is Enabled.
		m_Buttons.gameObject.SetActive(Enabled);
	}

	protected override void DoPlay()
	{
		if (!Enabled || TableInfo == null)
			return;
		TableManager.instance.Play(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
	}

	protected override void DoView()
	{
		if (!Enabled || TableInfo == null)
			return;
		TableManager.instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
	}

	protected override void DoUpdate()
	{
		base.DoUpdate();
		// The phase rises 4 per second and is clamped, so it goes from 0.01 to 1 in about a
		// quarter of a second.
		if (m_Enabled && m_Phase < 1f)
			m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime * 4f);
	}

	#endregion
}
