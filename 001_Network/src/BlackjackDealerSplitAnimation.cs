/*
 * Splits a two-card seed hand into two hands over 0.2 s. Start gives the seed's second card to
 * hand 1 and its first card to hand 2, and reparents each card. It records the cards' start poses
 * and places each new hand's card root, which supplies the end poses. It then clears the seed hand
 * and updates the hand status visibility. Update blends both cards from start to end and pops when
 * the blend reaches 1. InitHandPos must run before the end poses are read.
 */
using UnityEngine;

public class BlackjackDealerSplitAnimation : BlackjackAction
{
    private BlackjackBaseDealerAnimator.Hand m_SeedHand;
    private BlackjackBaseDealerAnimator.Hand m_Hand1;
    private BlackjackBaseDealerAnimator.Hand m_Hand2;

    private float m_StartMoveTime;

    private Vector3 m_Card1StartPos;
    private Vector3 m_Card2StartPos;

    private Vector3 m_Card1EndPos;
    private Vector3 m_Card2EndPos;

    private Quaternion m_Card1StartRot;
    private Quaternion m_Card2StartRot;

    private Quaternion m_Card1EndRot;
    private Quaternion m_Card2EndRot;

	private float m_StartSwitchTime;

    public BlackjackDealerSplitAnimation(BlackjackBaseDealerAnimator.Hand _SeedHand, BlackjackBaseDealerAnimator.Hand _Hand1, BlackjackBaseDealerAnimator.Hand _Hand2)
    {
        m_SeedHand = _SeedHand;

        m_Hand1 = _Hand1;

        m_Hand2 = _Hand2;
    }


    public override void Start()
    {
        // The cards cross over: seed card 1 goes to hand 1, and seed card 0 to hand 2.
        m_Hand1.Cards.Add(m_SeedHand.Cards[1]);

        m_Card1StartRot = m_Hand1.Cards[0].transform.rotation;
        m_Card1StartPos = m_Hand1.Cards[0].transform.position;
		
		m_Hand1.Cards[0].transform.parent = m_Hand1.CardRoot;
 
        m_Hand2.Cards.Add(m_SeedHand.Cards[0]);

        m_Card2StartPos = m_Hand2.Cards[0].transform.position;
        m_Card2StartRot = m_Hand2.Cards[0].transform.rotation;        

		m_Hand2.Cards[0].transform.parent = m_Hand2.CardRoot;

        InitHandPos(m_Hand1);
        InitHandPos(m_Hand2);

        m_Card1EndPos = m_Hand1.CardRoot.transform.position;
        m_Card2EndPos = m_Hand2.CardRoot.transform.position;

        m_Card1EndRot = m_Hand1.CardRoot.transform.rotation;
        m_Card2EndRot = m_Hand2.CardRoot.transform.rotation;

        // The seed hand is cleared only after both cards have been taken from it.
        m_SeedHand.Cards.Clear();
        m_SeedHand.HandStatus.SetVisibility(false, false);

        m_StartMoveTime = Time.time;

        m_Hand1.HandStatus.SetVisibility(true, false);
        m_Hand2.HandStatus.SetVisibility(true, false);
    }


    public override void Stop()
    {}

    public override void Update()
    {
        // Normalized progress over 0.2 s, clamped, so the cards hold their end pose exactly.
        float time = Mathf.Clamp01((Time.time - m_StartMoveTime) / 0.2f);



        m_Hand1.Cards[0].transform.position = Vector3.Lerp(m_Card1StartPos, m_Card1EndPos, time);
        m_Hand1.Cards[0].transform.rotation = Quaternion.Lerp(m_Card1StartRot, m_Card1EndRot, time);

        m_Hand2.Cards[0].transform.position = Vector3.Lerp(m_Card2StartPos, m_Card2EndPos, time);
        m_Hand2.Cards[0].transform.rotation = Quaternion.Lerp(m_Card2StartRot, m_Card2EndRot, time);

        // Clamp01 returns exactly 1 once time is up, so this pops on the first frame at or past
        // 0.2 s.
        if (Mathf.Approximately(1f, time))
        {
            Pop();
        }
    }

    public override void Abort()
    {}

	/// <summary>
	/// The seed's bottom-to-hand-bottom offset, taken in the seed bottom's frame, is applied to the
	/// seed card root's world matrix to place this hand's card root.
	/// </summary>
	private void InitHandPos(BlackjackBaseDealerAnimator.Hand _Hand)
	{
		Matrix4x4 m1 = m_SeedHand.BottomPoint.localToWorldMatrix;
		Matrix4x4 m2 = _Hand.BottomPoint.localToWorldMatrix;
		Matrix4x4 mTransit = m1.inverse*m2;

		 _Hand.CardRoot.FromMatrix4x4(m_SeedHand.CardRoot.localToWorldMatrix*mTransit);
	}
}
