/*
 * Sends a list of dealt cards back to the deck. In instant mode each card is cleared and returned
 * to its store at once. Otherwise each card gets a staggered move to a stacked spot at the deck
 * with a random yaw, a wait, then a rotation back to the deck's own rotation. Durations and gaps
 * shrink by DIV from card to card. When the last card's first move finishes, FinishMoveAction
 * groups all cards under a temporary parent and flies it to the deck box. On arrival the cards are
 * returned to their stores and appended to the animator's DeckCards.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackDealerReset : BlackjackAction
{
	public delegate List<Card> GetCardDelegate();
    private const float RESET_DELAY = 0.14f;
    private const float ANIMATION_MOVE_LENGTH = 0.28f;
    private const float ANIMATION_ROTATE_LENGTH = 0.16f;
    private const float DIV = 1.08f;
    private const float CARD_WIDTH = 0.002f;

    private Blackjack m_BJ;
    private float m_StartTime;

    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    private GetCardDelegate m_GetCardsAction;
    private bool m_Instant;

    public BlackjackDealerReset(Blackjack _BJ, GetCardDelegate _GetCardsAction, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
    {
        m_BJ = _BJ;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_GetCardsAction = _GetCardsAction;
        m_Instant = _Instant;
    }


    public override void Start()
	{
        List<Card> cards = m_GetCardsAction();

        if (m_Instant)
        {
            if (m_OnStart != null)
            {
                m_OnStart();
            }

            // Each card loses its info, goes back under its store and is utilized; no animation is
            // queued.
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].Info = null;
                cards[i].transform.parent = cards[i].CardStore.transform;
                cards[i].Utilize();
            }

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
            Pop();
            return;
        }

        if (m_OnStart != null)
        {
            m_OnStart();
        }

        // With nothing to collect, both callbacks fire and the action ends without animation.
        if (cards == null || cards.Count == 0)
        {
			if (m_OnFinish != null)
			{
				m_OnFinish();
			}
            Pop();
            return;
        }

        float startDelay = 0f;
        Vector3 shift = Vector3.zero;

        int cardsQty = cards.Count;

        float animTime = ANIMATION_MOVE_LENGTH;
        float resetDelay = RESET_DELAY;


        float summ = 0f;

        // summ is the sum of the shrinking delays. For 3 cards it is 0.14 + 0.1296 + 0.1200 ≈
        // 0.3897 s.
        for (int i=0; i < cards.Count; ++i)
        {
            summ += resetDelay;
            resetDelay /= DIV;
        }
        resetDelay = RESET_DELAY;

        // startDelay grows by the shrinking delay each card: card 0 starts at 0, card 1 at 0.1296,
        // card 2 at 0.2497.
        foreach (Card c in cards)
        {
            BlackjackCardDelay delay1 = new BlackjackCardDelay(startDelay, false);

			Matrix4x4 m1 = c.transform.GetMatrix();
            Matrix4x4 m2 = new Matrix4x4();
            // The deck target is the deck position plus the stack shift, turned about Y by a
            // random angle from 0 to AnimConfig.Rotate2Deck.
            m2.SetTRS(m_BJ.TableSetup.Deck.position + shift, m_BJ.TableSetup.Deck.rotation * Quaternion.Euler(0, Random.Range(0f, (m_BJ.DealerAnimator as BlackjackUnrealDealerAnimator).AnimConfig.Rotate2Deck), 0) , c.transform.localScale);


			// cardsQty is shared by every card's move1 callback. FinishMoveAction runs only from
			// the callback that brings it to zero, i.e. the last move1 to finish.
			BlackjackCardMoveAnimationAction move1 = new BlackjackCardMoveAnimationAction(animTime,
				BlackjackCardMoveAnimationAction.DefaultInterpolateMethod(
					m1, m2, c.transform),
				null, delegate() { cardsQty--;
									if (cardsQty == 0)
									{
                                        FinishMoveAction(cards);                                        
									} });

			// The wait is summ − startDelay, so delay1 plus delay2 equals summ for every card.
			BlackjackCardDelay delay2 = new BlackjackCardDelay((summ - startDelay), false);

			Matrix4x4 m3 = new Matrix4x4();
			// m3 keeps m2's position but drops the random yaw, so move2 straightens the card on
			// the deck.
			m3.SetTRS(m_BJ.TableSetup.Deck.position + shift, m_BJ.TableSetup.Deck.rotation, c.transform.localScale);


			BlackjackCardMoveAnimationAction move2 = new BlackjackCardMoveAnimationAction(ANIMATION_ROTATE_LENGTH,
				BlackjackCardMoveAnimationAction.DefaultInterpolateMethod(m2, m3, c.transform),
				null, null);

            // Each later card stacks 0.002 higher, and its move time and its next gap both shrink
            // by the factor 1.08.
            shift.y += CARD_WIDTH;
            animTime /= DIV;
            resetDelay /= DIV;
            startDelay += resetDelay;
			

			// The four steps are added to each card's own pool in the order delay, move, wait,
			// rotate.
			c.ActionsPool.Add(delay1);
			c.ActionsPool.Add(move1);
			c.ActionsPool.Add(delay2);
			c.ActionsPool.Add(move2);
        }
    }


    public override void Stop()
    {}


    public override void Update()
    {}

    public override void Abort()
    {}


    /// <summary>
    /// Collects the stacked cards into a temporary object and animates that object, not each card,
    /// to the deck box.
    /// </summary>
    void FinishMoveAction(List<Card> _Cards)
    {
		if (_Cards.Count < 1)
			return;

		GameObject cardsParent = new GameObject("DeckDummy");
		cardsParent.transform.position = _Cards[0].transform.position;
		cardsParent.transform.rotation = _Cards[0].transform.rotation;

        Matrix4x4 m1 = cardsParent.transform.GetMatrix();
        // The start pose is the first card's pose with an extra 1° roll about Z.
        m1 = Matrix4x4.TRS(m1.GetPosition(), m1.GetRotation() * Quaternion.Euler(0, 0, 1), m1.GetScale());

        Matrix4x4 mBox = m_BJ.TableSetup.DeckBox.transform.GetMatrix();
        Vector3 middlePos = Vector3.Lerp(m1.GetPosition(), mBox.GetPosition(), 0.5f);
        // The path peaks halfway to the box, 1 unit above the midpoint, with half the rotation.
        middlePos = new Vector3(middlePos.x, middlePos.y + 1, middlePos.z);

        Matrix4x4 mMiddle = Matrix4x4.TRS(
            middlePos,
            Quaternion.Lerp(m1.GetRotation(), mBox.GetRotation(), 0.5f),
            Vector3.one);

		foreach (Card c in _Cards)
		{
			c.transform.parent = cardsParent.transform;
		}

        KeyValuePair<float, Matrix4x4>[] frames = {
			new KeyValuePair<float, Matrix4x4>(0f, m1),
            new KeyValuePair<float, Matrix4x4>(0.25f, mMiddle),
            new KeyValuePair<float, Matrix4x4>(0.5f, mBox),
        }; 
		AnimationClip clip = AnimationClipUtil.GetMoveClip(frames, false);

		// On arrival each card is cleared, returned to its store and utilized, the list is added
		// to DeckCards, the temporary parent is destroyed, and only then does m_OnFinish run.
		BlackjackCardMoveAnimationAction move = new BlackjackCardMoveAnimationAction(clip.length, InterpolationSampleAnimation(clip, cardsParent.transform), null, delegate()
		{
			foreach (Card c in _Cards)
			{
				c.Info = null;
				c.transform.parent = c.CardStore.transform;
				c.Utilize();
			}
			m_BJ.DealerAnimator.DeckCards.AddRange(_Cards);

			GameObject.DestroyImmediate(cardsParent);
			if (m_OnFinish != null)
			{
				m_OnFinish();
			}

		});

		// The box move is given to Add, and Pop follows straight away; m_OnFinish comes later from
		// the move's callback.
		Add(move);

        Pop();
    }

    private BlackjackCardMoveAnimationAction.InterpolateMethod InterpolationSampleAnimation(AnimationClip _Clip, Transform _Victim)
    {
        return (float _Time) =>
        {
            _Clip.SampleAnimation(_Victim.gameObject, _Time * _Clip.length);
        };
    }
}
