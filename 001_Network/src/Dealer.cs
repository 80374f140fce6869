using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dealer's figure at the blackjack table. Without art each pose (point at a hand, wait,
/// idle, insurance, prepare, hit, deal, collect) is recorded and its callback is called at once,
/// so the dealer's action queue goes on.
/// </summary>
public class Dealer : MonoBehaviour
{
	#region Nested types

	/// <summary>The dealer's poses.</summary>
	public enum Pose
	{
		Idle,
		PointHand,
		WaitForDecision,
		IdleHand,
		Insurance,
		PrepareToDeal,
		Hit,
		Deal,
		ResetCards
	}

	#endregion

	#region Public

	/// <summary>The last pose played.</summary>
	public Pose CurrentPose { get; private set; }

	/// <summary>The hand the dealer last turned to, or null.</summary>
	public BlackjackBaseDealerAnimator.HandDescriptor CurrentHand { get; private set; }

	/// <summary>The cards the dealer holds while collecting.</summary>
	public List<Card> CardsInHand { get { return m_CardsInHand; } }

	/// <summary>Points at a hand (asks the player to decide).</summary>
	public void PointHand(BlackjackBaseDealerAnimator.HandDescriptor _Hand, bool _Splited, bool _Instant, Action _OnFinish)
	{
		Play(Pose.PointHand, _Hand, _OnFinish);
	}

	/// <summary>Waits for the player's decision.</summary>
	public void WaitForDecision(Action _OnFinish)
	{
		Play(Pose.WaitForDecision, CurrentHand, _OnFinish);
	}

	/// <summary>Rests beside a hand.</summary>
	public void IdleHand(BlackjackBaseDealerAnimator.HandDescriptor _Hand, Action _OnFinish)
	{
		Play(Pose.IdleHand, _Hand, _OnFinish);
	}

	/// <summary>Offers insurance (peeks at the hole card).</summary>
	public void Insurance(bool _Instant, Action _OnFinish)
	{
		Play(Pose.Insurance, null, _OnFinish);
	}

	/// <summary>Gets ready to deal.</summary>
	public void PrepareToDeal(Action _OnFinish)
	{
		Play(Pose.PrepareToDeal, null, _OnFinish);
	}

	/// <summary>Gives card _Card (number _CardIndex) to a hand.</summary>
	public void Hit(BlackjackBaseDealerAnimator.HandDescriptor _Hand, int _CardIndex, Card _Card, bool _TakeAfterHit, bool _Instant, Action _OnFinish)
	{
		Play(Pose.Hit, _Hand, _OnFinish);
	}

	/// <summary>Deals card _Card (face down for the hole card) to a hand.</summary>
	public void Deal(Card _Card, bool _HoleCard, BlackjackBaseDealerAnimator.HandDescriptor _Hand, int _CardIndex, bool _Instant, Action _OnFinish)
	{
		Play(Pose.Deal, _Hand, _OnFinish);
	}

	/// <summary>Collects the cards off the table.</summary>
	public void ResetCards(List<Card> _Cards, Action _OnFinish)
	{
		m_CardsInHand.Clear();
		if (_Cards != null)
			m_CardsInHand.AddRange(_Cards);
		Play(Pose.ResetCards, null, _OnFinish);
		m_CardsInHand.Clear();
	}

	/// <summary>Back to the idle pose.</summary>
	public void Reset()
	{
		CurrentPose = Pose.Idle;
		CurrentHand = null;
		m_CardsInHand.Clear();
	}

	#endregion

	#region Fields

	private readonly List<Card> m_CardsInHand = new List<Card>();

	#endregion

	#region Private

	private void Play(Pose _Pose, BlackjackBaseDealerAnimator.HandDescriptor _Hand, Action _OnFinish)
	{
		CurrentPose = _Pose;
		CurrentHand = _Hand;
		if (_OnFinish != null)
			_OnFinish();
	}

	#endregion
}
