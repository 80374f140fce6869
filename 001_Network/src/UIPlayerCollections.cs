/*
 * Shows the player's card collection as a dialog whose view follows the collection through
 * collecting, collected, building on a timer, built and claimed. CollectionManager pushes each
 * change to OnCollectionUpdate, which maps the collection state to a dialog event and runs the
 * matching cell of a state-by-event table. From the None state every event builds the whole view
 * for that state, while later cells animate a single step forward. CreateView lays out the top
 * cards, flag, card grid, timer and a bottom region whose button and text come from per-state
 * StateView entries. Every event other than Claim reaches ProcessEvent only through
 * OnCollectionUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI node that owns the collection dialog; it has to be built through the static Create so that
/// the close callback, the event table and the collection subscription are set up together.
/// </summary>
public class UIPlayerCollections : UINode
{
    /// <summary>
    /// Rows of m_StateEventProcessor, in this order: ProcessEvent casts the value to an int index,
    /// so reordering or inserting a member shifts every row of the table.
    /// </summary>
    private enum DialogState
    {
        None,
        Collecting,
        Collected,
        Building,
        Built,
        Claimed,
    }

    /// <summary>
    /// Columns of m_StateEventProcessor; the member order is the column index, so it has to match
    /// the five entries in each table row.
    /// </summary>
    private enum DialogEvent
    {
        StartCollecting,
        Collected,
        StartBuilding,
        EndBuilding,
        Claim
    }

    /// <summary>
    /// Bottom-region setup for one CollectionState. ButtonText and Description are functions run
    /// each time the view is shown, so text such as the skip cost comes from the collection current
    /// at that moment; Condition is the button's initial enabled flag and Action may be null.
    /// </summary>
    private class StateView
    {
        public UIStyle ButtonStyle;
        public Func<string> ButtonText;
        public Action Action;
        public Func<string> Description;
        public bool Condition;
    }

    /// <summary>
    /// Current row of the event table; None until the first collection update builds the view,
    /// after which each handler sets it to the state it moved to.
    /// </summary>
    private DialogState m_DialogState = DialogState.None;
    private Collection m_Collection = null;
    private CollectionInfo m_CollectionInfo = null;
    /// <summary>
    /// Six rows by five columns of handlers indexed [DialogState, DialogEvent]; a null cell means
    /// the event is not accepted in that state.
    /// </summary>
    private Action[,] m_StateEventProcessor = null;
    private UINode m_InnerGroup;
    /// <summary>
    /// Last computed remaining build time; GetTimerTimeSpan refreshes it only while the collection
    /// is Building and otherwise returns this stored value, which starts at zero.
    /// </summary>
    private TimeSpan m_BuildingTime = new TimeSpan();
    /// <summary>
    /// Caller-supplied callback, invoked when a failed build reports that the store should be
    /// opened; may be null.
    /// </summary>
    private Action m_Close = null;
    /// <summary>
    /// Top-row cards in enum order with One left out; UpdateTopCards and GetTopCard walk this list,
    /// and GetTopCard falls back to its first entry.
    /// </summary>
    private List<UICollectionTopCard> m_TopCards = null;
    /// <summary>
    /// Set by DoDisable; IsNeedToBeNULL ORs it into the base result.
    /// </summary>
    private bool m_IsDestroyed;

    /// <summary>
    /// Size in pixels of one top card; CreateTopCards uses the width to spread the cards and as
    /// part of each card's step offset.
    /// </summary>
    private int TopCardWidth
    {
        get
        {
            return 69;
        }
    }

    private int TopCardHeight
    {
        get
        {
            return 89;
        }
    }

    // Attributes
    private UIAttributeColor m_FadeAttribute = null;
    /// <summary>
    /// Color attribute on the timer root; FadeTimer lerps its alpha to hide the timer and then
    /// restores it to opaque.
    /// </summary>
    private UIAttributeColor m_FadeTimerAttribute = null;

    // Top Cards
    private UIAnimationClip TopCardsNext
    {
        get
        {
            // Every clip property here looks its clip up by name through UIRender on each read.
            return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(move)");
        }
    }

    private UIAnimationClip TopCardsStartNew
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_start_new");
        }
    }

    private UIAnimationClip TopCardsComplete
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(disappear)");
        }
    }

    // Flag
    private UIAnimationClip FlagStartBuilding
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_flag_clip_01");
        }
    }

    private UIAnimationClip FlagBuilding
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_flag_clip_02_(cards_rotate)");
        }
    }

    private UIAnimationClip FlagBuilt
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_flag_clip_03_(cards_move)");
        }
    }

    private UIAnimationClip FlagClaimed
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_flag_clip_04_(cards_off)");
        }
    }

    private UIAnimationClip FlagStartCollecting
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_flag_clip_05_(show_again)");
        }
    }
        
    // Cards
    private UIAnimationClip CardsStartBuilding
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_card_01");
        }
    }

    private UIAnimationClip CardsStartCollecting
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_card_02");
        }
    }

    // Complete
    private UIAnimationClip CompleteState
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_complete_01_(pulse)");
        }
    }

    private UIAnimationClip CompleteStateEnd
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_complete_01_(pulse)_complete");
        }
    }

    private UIAnimationClip TopCardsCompleteEnd
    {
        get
        {
            return UIRender.GetAnimation("collection_dialog_anim_top_cards_01_(disappear)_complete");
        }
    }
    
    // Elements
    private UICollectionCards m_CardsView = null;
    /// <summary>
    /// All three animators are recreated by every CreateView call; the transition handlers queue,
    /// play or sample clips on them.
    /// </summary>
    private UIAnimator m_TopCardAnimator = null;
    private UIAnimator m_CardAnimator = null;
    private UIAnimator m_FlagAnimator = null;
    private UILoader m_Loader = null;

    // Timer
    private UINode m_TimerRoot = null;
    /// <summary>
    /// Counter and days label both live under m_TimerRoot; ToggleTimer(true) shows exactly one of
    /// them, chosen by whether more than two days remain.
    /// </summary>
    private UITimer m_TimeCounter = null;
    private UILabel m_DaysCounter = null;
    
    // Flag
    private UICollectionFlagNew m_Flag = null;

    // State
    private Dictionary<CollectionState, StateView> m_StateViews = null;

    // Bottom elements
    private UINode m_BottomRegion = null;
    private UIButton m_Button = null;
    private UIText m_Text = null;
    /// <summary>
    /// Handle of the running bottom-region fade, kept so UpdateBottomRegion can stop it before
    /// starting another; the coroutine clears it when it finishes.
    /// </summary>
    private IEnumerator m_FadeBottomRegionAnimation = null;

    /// <summary>
    /// Creates the node with UITools and runs the private setup; the dialog shows only its frame
    /// and loader until the first collection update arrives.
    /// </summary>
    public static UIPlayerCollections Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        var uiPlayerCollections = UITools.CreateObject<UIPlayerCollections>(_Group, _ID);
        uiPlayerCollections.Create(_Rect, _Close);
        return uiPlayerCollections;
    }

    private void Create(Rect _Rect, Action _Close)
    {
        Create(_Rect);
        m_Close = _Close;

        // Without account info the method stops here: no inner group, event table or subscription
        // is created, so the dialog never reacts to collection updates.
        if (Account.instance.Info == null)
        {
            return;
        }

        // Inner rect
        UIUtils.CreateInnerFrame(this, RectInLCS, _FrameRect =>
        {
            // Inner Group
            m_InnerGroup = UINode.Create(this, "root", _FrameRect);

            // Loader
            m_Loader = UILoader.Create(this, "loader", _FrameRect, string.Empty);
        });

        // State and event processor
        m_StateEventProcessor = new Action[,]
        {
            // INIT -> Create view for the current state
            {CreateCollecting, CreateCollected, CreateBuilding, CreateBuilt, CreateCompleted},
            
            // Collecting -> Flag Back
            {null, OnCollected, null, null, null},
            
            // Collected -> Start Build -> Show Flag
            {null, null, StartBuild, null, null},
            
            // Building -> Building End  -> Show Slider Timer
            {null, null, null, OnBuilt, null},
            
            // Claim -> Show Next Cards
            {null, null, null, null, OnClaim},
            
            // New collection with the same type
            {StartCollecting, null, null, null, null}
        };

        // Starting in None makes the first update, whatever its state, land in the row that builds
        // the full view.
        m_DialogState = DialogState.None;

        // Subscribed after the table is built, since OnCollectionUpdate indexes it; DoDestroy
        // removes the handler.
        CollectionManager.instance.OnUpdateCollection += OnCollectionUpdate;
    }

    /// <summary>
    /// Rebuilds the whole dialog body for m_Collection: it clears m_InnerGroup, drops the loader,
    /// then creates top cards, flag, cards, timer and bottom region, leaving the cards view and
    /// timer hidden for the calling builder to reveal.
    /// </summary>
    private void CreateView()
    {
        m_InnerGroup.RemoveAllNodes();

        if (m_Loader.IsNotNULL())
        {
            m_Loader.Remove();
        }

        // Inner rect
        var rectInLCS = m_InnerGroup.RectInLCS;

        // Offset to 0
        Rect frameRect = new Rect(rectInLCS.x + 6f, rectInLCS.y + (rectInLCS.height - 242f) * 0.5f + 4f, rectInLCS.width - 12f, 242f);

        // Top Cards
        CreateTopCards(m_InnerGroup, new Rect(rectInLCS.x + 8f, rectInLCS.y + (frameRect.y - rectInLCS.y - 98f) * 0.5f + 6f, rectInLCS.width - 16f - 2f, 98f));

        // Card background
        UIUtils.CreateInnerFrame(m_InnerGroup, frameRect, _InnerFrameRect =>
        {
            // The rect handed to the frame callback replaces the 242-pixel band computed above, so
            // the background and everything below use the frame's inner area.
            frameRect = _InnerFrameRect;
        });
        UIImage.Create(m_InnerGroup, "background", frameRect, UIRender.GetStyle("blank_image")).Color = new Color(1f, 1f, 1f, 0.25f);

        // Inner group
        float originalWidth = frameRect.width;
        // Content is laid out for at least 954 units and then scaled to fit: a frame 800 wide
        // gives width 954 and itemsScale about 0.839, while a frame 1200 wide keeps width 1200 and
        // scale 1.
        float width = Mathf.Max(954f, originalWidth);
        float itemsScale = Mathf.Clamp01(originalWidth / width);

        // The y offset moves the node down by half the height lost to scaling, keeping the scaled
        // content vertically centred in the frame.
        UINode innerNode = UINode.Create(m_InnerGroup, "innerNode", new Rect(
            frameRect.x, frameRect.y + frameRect.height * (1f - itemsScale) * 0.5f, width, frameRect.height));

        // Side margin of the flag area, floored at -30: at width 954 the raw value 954 - 1038 =
        // -84 becomes -30, so the flag animator starts at x -30 and is 1014 wide; at width 1200
        // the margin is 162 and the flag area 876 wide.
        float armasAreaMinWidth = Mathf.Max(-30, width - 610f - 428f);
        float flagWidth = 610f;

        // Flag
        m_FlagAnimator = UIAnimator.Create(innerNode, "animator_flag", new Rect(
            armasAreaMinWidth, (innerNode.RectInLCS.height - 230f) * 0.5f - 6, innerNode.RectInLCS.width - armasAreaMinWidth * 2f, 230f));

        // A Claimed collection gets no flag here; CreateCompleted fills the flag animator with the
        // completed decks instead.
        if (m_Collection.State != CollectionState.Claimed)
        {
            OnFlagUpdate();
        }

        // Cards
        float maxCardsX = innerNode.RectInLCS.width - 416f - 6f;
        // The 416-wide cards block goes halfway between minCardsX and maxCardsX but never past
        // maxCardsX: at width 954 those are 536 and 532, the midpoint is 534, so x ends at 532.
        float minCardsX = armasAreaMinWidth + flagWidth - 44f;

        m_CardAnimator = UIAnimator.Create(innerNode, "animator_cards", new Rect(
            Mathf.Min(maxCardsX, minCardsX + (innerNode.RectInLCS.width - 6f - (armasAreaMinWidth + flagWidth - 44f) - 416f) * 0.5f), 0f, 416f, innerNode.RectInLCS.height));

        // Timer
        {
            // Node
            m_TimerRoot = UINode.Create(m_CardAnimator, "anim_timer_root", m_CardAnimator.RectInLCS);
            // The timer gets its own color attribute so FadeTimer can fade it independently of the
            // bottom region.
            m_TimerRoot.EnableAttribute(m_FadeTimerAttribute = new UIAttributeColor(m_TimerRoot));

            // Time expired
            UIText.Create(m_TimerRoot, "anim_timer_text", new Rect(
                m_TimerRoot.RectInLCS.x, m_TimerRoot.RectInLCS.y + 34f, m_TimerRoot.RectInLCS.width, 42f),
                Language.Get("COLLECTION_TIME_EXPIRED").ToUpperInvariant(), UIRender.GetStyle("collection_time_expired_label"));

            // Days counter
            m_DaysCounter = UILabel.Create(m_TimerRoot, "days_counter", new RectOffset(80, 80, 80, 60).Remove(m_TimerRoot.RectInLCS), string.Empty, UIRender.GetStyle("collection_days_expired_label"));
            // Root, days label and counter all start hidden; ToggleTimer decides which counter to
            // show when a building state is entered.
            m_DaysCounter.gameObject.SetActive(false);

            // Timer
            m_TimeCounter = UITimer.Create(m_TimerRoot, "time_counter", new RectOffset(0, 0, 20, 0).Remove(m_TimerRoot.RectInLCS), 
                new UISize(42f, 88f), GetTimerTimeSpan, true);
            m_TimeCounter.gameObject.SetActive(false);
            m_TimerRoot.gameObject.SetActive(false);
        }

        // The cards view starts hidden; CreateCollecting and CreateCollected switch it on.
        m_CardsView = UICollectionCards.Create(m_CardAnimator, "anim_cards", m_CardAnimator.RectInLCS, m_Collection);
        m_CardsView.gameObject.SetActive(false);
        innerNode.transform.localScale = new Vector3(itemsScale, itemsScale, 1f);

        // Builds the StateView table once per dialog; later CreateView calls reuse it.
        SettingStateViews();

        m_BottomRegion = UINode.Create(m_InnerGroup, "bottom_area", new Rect(
            rectInLCS.x + 6f, frameRect.yMax + 4, rectInLCS.width - 12f, rectInLCS.yMax - frameRect.yMax - 8f));

        // The fade attribute is recreated with the bottom region, so FadeBottomRegionAnimation
        // always drives the current node.
        m_BottomRegion.EnableAttribute(m_FadeAttribute = new UIAttributeColor(m_BottomRegion));

        // A rebuilt view shows its bottom region directly, without the fade used for step
        // transitions.
        UpdateBottomRegion(m_Collection.State, true);
        // Logs the collection state each time the whole view is rebuilt.
        LogCollectionState();
    }

    #region Timer
    /// <summary>
    /// Remaining build time in milliseconds: with BuildTime 3,600,000 and progress 600,000 this
    /// returns 50 minutes. Outside Building, or before a collection is known, it returns the last
    /// stored value.
    /// </summary>
    private TimeSpan GetTimerTimeSpan()
    {
        if (m_CollectionInfo != null && m_Collection != null && m_Collection.State == CollectionState.Building)
        {
            m_BuildingTime = TimeSpan.FromMilliseconds(m_CollectionInfo.BuildTime - m_Collection.GetProgress());
        }

        return m_BuildingTime;
    }
    #endregion

    #region Top Cards
    /// <summary>
    /// Lays out one card per CardValue except One, left to right in enum order. The gap (width -
    /// n*69)/(n-1) puts the first card on the left edge and the last on the right edge; for
    /// example, 4 cards in a rect 300 wide give (300 - 276)/3 = 8.
    /// </summary>
    private void CreateTopCards(UINode _Group, Rect _Rect)
    {
        m_TopCardAnimator = UIAnimator.Create(_Group, "animator_top_cards", _Rect);
        m_TopCardAnimator.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        Array values = Enum.GetValues(typeof(CardValue));
        // One is skipped in the loop, so the card count is one less than the number of enum
        // values.
        int itemLength = values.Length - 1;

        float spaceLeft = (m_TopCardAnimator.RectInLCS.width - itemLength * TopCardWidth) / (itemLength - 1);
        float currentX = m_TopCardAnimator.RectInLCS.x;
        bool foundActive = false;

        m_TopCards = new List<UICollectionTopCard>();

        foreach (CardValue value in values)
        {
            if (value == CardValue.One)
            {
                continue;
            }

            // Cards below the current value show as Collected, the current one as Active and
            // higher ones as Inactive.
            int compare = value.CompareTo(m_CollectionInfo.Value);

            UICollectionTopCard.TopCardState state = compare > 0 ? UICollectionTopCard.TopCardState.Inactive : (compare < 0 ? UICollectionTopCard.TopCardState.Collected : UICollectionTopCard.TopCardState.Active);
            // foundActive carries over from the previous iteration, so the card right after the
            // active one is marked next; when the current value is Ace, Two is marked next
            // instead, wrapping back to the start of the row.
            bool isNext = foundActive || (m_CollectionInfo.Value == CardValue.Ace && value == CardValue.Two);

            // Active and next cards get fixed names, the others a name built from the value's
            // short name; the last argument is the step of one slot, card width plus gap.
            m_TopCards.Add(UICollectionTopCard.Create(m_TopCardAnimator, state == UICollectionTopCard.TopCardState.Active ? "anim_card_active" : (isNext ? "anim_card_next" : "anim_card" + value.GetShortName()),
                new Rect(Mathf.Floor(currentX), m_TopCardAnimator.RectInLCS.y, TopCardWidth, TopCardHeight), m_CollectionInfo.Type, value, state, isNext, new Vector2(TopCardWidth + spaceLeft, 0)));

            foundActive = m_CollectionInfo.Value == value;
            currentX += TopCardWidth + spaceLeft;
        }

        // Congratulation text sits over the top-card area but starts hidden.
        UINode textRegion = UINode.Create(m_TopCardAnimator, "anim_complete_text", m_TopCardAnimator.RectInLCS);
        textRegion.gameObject.SetActive(false);

        UIText.Create(textRegion, "text_title", new Rect(
            textRegion.RectInLCS.x, textRegion.RectInLCS.y + 10f, textRegion.RectInLCS.width, 32f), 
            Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(), UIRender.GetStyle("collection_congrat_title"));

        UIText.Create(textRegion, "text_title", new Rect(
            textRegion.RectInLCS.x, textRegion.RectInLCS.y + 50f, textRegion.RectInLCS.width, 32f), 
            GetCollectionCompletedText(m_CollectionInfo.Type).ToUpperInvariant(), UIRender.GetStyle("collection_congrat_text"));
    }

    /// <summary>
    /// Maps the three collection types to their completion text and returns an empty string for any
    /// other type.
    /// </summary>
    private string GetCollectionCompletedText(CollectionType _Type)
    {
        switch (_Type)
        {
            case CollectionType.Bronze:
                return Language.Get("COLLECTION_COMPLETED_BRONZE");

            case CollectionType.Silver:
                return Language.Get("COLLECTION_COMPLETED_SILVER");

            case CollectionType.Gold:
                return Language.Get("COLLECTION_COMPLETED_GOLD");
        }

        return string.Empty;
    }
    #endregion

    #region Flag
    /// <summary>
    /// Refreshes the existing flag in place; does nothing if no flag exists, as in a view built for
    /// a Claimed collection.
    /// </summary>
    private void OnFlagStateUpdate(Collection _Collection)
    {
        if (m_Flag.IsNotNULL())
        {
            m_Flag.UpdateState(_Collection);
        }
    }

    /// <summary>
    /// Replaces the flag with a fresh one built from the current m_Collection.
    /// </summary>
    private void OnFlagUpdate()
    {
        if (m_Flag.IsNotNULL())
        {
            m_Flag.Remove();
        }

        m_Flag = UICollectionFlagNew.Create(m_FlagAnimator, "anim_flag_Node", m_FlagAnimator.RectInLCS, m_Collection);
    }

    /// <summary>
    /// Aims the flag at the top card for _Value: the world-space offset between them is divided by
    /// the flag's lossy scale to give the flag's local units, so a 100-unit offset under a 0.5
    /// scale becomes 200.
    /// </summary>
    private void SetFlagTarget(CardValue _Value)
    {
        Vector3 localPosition = (GetTopCard(_Value).transform.position - m_Flag.transform.position);
        m_Flag.SetTarget(new Vector2(localPosition.x / m_Flag.transform.lossyScale.x, localPosition.y / m_Flag.transform.lossyScale.y));
    }

    #endregion

    #region Cards

    /// <summary>
    /// Replaces the cards view with one built from the current m_Collection.
    /// </summary>
    private void OnCardsUpdate()
    {
        if (m_CardsView.IsNotNULL())
        {
            m_CardsView.Remove();
        }

        m_CardsView = UICollectionCards.Create(m_CardAnimator, "anim_cards", m_CardAnimator.RectInLCS, m_Collection);
    }

    #endregion
    
    #region Timer
    /// <summary>
    /// Waits one second, fades the timer out over _FadeInTime, hides it, and then resets the alpha
    /// to opaque so the next ToggleTimer(true) shows it fully visible.
    /// </summary>
    private IEnumerator FadeTimer(float _FadeInTime)
    {
        yield return new WaitForSeconds(1f);
        yield return Coroutines.AttributeColorLerp(m_FadeTimerAttribute, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), _FadeInTime);
        ToggleTimer(false);
        m_FadeTimerAttribute.Value = new Color(1, 1, 1, 1);
    }
    #endregion

    #region Bottom Region

    /// <summary>
    /// Disables the button, fades the region out, swaps its content while invisible, waits, then
    /// fades back in; with the 0.5 s values from UpdateBottomRegion the change takes about 1.5 s.
    /// The new button takes its Condition from the StateView, which is how input comes back.
    /// </summary>
    private IEnumerator FadeBottomRegionAnimation(CollectionState _State, float _FadeInTime, float _FadeOutTime, float _WaitTime)
    {
        if (m_Button.IsNotNULL())
        {
            m_Button.Condition = false;
        }

        yield return Coroutines.AttributeColorLerp(m_FadeAttribute, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), _FadeInTime);
        UpdateStateView(_State);
        yield return new WaitForSeconds(_WaitTime);
        yield return Coroutines.AttributeColorLerp(m_FadeAttribute, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), _FadeOutTime);
        m_FadeBottomRegionAnimation = null;
    }

    // Update visible state
    private void UpdateStateView(CollectionState _State)
    {
        // States with no StateView, such as Claimed, get an empty bottom region.
        if (!m_StateViews.ContainsKey(_State))
        {
            m_BottomRegion.RemoveAllNodes();
            return;
        }

        StateView stateView = m_StateViews[_State];
        // Only one button exists at a time; the old one is removed before the new one is built.
        if (m_Button.IsNotNULL())
        {
            m_Button.Remove();
        }

        Vector2 size = new Vector2(236f, 52f);
        // Right-aligned with a 16-pixel margin and vertically centred, the offset truncated to
        // whole pixels: a region 80 high gives (80 - 52) * 0.5 = 14.
        m_Button = UIButton.Create(m_BottomRegion, "button", new Rect(
            m_BottomRegion.RectInLCS.xMax - size .x - 16, m_BottomRegion.RectInLCS.y + (int)((m_BottomRegion.RectInLCS.height - size.y) * 0.5f), size.x, size.y), true, false, false, 
            stateView.ButtonText != null ? stateView.ButtonText() : string.Empty, stateView.ButtonStyle, stateView.Action, UIButtonHoverModificator.AppearingEffect);
        m_Button.Condition = stateView.Condition;

        if (stateView.Description != null)
        {
            // Icon and text are created once and afterwards only the text changes; the text leaves
            // 48 pixels on the left for the icon and 260 on the right for the 236-wide button and
            // its margin.
            if (m_Text.IsNULL())
            {
                // Info icon
                UIImage.Create(m_BottomRegion, "info_icon", new Rect(10, (m_BottomRegion.RectInLCS.height - 38) / 2, 38, 38), UIRender.GetStyle("help_icon"));

                // Info text
                m_Text = UIText.Create(m_BottomRegion, "info", new RectOffset(48, 260, 0, 0).Remove(m_BottomRegion.RectInLCS), 
                    string.Empty, UIRender.GetStyle("collection_collecting_text"));
            }

            m_Text.Text = stateView.Description();
        }
    }

    // Configuration each state 
    private void SettingStateViews()
    {
        // Setting current slater regions
        if (m_StateViews != null)
        {
            // Built once per dialog; the lambdas capture this and read m_Collection when called,
            // so they follow later updates.
            return;
        }

        m_StateViews = new Dictionary<CollectionState, StateView>();

        // COLLECTING
        m_StateViews.Add(CollectionState.Collecting, new StateView
        {
            ButtonStyle = UIContentButton.ButtonType.DisabledRadial.ToStyle(),
            ButtonText = () =>
            {
                // Collecting shows a disabled button with no action.
                return Language.Get("COLLECTION_BUTTON_COLLECT").ToUpperInvariant();
            },
            Description = () =>
            {
                return Language.Get("COLLECTION_COLLECTING_INFO").ToUpperInvariant();
            },
            Action = null,
            Condition = false
        });

        // NEW COLLETION

        m_StateViews.Add(CollectionState.Collected, new StateView
        {
            ButtonStyle = UIContentButton.ButtonType.PositiveRadial.ToStyle(),
            ButtonText = () =>
            {
                return Language.Get("COLLECTION_BUTTON_COLLECT").ToUpperInvariant();
            },
            Description = () =>
            {
                return Language.Get("COLLECTION_COLLECTED_INFO").ToUpperInvariant();
            },
            Action = () =>
            {
                // The button is disabled while the request is pending, so repeated taps cannot
                // send a second request.
                if (m_Button.IsNotNULL())
                {
                    m_Button.Condition = false;
                }

                // The callback passed here only logs a failure and re-enables the button.
                CollectionManager.instance.CreateCollection(() =>
                {
                    // The dialog may have been removed while the request was pending; the callback
                    // then does nothing.
                    if (this.IsNULL())
                    {
                        return;
                    }

                    Print.LogError("Failed to create collection");

                    if (m_Button.IsNotNULL())
                    {
                        m_Button.Condition = true;
                    }
                });
            },
            Condition = true
        });

        // BUILD

        m_StateViews.Add(CollectionState.Building, new StateView
        {
            ButtonStyle = UIContentButton.ButtonType.AttentionRadial.ToStyle(),
            ButtonText = () =>
            {
                // Button and description show the skip cost in compact form, read from the
                // collection each time the view is shown.
                return Utility.StringFormat(Language.Get("COLLECTION_BUTTON_BOOSTER"), Utility.CashToCompactString(m_Collection.SkipCost)).ToUpperInvariant();
            },
            Description = () =>
            {
                return Utility.StringFormat(Language.Get("COLLECTION_BUILDING_INFO"), Utility.CashToCompactString(m_Collection.SkipCost)).ToUpperInvariant();
            },
            Action = () =>
            {
                if (m_Button.IsNotNULL())
                {
                    m_Button.Condition = false;
                }

                CollectionManager.instance.BuildCollection(_OpenStore =>
                {
                    if (this.IsNULL())
                    {
                        return;
                    }

                    Print.LogError("Failed to build collection");

                    // When the failure asks for the store, the dialog is closed through the
                    // caller's callback before the button is re-enabled.
                    if (_OpenStore && m_Close != null)
                    {
                        m_Close();
                    }
                    
                    if (m_Button.IsNotNULL())
                    {
                        m_Button.Condition = true;
                    }
                });
            },
            Condition = true
        });

        // BUILD END

        m_StateViews.Add(CollectionState.Built, new StateView
        {
            ButtonStyle = UIContentButton.ButtonType.PositiveRadial.ToStyle(),
            ButtonText = () =>
            {
                return Utility.StringFormat(Language.Get("DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD")).ToUpperInvariant();
            },
            Description = () =>
            {
                return Language.Get("COLLECTION_BUILT_INFO").ToUpperInvariant();
            },
            Action = () =>
            {
                if (m_Button.IsNotNULL())
                {
                    m_Button.Condition = false;
                }

                // Claim has separate success and failure callbacks; success drives the Claim event
                // directly.
                CollectionManager.instance.ClaimReward(() =>
                {
                    if (this.IsNULL())
                    {
                        return;
                    }

                    ProcessEvent(DialogEvent.Claim);
                }, () =>
                {
                    if (this.IsNULL())
                    {
                        return;
                    }

                    Print.LogError("Failed to claim reward for collection");

                    if (m_Button.IsNotNULL())
                    {
                        m_Button.Condition = true;
                    }
                });
            },
            Condition = true
        });
    }
    #endregion

    #region Listeners
    /// <summary>
    /// Routes a reward-claimed notification to the Claim event.
    /// </summary>
    private void OnRewardClaimedSuccess()
    {
        ProcessEvent(DialogEvent.Claim);
    }

    private void UpdateBottomRegion(CollectionState _State, bool _Instant = false)
    {
        // Stopping the running fade first keeps two fades from driving the same attribute at once.
        if (m_FadeBottomRegionAnimation != null)
        {
            StopCoroutine(m_FadeBottomRegionAnimation);
        }

        if (_Instant)
        {
            UpdateStateView(_State);
        }
        else
        {
            // The handle is stored as the coroutine starts so a later call can stop it.
            StartCoroutine(m_FadeBottomRegionAnimation = FadeBottomRegionAnimation(_State, 0.5f, 0.5f, 0.5f));
        }
    }

    private void OnTopCardUpdate()
    {
        // Reads m_CollectionInfo when called, so from a delayed animation callback it reflects the
        // latest collection.
        UpdateTopCards(m_CollectionInfo.Type, m_CollectionInfo.Value);
    }

    /// <summary>
    /// Stores the new collection and its info before dispatching, so the handler reached by
    /// ProcessEvent already sees them. Each CollectionState maps to one event; whether it is
    /// accepted depends on the dialog state, e.g. Building while the dialog is Collected runs
    /// StartBuild.
    /// </summary>
    private void OnCollectionUpdate(Collection _Collection, bool _StateUpdated)
    {
        m_Collection = _Collection;
        m_CollectionInfo = CollectionManager.instance.GetCollectionInfo(m_Collection.TypeID);

        switch (m_Collection.State)
        {
            case CollectionState.Collecting:
                ProcessEvent(DialogEvent.StartCollecting);
                break;

            case CollectionState.Collected:
                ProcessEvent(DialogEvent.Collected);
                break;

            case CollectionState.Building:
                ProcessEvent(DialogEvent.StartBuilding);
                break;

            case CollectionState.Built:
                ProcessEvent(DialogEvent.EndBuilding);
                break;

            case CollectionState.Claimed:
                ProcessEvent(DialogEvent.Claim);
                break;
        }
    }
    #endregion

    #region Card Values
    /// <summary>
    /// Updates top cards view
    /// </summary>
    /// <param name="_Type">Collection type</param>
    /// <param name="_Value">Card value</param>
    private void UpdateTopCards(CollectionType _Type, CardValue _Value)
    {
        // Same comparison as CreateTopCards: below _Value Collected, equal Active, above Inactive.
        foreach (var topCard in m_TopCards)
        {
            int compare = topCard.Value.CompareTo(_Value);
            UICollectionTopCard.TopCardState state = compare > 0 ? UICollectionTopCard.TopCardState.Inactive : (compare < 0 ? UICollectionTopCard.TopCardState.Collected : UICollectionTopCard.TopCardState.Active);
            topCard.SetState(_Type, state);
        }
    }

    /// <summary>
    /// Gets top card by value
    /// </summary>
    /// <param name="_Value">Card value</param>
    /// <returns>Top card</returns>
    private UICollectionTopCard GetTopCard(CardValue _Value)
    {
        // Linear search; if no card has _Value, as for One, which is never in the list, the first
        // card is returned, so the list must not be empty.
        foreach (var topCard in m_TopCards)
        {
            if (topCard.Value == _Value)
            {
                return topCard;
            }
        }

        return m_TopCards[0];
    }
    #endregion

    #region Completed
    /// <summary>
    /// Places the Bronze, Silver and Gold decks across the flag area inset by 90 on each side; the
    /// leftover width is split into two gaps, so the decks sit at the left edge, centre and right
    /// edge. An area 900 wide gives (900 - 720) / 2 = 90 between decks.
    /// </summary>
    private void CreateCompletedView(CollectionType _Completed)
    {
        UINode completedNode = UINode.Create(m_FlagAnimator, "root", new RectOffset(90, 90, 0, 0).Remove(m_FlagAnimator.RectInLCS));
        UISize cardElementSize = new UISize(240f, 240f);
        float space = (completedNode.Rect.width - cardElementSize.width * 3) / 2f;

        Rect innerRect = new Rect(completedNode.RectInLCS.x, completedNode.RectInLCS.y + (completedNode.RectInLCS.height - cardElementSize.height) * 0.5f, cardElementSize.width, cardElementSize.height);

        CollectionType[] collectionValues = { CollectionType.Bronze, CollectionType.Silver, CollectionType.Gold };
        for (int i = 0; i < collectionValues.Length; i++)
        {
            // The completed type's deck gets the active name; the last argument is true for types
            // ordered below it, so completing Silver sets it for Bronze only.
            UICollectionDeck.Create(completedNode, _Completed == collectionValues[i] ? "completed_root_active" : "completed_root", innerRect, collectionValues[i], CardValue.Ace, _Completed > collectionValues[i]);
            innerRect.x += cardElementSize.width + space;
        }

        // Created hidden; nothing in this method shows it.
        completedNode.gameObject.SetActive(false);
    }
    #endregion

    #region View update
    /// <summary>
    /// Runs the table cell for the current state and event; the handler sets m_DialogState itself,
    /// and an unaccepted event only logs an error and leaves the state as it is. For example state
    /// Built (4) with event Claim (4) runs OnClaim.
    /// </summary>
    private void ProcessEvent(DialogEvent _Event)
    {
        if (m_StateEventProcessor[(int)m_DialogState, (int)_Event] != null)
        {
            m_StateEventProcessor[(int)m_DialogState, (int)_Event]();
        }
        else
        {
            Print.LogError("Invalid event: " + _Event.ToString() + " for state: " + m_DialogState);
        }
    }

    /// <summary>
    /// The builders in the None row set the state and rebuild everything; the two collecting
    /// builders then reveal the card grid.
    /// </summary>
    private void CreateCollecting()
    {
        m_DialogState = DialogState.Collecting;

        CreateView();
        m_CardsView.gameObject.SetActive(true);
    }

    private void CreateCollected()
    {
        m_DialogState = DialogState.Collected;

        CreateView();
        m_CardsView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Building shows the timer at once and queues the building flag clip without the start clip
    /// that StartBuild plays first.
    /// </summary>
    private void CreateBuilding()
    {
        m_DialogState = DialogState.Building;

        CreateView();
        ToggleTimer(true);

        m_FlagAnimator.PlayQueued(FlagBuilding);
    }

    private void CreateBuilt()
    {
        m_DialogState = DialogState.Built;

        CreateView();

        // Samples the last frame of the built clip so the flag appears in its final pose without
        // playing the transition.
        var clip = FlagBuilt;
        if (clip != null)
        {
            m_FlagAnimator.Sample(clip, clip.Lenght);
        }
    }

    /// <summary>
    /// Builds the claimed view and jumps the top-card and flag animators to the end of their
    /// completion clips, so the finished state appears at once.
    /// </summary>
    private void CreateCompleted()
    {
        m_DialogState = DialogState.Claimed;

        CreateView();

        // Complete view
        CreateCompletedView(m_CollectionInfo.Type);

        // Top Cards
        var topCardClip = TopCardsCompleteEnd;
        m_TopCardAnimator.Sample(topCardClip, topCardClip.Lenght);

        // Flag
        var flagClip = CompleteStateEnd;
        m_FlagAnimator.Sample(flagClip, flagClip.Lenght);
    }

    /// <summary>
    /// Transition handlers move one step with animation instead of rebuilding: here the bottom
    /// region fades to the Collected view and the existing flag is refreshed.
    /// </summary>
    private void OnCollected()
    {
        m_DialogState = DialogState.Collected;

        UpdateBottomRegion(CollectionState.Collected);
        OnFlagStateUpdate(m_Collection);
    }

    private void StartBuild()
    {
        m_DialogState = DialogState.Building;

        UpdateBottomRegion(CollectionState.Building);
        ToggleTimer(true);

        // The collection is captured now so the flag callback uses this update's data even if
        // m_Collection is replaced before the clip ends.
        Collection collection = m_Collection;

        // Flag
        m_FlagAnimator.PlayQueued(FlagStartBuilding, () => OnFlagStateUpdate(collection));
        // Queued after the start clip, so the building clip follows it.
        m_FlagAnimator.PlayQueued(FlagBuilding);

        // Cards
        m_CardAnimator.Play(CardsStartBuilding);
    }

    /// <summary>
    /// The bottom region fades to Built, and the timer stays visible about one second before
    /// FadeTimer hides it over 0.5 s.
    /// </summary>
    private void OnBuilt()
    {
        m_DialogState = DialogState.Built;

        UpdateBottomRegion(CollectionState.Built);

        // Flag
        m_FlagAnimator.PlayQueued(FlagBuilt);

        StartCoroutine(FadeTimer(0.5f));
    }

    /// <summary>
    /// Reached from Claimed when a new collection starts. Everything else waits for the show-again
    /// flag clip; its callback reads m_CollectionInfo, which OnCollectionUpdate has already set to
    /// the new collection.
    /// </summary>
    private void StartCollecting()
    {
        m_DialogState = DialogState.Collecting;

        UpdateBottomRegion(CollectionState.Collecting);

        // Flag
        m_FlagAnimator.PlayQueued(FlagStartCollecting, () =>
        {
            m_FlagAnimator.Alpha = 1f;
            OnFlagUpdate();
            
            // Top cards
            if (m_CollectionInfo.Value != CardValue.Two)
            {
                m_TopCardAnimator.PlayQueued(TopCardsNext, null, OnTopCardUpdate);
            }
            else
            {
                m_TopCardAnimator.PlayQueued(TopCardsStartNew, null, OnTopCardUpdate);
            }

            // Cards
            m_CardAnimator.Play(CardsStartCollecting, OnCardsUpdate);
        });
    }

    /// <summary>
    /// Value and type are copied first because the callbacks run later, when m_CollectionInfo may
    /// already belong to the next collection.
    /// </summary>
    private void OnClaim()
    {
        m_DialogState = DialogState.Claimed;
        UpdateBottomRegion(CollectionState.Claimed);

        CardValue value = m_CollectionInfo.Value;
        CollectionType type = m_CollectionInfo.Type;
        
        m_FlagAnimator.PlayQueued(FlagClaimed, () =>
        {
            SetFlagTarget(value);
        }, () =>
        {
            // Ace is the last card: the flag is hidden and the top row plays a completion clip,
            // the end variant for Gold.
            if (value == CardValue.Ace)
            {
                m_Flag.gameObject.SetActive(false);

                if (type == CollectionType.Gold)
                {
                    m_TopCardAnimator.Play(TopCardsCompleteEnd);
                }
                else
                {
                    m_TopCardAnimator.Play(TopCardsComplete);
                }
            }
        });

        // After an Ace a pulse clip is queued and the completed decks are built for the claimed
        // type; Gold uses the end variant of the pulse.
        if (value == CardValue.Ace)
        {
            var completedType = m_CollectionInfo.Type;

            m_FlagAnimator.PlayQueued(type == CollectionType.Gold ? CompleteStateEnd : CompleteState, () =>
            {
                CreateCompletedView(completedType);
            });
        }
    }
    #endregion

    #region Timer
    /// <summary>
    /// The XOR checks call SetActive only when the active flag actually changes. When turned on,
    /// more than two days left shows the days label instead of the counter: 50 hours is 2.08 days
    /// and shows 2 days, while exactly 48 hours is not over 2 and shows the counter.
    /// </summary>
    private void ToggleTimer(bool _Value)
    {
        if (m_TimerRoot.gameObject.activeSelf ^ _Value)
        {
            m_TimerRoot.gameObject.SetActive(_Value);
        }

        if (_Value)
        {
            TimeSpan span = GetTimerTimeSpan();
            bool isDays = span.TotalDays > 2d;

            if (isDays)
            {
                m_DaysCounter.Text = Language.Format("COLLECTION_DAYS_EXPIRED", span.Days).ToUpperInvariant();
            }

            if (m_DaysCounter.gameObject.activeSelf ^ (isDays))
            {
                m_DaysCounter.gameObject.SetActive(isDays);
            }

            if (m_TimeCounter.gameObject.activeSelf ^ !isDays)
            {
                m_TimeCounter.gameObject.SetActive(!isDays);
            }
        }
    }
    #endregion

    #region StatisticManager
    /// <summary>
    /// Sends the remaining build time in milliseconds, which is zero or the last stored value
    /// outside Building, with the type id and reward.
    /// </summary>
    private void LogCollectionState()
    {
        StatisticManager.LogCollectionState(Account.instance.Info, GetTimerTimeSpan().TotalMilliseconds, m_Collection.TypeID, m_CollectionInfo.Reward);
    }
    #endregion
    
    /// <summary>
    /// Also reports true once DoDisable has set m_IsDestroyed.
    /// </summary>
    public override bool IsNeedToBeNULL()
    {
        return base.IsNeedToBeNULL() || m_IsDestroyed;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Removes the handler added in Create; removing a handler that was never added, as after
        // the early return, leaves the event unchanged.
        CollectionManager.instance.OnUpdateCollection -= OnCollectionUpdate;
    }

    /// <summary>
    /// Disabling tears the dialog down: running coroutines stop so no fade touches removed nodes,
    /// the node is removed with zero delay, and the destroyed flag is set.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        StopAllCoroutines();
        Remove(0f);

        m_IsDestroyed = true;
    }
}
