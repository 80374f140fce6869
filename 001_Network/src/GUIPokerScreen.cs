/*
 * Base for the poker table screen: Instantiate creates the HD or SD subclass and calls its
 * abstract three-argument Create with the group's rect. The two-argument Create stores the table
 * and subscribes to combination updates and collection events, which DoDestroy unsubscribes.
 * Collection events end in the abstract CollectionButtonNotify, and combination updates drive the
 * highlight label.
 */
using UnityEngine;

public abstract class GUIPokerScreen : UINode
{
    protected PokerBase Table { get; private set; }
    public UINode Chat { get; protected set; }
    protected UIButton ScreenshotButton { get; set; }
    protected UILabel m_HighlightLabel;



    public UINode CollectionButton { get; protected set; }


    public static GUIPokerScreen Instantiate(UINode _Group, PokerBase _Table, bool _CreateControls = true)
    {
        GUIPokerScreen Screen = null;
        if (AppConfig.IS_HD)
        {
            Screen = UITools.CreateObject<GUIPokerScreenHD>(_Group, "GUIPokerScreen");
        }
        else
        {
            Screen = UITools.CreateObject<GUIPokerScreenSD>(_Group, "GUIPokerScreen");
        }
        Screen.Create(_Group.RectInLCS, _Table, _CreateControls);
        return Screen;
    }

    public void Create(Rect _Rect, PokerBase _Table)
    {
        Create(_Rect);

        // A null table is logged and nothing is subscribed, leaving Table unset.
        if (_Table.IsNULL())
        {
            Print.LogError("_Table shouldn't be null!");
            return;
        }
        Table = _Table;
        Table.CombinationUpdated += OnCombinationUpdated;
        EventSink.CollectionUpdated += OnCollectionUpdate;
        CollectionManager.instance.OnUpdateCollection += OnCollectionStateUpdated;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Table.CombinationUpdated -= OnCombinationUpdated;
        EventSink.CollectionUpdated -= OnCollectionUpdate;
        CollectionManager.instance.OnUpdateCollection -= OnCollectionStateUpdated;
    }

    protected void ShowBlockDialog()
    {
        UIDialogChatBlock.Instantiate(false, Table);
    }

    protected void TakeScreenshot()
    {
        // The multiview lock button is hidden during the capture only when multiview is on and the
        // button exists and is visible.
        var lockButtonWasVisible = Account.instance.EnableMultiview && MultiviewManager.instance.LockButton.IsNotNULL() && MultiviewManager.instance.LockButton.Visible;
        if (lockButtonWasVisible)
        {
            MultiviewManager.instance.LockButton.Visible = false;
        }

        // The capture receives the screenshot button's center and, as its area, this table's
        // bucket rect when CurrentSlot is 0 or the whole multiview rect otherwise.
        ScreenshotManager.instance.TakeScreenshot((_Screenshot) =>
        {
            // The lock button is restored whether or not a screenshot came back.
            if (_Screenshot != null)
            {
                // The dialog opens only if this screen still exists when the capture returns.
                if (this.IsNotNULL())
                {
                    UIDialogScreenshot.Instantiate(_Screenshot);
                }
            }

            // Restored only when this call hid it and multiview is still on with a lock button
            // present.
            if (lockButtonWasVisible && Account.instance.EnableMultiview && MultiviewManager.instance.LockButton.IsNotNULL())
            {
                MultiviewManager.instance.LockButton.Visible = lockButtonWasVisible;
            }
        }, new Vector2(ScreenshotButton.Rect.center.x, ScreenshotButton.Rect.center.y),
            (int)MultiviewManager.instance.CurrentSlot == 0 ? MultiviewManager.instance.GetBucketRect(Table) : MultiviewManager.instance.Rect);
    }

    /// <summary>
    /// Collection changes flagged as state updates notify with true, while plain collection events
    /// from OnCollectionUpdate notify with false.
    /// </summary>
    private void OnCollectionStateUpdated(Collection _Collection, bool _StateUpdated)
    {
        if (_StateUpdated)
        {
            CollectionButtonNotify(true);
        }
    }

    private void OnCollectionUpdate(CollectionUpdatedEventArgs _Args)
    {
        CollectionButtonNotify(false);
    }

    public abstract void Create(Rect _Rect, PokerBase _Table, bool _CreateControls);
    public abstract void OpenChat(string _Text);
    protected abstract void CollectionButtonNotify(bool _StateUpdated);

    /// <summary>
    /// Hides the label at game end, shows the highlighted combination's index for any combination
    /// except None and HighCard, and hides it otherwise; nothing happens while the table or label
    /// is missing.
    /// </summary>
    protected void OnCombinationUpdated()
    {
        if (Table.IsNotNULL() && m_HighlightLabel.IsNotNULL())
        {
            if (Table.GameEndedPhase)
            {
                m_HighlightLabel.gameObject.SetActive(false);
            }
            else if (Table.HighlightedCardCombination != CardCombination.None
                     && Table.HighlightedCardCombination != CardCombination.HighCard)
            {
                m_HighlightLabel.Text = Table.GetHighlightedCardCombinationIndex()
                                             .ToString();
                m_HighlightLabel.gameObject.SetActive(true);
            }
            else
            {
                m_HighlightLabel.gameObject.SetActive(false);
            }
        }
    }
}
