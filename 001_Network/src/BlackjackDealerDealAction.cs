/*
 * Deals one card from the shoe into a dealer hand and animates it into its slot. Start takes a
 * card from the animator, adds it to the hand and places it at the shoe, then queues a shoe
 * animation on the card. When that animation ends, OnFbxFinish builds an arcing move clip to the
 * card's slot and queues it on the card. Update stays idle until OnFbxFinish sets m_StartTime; it
 * then shifts the earlier cards and pops. In instant mode Start pops at once, and the earlier
 * cards are shifted in the move's finish callback instead.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class BlackjackDealerDealAction : BlackjackAction
{
    private const float ANIMATION_LENGTH = 0.2f;
	public const float CARD_MOVE_ANIMATION_LENGTH = 0.15f;

    private bool m_Instant;
	private Card m_Card;
    private CardInfo m_CardInfo;
    private Blackjack m_BJ;

    private float m_StartTime;
    private List<Card> m_Cards;

	private BlackjackBaseDealerAnimator.Hand m_Hand;

    private bool m_StartedMoving;

    private Action m_OnStart;
    private Action m_OnFinish;

    public BlackjackDealerDealAction(Blackjack _BJ, CardInfo _CardInfo, Action _OnStart, Action _OnFinish, bool _Instant, BlackjackBaseDealerAnimator.Hand _Hand)
    {
        m_Instant = _Instant;
        m_BJ = _BJ;
        m_CardInfo = _CardInfo;

		m_Hand = _Hand;

        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
    }


    public override void Start()
    {
        m_Card = m_BJ.DealerAnimator.FetchCard(m_CardInfo);

		// The card is put at the root and parented under it, then moved to the shoe, so it belongs
		// to the hand but starts from the shoe.
		m_Card.transform.position = m_Hand.CardRoot.position;
		m_Card.transform.parent = m_Hand.CardRoot;

		m_Hand.Cards.Add(m_Card);
        // The snapshot fixes the count used for slot indexes. With two cards already in the hand,
        // the new card gets slot 2 of 3.
        m_Cards = new List<Card>(m_Hand.Cards);

        m_Card.transform.position = m_BJ.TableSetup.Shoose.position;
        m_Card.ViewInHand = false;

        BlackjackCardFbxAnimationAction FbxAction = new BlackjackCardFbxAnimationAction(m_Card, null, "Crd_Shoose_Def", m_Instant, OnFbxFinish, null);
        // float.MaxValue plus either offset is still float.MaxValue, so both time checks in Update
        // fail until OnFbxFinish stores a real time.
        m_StartTime = float.MaxValue;

        m_Card.ActionsPool.Add(FbxAction);

        if (m_OnStart != null)
        {
            m_OnStart();
        }

        if(m_Instant)
        {
            Pop();
        }
    }


    public override void Stop()
    {}


    public override void Update()
    {
        // Runs once, 0.05 s after the shoe animation. Every card except the new last one is moved,
        // with the new total count, so the hand re-spaces around it.
        if (!m_Instant && (Time.time >= (m_StartTime + 0.049999997f)) && !m_StartedMoving)
        {
            m_StartedMoving = true;
            BlackjackUnrealDealerAnimator.BeginMoveCards(m_Cards.GetRange(0, m_Cards.Count - 1), CARD_MOVE_ANIMATION_LENGTH, null, m_Instant, m_Hand, m_Cards.Count);
        }

        // This matches the last keyframe time (0.2) of the move clip built in OnFbxFinish.
        if (Time.time >= m_StartTime + ANIMATION_LENGTH)
        {
            Pop();
        }
    }

    public override void Abort()
    {}

    private void OnFbxFinish()
    {
        m_StartTime = Time.time;
    
		// Gives the target pose of the last slot (index Count−1) when the hand holds Count cards.
		Matrix4x4 mm = m_Hand.RoundInterpolateMethod(m_Cards.Count - 1, m_Cards.Count);

		Vector3 pos = mm.GetPosition();
		Quaternion rot = mm.GetRotation();

        // With no card info, the target pose is turned 180° about Z, so the card lands flipped.
        if (m_CardInfo == null)
        {
            rot = rot * Quaternion.Euler(0, 0, 180);
        }

        Action OnMoveFinishLocal = () =>
        {
            m_Card.ViewInHand = true;

            // Instant actions skip the delayed shift in Update, so the earlier cards are re-spaced
            // here once the move ends.
            if (m_Instant)
            {
                BlackjackUnrealDealerAnimator.BeginMoveCards(m_Cards.GetRange(0, m_Cards.Count - 1), CARD_MOVE_ANIMATION_LENGTH, null, m_Instant, m_Hand, m_Cards.Count);
            }

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }            
        };

		mm.SetTRS(pos, rot, mm.GetScale());

        AnimationClip clip;

		Matrix4x4 mmStart = m_Card.transform.GetMatrixLocal();
		mmStart.SetTRS(mmStart.GetPosition(), mmStart.GetRotation() * Quaternion.Euler(0, 0, 1), mmStart.GetScale());

        // The apex sits halfway between the start and target, raised 0.75 up, with half the
        // rotation.
        Matrix4x4 middleMatrix = Matrix4x4.TRS(
            Vector3.Lerp(mmStart.GetPosition(), mm.GetPosition(), 0.5f) + Vector3.up*0.75f,
            Quaternion.Lerp(mmStart.GetRotation(), mm.GetRotation(), 0.5f),
            mm.GetScale()
        );

        // Keyframes in seconds: 0 start; 0.04 35% toward the apex, still at the start rotation;
        // 0.1 apex; 0.16 65% from the apex to the target, at the target rotation; 0.2 target.
        KeyValuePair<float, Matrix4x4>[] frames = {
            new KeyValuePair<float, Matrix4x4>(0f, mmStart),
            new KeyValuePair<float, Matrix4x4>(0.040000003f, Matrix4x4.TRS(Vector3.Lerp(mmStart.GetPosition(), middleMatrix.GetPosition(), 0.35f),  mmStart.GetRotation(), mm.GetScale())),
            new KeyValuePair<float, Matrix4x4>(0.1f, middleMatrix),
            new KeyValuePair<float, Matrix4x4>(0.16f, Matrix4x4.TRS(Vector3.Lerp(middleMatrix.GetPosition(), mm.GetPosition(), 0.65f), mm.GetRotation(), mm.GetScale())),
            new KeyValuePair<float, Matrix4x4>(0.2f, mm),            
        };
        clip = AnimationClipUtil.GetMoveClip(frames, true);

        BlackjackCardMoveAnimationAction move = new BlackjackCardMoveAnimationAction(clip.length, InterpolationSampleAnimation(clip, m_Card.transform), null, OnMoveFinishLocal, m_Instant);
        m_Card.ActionsPool.Add(move);
    }


    /// <summary>
    /// Maps normalized time to clip time. For a 0.2 s clip, _Time 0.5 samples at 0.1 s.
    /// </summary>
    private BlackjackCardMoveAnimationAction.InterpolateMethod InterpolationSampleAnimation(AnimationClip _Clip, Transform _Victim)
    {
        return (float _Time) =>
        {
            _Clip.SampleAnimation(_Victim.gameObject, _Time * _Clip.length);
        };
    }
}
