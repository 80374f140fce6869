using System;
using UnityEngine;

/// <summary>
/// Seat of another player at a live poker table: it only shows what the server says that player
/// did (the table's events move its chips and cards) and its chat bubbles.
/// </summary>
public class PlayerHostPoker : PlayerPoker
{
	#region Fields

	private PokerPlayerInfo m_Info;
	private PokerEventBased m_Poker;
	private GUIPlayerChatView m_ChatView;

	#endregion

	#region Properties

	public override GUIChatView ChatView { get { return m_ChatView; } }

	public override PlayerType Type { get { return PlayerType.Host; } }
	public override PlayerInfo Info { get { return m_Info; } }

	public override double Money { get; set; }
	public override double LastWin { get; set; }
	public override int PlaceIndex { get; set; }
	public override bool Leave { get; set; }
	public override Gift Gift { get; set; }
	public override double Stake { get; set; }
	public override bool IsDealer { get; set; }
	public override string State { get; set; }

	/// <summary>The seat shows its last win.</summary>
	public bool DisplayWin { get; set; }

	#endregion

	#region Methods

	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		base.Initialize(_Table, _Info, _Created);
		m_Info = _Info as PokerPlayerInfo;
		m_Poker = _Table as PokerEventBased;

		Leave = false;
		PlaceIndex = m_Info != null ? m_Info.Place : -1;
		Gift = _Info.Gift;
		DisplayWin = false;
		Stake = m_Info != null ? m_Info.TableAmount : 0;
		IsDealer = false;
		State = string.Empty;
		Money = m_Info != null ? m_Info.DAmount : 0;

		if (m_Poker != null)
		{
			m_Poker.PlayersAnimator.RegisterPlayer(this, _Created);
			m_ChatView = GUIPlayerChatView.Instantiate(m_Poker.UIRootForPlayerChat, m_Poker, this);
		}
	}

	public override void Unitialize()
	{
		Leave = true;
		if (m_Poker != null)
			m_Poker.PlayersAnimator.UnregisterPlayer(this);
		if (ExtensionUINode.IsNotNULL(m_ChatView))
			m_ChatView.Remove();
	}

	#endregion
}
