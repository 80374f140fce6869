/*
 * Plays a two-phase animation that collects matching player and board cards. Copies of the shown
 * matching cards are moved from a pool of four onto the card positions and sent toward a centred
 * row, while the originals are hidden. When the first animation ends, the copies fly toward a
 * button and the pool is reset. A black overlay fades in and out alongside.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICardCollectionAnimator : UINode
{
    private PokerEventBased m_Poker;


    private UIAnimator m_Animator;
    private UIBlackScreen m_BlackScreen;

    /// <summary>
    /// A fixed pool of four reusable card copies made in Create; at most four cards can be
    /// collected at once.
    /// </summary>
    private List<UICollectionTableCard> m_Cards = new List<UICollectionTableCard>();

    public static UICardCollectionAnimator Create(UINode _Group, string _ID, Rect _Rect, PokerEventBased _Poker)
    {
        var node = UITools.CreateObject<UICardCollectionAnimator>(_Group, _ID);
        node.Create(_Rect, _Poker);
        return node;
    }

    public void ResetCards()
    {
        // Deactivates and renames every copy so each collection starts from a clean pool.
        for (var i = 0; i < m_Cards.Count; i++)
        {
            m_Cards[i].Reset();
            m_Cards[i].gameObject.SetActive(false);
            m_Cards[i].name = "not_animating";
        }
    }

    public void PlayCollectCards(List<CardInfo> _Cards, UINode _Button)
    {
        m_Poker.Log("PlayCollectCards");
        ResetCards();
        var playerView = m_Poker.PlayersAnimator.GetPlayerView(Account.instance.ID);
        if (playerView.IsNULL())
        {
            return;
        }

        List<UICollectionTableCard> animating = new List<UICollectionTableCard>();


        // Limits the collected cards to the pool size; with six cards requested, only four are
        // placed.
        var maxCards = Mathf.Min(_Cards.Count, m_Cards.Count); 

        // Computes the row slots for the collected cards, one per card in the order they are
        // picked.
        var positions = GetPositions(maxCards, new UISize(84, 112), 26);

        int count = 0;

        //inverting oder to have higher rating cards on top of others
        for (var pi = 0; pi < playerView.PlayerCards.Count; pi++)
        {
            // Player cards are walked from last to first so higher-rated cards end up on top.
            var playerCard = playerView.PlayerCards[playerView.PlayerCards.Count - pi -1];

            if (playerCard.State == UIPokerCard.CardState.Shown && _Cards.Contains(playerCard.Card))
            {
                if (count >= maxCards)
                {
                    Print.LogError("PlayCollectCards error: invalid cards collection. Cards count shouldn't be more than 4.");
                    break;
                }
                // Player cards take copies from the end of the pool and board cards from the
                // start, so the two kinds use different copies.
                var card = m_Cards[m_Cards.Count - count - 1];
                card.Rect = playerCard.Rect;
                card.name = "card_" + (playerView.PlayerCards.Count - pi -1 + 5);
                card.transform.position = new Vector3(playerCard.transform.position.x, playerCard.transform.position.y, card.transform.position.z);
                card.gameObject.SetActive(true);
                card.SetCard(playerCard.Card);
                // Target holds the offset from the copy's current local position to its row slot,
                // not an absolute position.
                card.Target = positions[count] - (Vector2)card.transform.localPosition;
                animating.Add(card);
                count++;
            }
        }
        var boardCardNumber = 0;
        for (var bi = 0; bi < m_Poker.BoardCards.Cards.Count; bi++)
        {
            var boardCard = m_Poker.BoardCards.Cards[bi];
            if (boardCard.State == UIPokerCard.CardState.Shown && _Cards.Contains(boardCard.Card))
            {
                if (count >= maxCards)
                {
                    Print.LogError("PlayCollectCards error: invalid cards collection. Cards count shouldn't be more than 4.");
                    break;
                }
                var card = m_Cards[boardCardNumber++];
                card.Rect = boardCard.Rect;
                card.name = "card_" + bi;
                card.transform.position = new Vector3(boardCard.transform.position.x, boardCard.transform.position.y, card.transform.position.z);
                card.gameObject.SetActive(true);
                card.SetCard(boardCard.Card);
                card.Target = positions[count] - (Vector2)card.transform.localPosition;
                animating.Add(card);
                count++;
            }
        }

        // The originals are hidden only after the copies are placed over them, so the cards stay
        // visible throughout.
        m_Poker.BoardCards.DeleteCardsImmediate(_Cards);
        playerView.HidePlayerCards(_Cards);
        var animation = UIRender.GetAnimation("animator_collections_anim_01");

        // The second phase is chained to the end of the first, with the same copies and button.
        m_Animator.Play(animation, null, delegate
            {
                StartCardsDisapearAnimation(animating, _Button);
            });

        // The overlay fades in over the first animation's length, holds for 0.9 seconds, then
        // fades out over 0.2 seconds.
        StartCoroutine(FadeBackground(animation.Lenght, 0.9f, 0.2f));
    }

    private void Create(Rect _Rect, PokerEventBased _Poker)
    {
        base.Create(_Rect);
        m_Poker = _Poker;
        m_Animator = UIAnimator.Create( this, "animator_collections", RectInLCS);
        m_BlackScreen = UIBlackScreen.Create(m_Animator, "black_screen", new Rect(Rect.width / 2, Rect.height / 2, Rect.width, Rect.height));
        // The overlay covers the whole camera viewport, centred on the animator.
        m_BlackScreen.RectInLCS = new Rect(-UICamera.viewPort.width / 2, - UICamera.viewPort.height /2, UICamera.viewPort.width, UICamera.viewPort.height);
        m_BlackScreen.IgnoreEvents = true;
        m_BlackScreen.Alpha = 0f;
        // Counter-scales the overlay by the parent's x scale so it keeps its viewport size.
        m_BlackScreen.transform.localScale = new Vector3(1f/ transform.lossyScale.x, 1f/ transform.lossyScale.x, 1f);
        for (var i = 0; i < 4; i++)
        {
            m_Cards.Add(UICollectionTableCard.Create(m_Animator, "card_" + i, new Rect(0, 0, 84, 112)));
        }
        ResetCards();
    }


    private IEnumerator FadeBackground(float _FadeInTime, float _Delay, float _FadeOutTime)
    {
        yield return StartCoroutine(SmoothAction(delegate(float time)
            {
                // Alpha rises smoothly from 0 to 0.7 as time reaches the fade-in length.
                m_BlackScreen.Alpha = Mathf.SmoothStep(0f, 0.7f, time/_FadeInTime);
            }, _FadeInTime));

        yield return new WaitForSeconds(_Delay);

        yield return StartCoroutine(SmoothAction(delegate(float time)
            {
                m_BlackScreen.Alpha = Mathf.SmoothStep(0.7f, 0f, time/_FadeOutTime);
            }, _FadeOutTime));
    }

    private IEnumerator SmoothAction(System.Action<float> _UpdateAction, float _duration)
    {
        float time = 0;

        while (time < _duration)
        {
            _UpdateAction(time);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        // A final call with the full duration makes the last frame land exactly on the end value.
        _UpdateAction(_duration);
    }

    private void StartCardsDisapearAnimation(List<UICollectionTableCard> _Cards, UINode _Button)
    {
        for (var i = 0; i < _Cards.Count; i++)
        {
            var newPos = _Cards[i].Rect.position + _Cards[i].Target;
            _Cards[i].name = "card_" + i;
            _Cards[i].Rect = new Rect(newPos.x, newPos.y, _Cards[i].Rect.width, _Cards[i].Rect.height);
            _Cards[i].ResetMoveRoot();
            // Each copy is aimed at the button's centre, measured from its own position, or does
            // not move when no button is given.
            var target = _Button.IsNotNULL() ? (Vector2)(_Button.transform.position + new Vector3(_Button.Rect.width/2, _Button.Rect.height/2) - _Cards[i].transform.position) : Vector2.zero;
            // Divides by the copy's world scale so the offset is in its local units.
            _Cards[i].Target = new Vector2(target.x / _Cards[i].transform.lossyScale.x, target.y / _Cards[i].transform.lossyScale.y);
        }
        m_Animator.Play(UIRender.GetAnimation("animator_collections_anim_02"), null, ResetCards);
    }

    List<Vector2> GetPositions(int _Count, UISize _RectSize, float _Offset)
    {
        // For 3 cards 84 wide with a 26 gap, the row is 3 * 84 + 2 * 26 = 304 wide; the slots then
        // sit at centre - 110, centre and centre + 110.
        float width = _RectSize.width * _Count + _Offset * (_Count - 1);

        float startPos = RectInLCS.center.x - width * 0.5f + _RectSize.width / 2;

        var positions = new List<Vector2>();

        for (var i = 0; i < _Count; i++)
        {
            // Every slot is 38 units below the node's centre.
            positions.Add(new Vector2(startPos, RectInLCS.center.y - 38));
            startPos += _RectSize.width + _Offset;
        }

        return positions;
    }
}
