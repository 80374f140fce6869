/*
 * Holds one blackjack hand parsed from a server XML element: bet, payout, insurance, cards,
 * allowed actions, soft value and state. It also offers deep-copy helpers and localized strings
 * for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class BlackjackHandInfo : ICloneable
{
	public int Number;
	public double Amount;
	public double Payout;
	public double Insurance;
	public double InsurancePayout;
	public CardInfo[] Cards; // карты
	public BlackjackPlayerAction Actions; // разрешенные действия для этой руки
	public int Value;
	public BlackjackHandState HandState = BlackjackHandState.PLAYING;

	public BlackjackHandInfo()
	{

	}

	public BlackjackHandInfo(XElement _Hand)
	{
		Number = _Hand.GetIntAttr("NUMBER");
		Amount = _Hand.GetDoubleAttr("BET");
		Insurance = _Hand.GetDoubleAttr("INSURANCE");
		InsurancePayout = _Hand.GetDoubleAttr("INSURANCE_PAYOUT");
		// Payout defaults to -1 when the attribute is absent, unlike the other amounts.
		Payout = _Hand.GetDoubleAttr("BET_PAYOUT", -1);
		Cards = CardInfo.ParseAll(_Hand.SelectElements("CARDS/CARD"));
		Value = _Hand.GetIntAttr("VALUE_SOFT");

		// Each true attribute under DECISIONS sets one flag; without the element Actions stays
		// empty.
		XElement decisions = _Hand.SelectSingleElement("DECISIONS");
		if (decisions != null)
		{
			if (decisions.GetBoolAttr("BET")) Actions |= BlackjackPlayerAction.Bet;
			if (decisions.GetBoolAttr("SURRENDER")) Actions |= BlackjackPlayerAction.Surrender;
			if (decisions.GetBoolAttr("STAND")) Actions |= BlackjackPlayerAction.Stand;
			if (decisions.GetBoolAttr("HIT")) Actions |= BlackjackPlayerAction.Hit;
			if (decisions.GetBoolAttr("DOUBLE")) Actions |= BlackjackPlayerAction.Double;
			if (decisions.GetBoolAttr("SPLIT")) Actions |= BlackjackPlayerAction.Split;
			if (decisions.GetBoolAttr("INSURE")) Actions |= BlackjackPlayerAction.Insurance;
		}

		HandState = Network.NetUtils.ParseHandState(_Hand);
	}

	public object Clone()
	{
		// Value fields are copied by MemberwiseClone; only Cards is replaced so the clone does not
		// share the card array.
		BlackjackHandInfo clone = (BlackjackHandInfo) MemberwiseClone();
		clone.Cards = CardInfo.Clone(Cards);
		return clone;
	}

	/// <summary>
	/// Null input returns null; each element is cloned, so a null entry would throw.
	/// </summary>
	public static BlackjackHandInfo[] Clone(BlackjackHandInfo[] _Hands)
	{
		BlackjackHandInfo[] newHands = null;
		if (_Hands != null)
		{
			newHands = new BlackjackHandInfo[_Hands.Length];
			for (int i = 0; i < _Hands.Length; i++)
			{
				newHands[i] = (BlackjackHandInfo)_Hands[i].Clone();
			}
		}
		return newHands;
	}

	/// <summary>
	/// Returns hand numbers in array order; null gives an empty array.
	/// </summary>
	public static int[] GetIds(BlackjackHandInfo[] _Hands)
	{
		List<int> result = new List<int>();

		if (_Hands != null)
		{
			foreach (BlackjackHandInfo hand in _Hands)
			{
				result.Add(hand.Number);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Cards are copied one by one through CloneCard; a null source Cards throws. Value is not
	/// copied here.
	/// </summary>
	public void CopyFrom(BlackjackHandInfo _Src)
	{
		List<CardInfo> cards = new List<CardInfo>();
		foreach (CardInfo cardInfo in _Src.Cards)
		{
			cards.Add(cardInfo.CloneCard());
		}
		Cards = cards.ToArray();
		Number = _Src.Number;
		Amount = _Src.Amount;
		Payout = _Src.Payout;
		Insurance = _Src.Insurance;
		InsurancePayout = _Src.InsurancePayout;
		Actions = _Src.Actions;
		HandState = _Src.HandState;

	}

	public string GetLocalizedValueStr()
	{
		// Special states show a banner text; any other state shows the numeric hand value.
		switch (HandState)
		{
			case BlackjackHandState.BJ:        return Language.Get("BLACKJACK_BANNER_BJ");
			case BlackjackHandState.SEVENS:    return Language.Get("BLACKJACK_BANNER_777");
			case BlackjackHandState.BJ_ROYAL:  return Language.Get("BLACKJACK_BANNER_BJ_ROYAL");
		}
		return Value.ToString();
	}

	public string GetLocalizedCardsStr()
	{
		return Cards == null ? string.Empty : string.Join(" ", (Cards.Select(item => Utility.GetPokerCardLocalizedName(item)).ToArray()));
	}
}
