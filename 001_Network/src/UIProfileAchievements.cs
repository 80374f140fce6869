/*
 * Scrollable profile panel that lists the account's top achievements. It is rebuilt after the
 * frame is created, on every enable, and on each AchievementManager OnAchievementsUpdate while
 * enabled. BuildContent clears the content, makes sure a loader exists, and creates
 * UITopAchievements. When that reports its inner rect, the loader is removed and the content
 * height is set to match, so the draggable range fits the list.
 */
using UnityEngine;

public class UIProfileAchievements : UINode
{
    private UINode m_Content;
    private UIDraggable m_Draggable;
    private UILoader m_Loader;

    public static UIProfileAchievements Create(UINode _Group, string _ID, Rect _Rect)
    {
        var _Node = UITools.CreateObject<UIProfileAchievements>(_Group, _ID);
        _Node.Create(_Rect);
        return _Node;
    }

    private void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UIUtils.CreateInnerFrame(this, RectInLCS,
            (_FrameRect) =>
            {
                m_Draggable = UIDraggable.Create(this, "draggablle", _FrameRect, new Vector2(0f, 1f), false);
                m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);

                m_Content = UINode.Create(m_Draggable.Movable, "root", m_Draggable.RectInLCS, false);

                BuildContent();
            }
        );
    }

    /// <summary>
    /// The subscription is only made when the manager exists, and DoDisable removes it the same
    /// way.
    /// </summary>
    protected override void DoEnable()
    {
        base.DoEnable();
        if (AchievementManager.instance != null)
        {
            AchievementManager.instance.OnAchievementsUpdate += OnAchievementsUpdate;
        }
        BuildContent();
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        if (AchievementManager.instance != null)
        {
            AchievementManager.instance.OnAchievementsUpdate -= OnAchievementsUpdate;
        }
    }

    private void BuildContent()
    {
        // Does nothing until the frame callback has created m_Content.
        if (m_Content.IsNULL())
        {
            return;
        }

        m_Content.RemoveAllNodes();

        // A loader is created only if the previous one was removed or never made.
        if (m_Loader.IsNULL())
        {
            m_Loader = UILoader.Create(m_Draggable, "loader", m_Draggable.RectInLCS, string.Empty);
        }

        UITopAchievements.Create(m_Content, "achievements", m_Content.RectInLCS, Account.instance.Info, (_InnerRect) =>
        {
            // The callback can arrive after this node has been destroyed.
            if (this.IsNULL())
            {
                return;
            }

            if (m_Loader.IsNotNULL())
            {
                m_Loader.Remove();
            }

            // Only the height changes, so the drag bounds below are recomputed from the real list
            // height.
            m_Content.RectInLCS = new Rect(m_Content.RectInLCS.x, m_Content.RectInLCS.y, m_Content.RectInLCS.width, _InnerRect.height);
            m_Draggable.Movable.ApplyBoundChildRectToSelf();
        }, false);
    }

    private void OnAchievementsUpdate()
    {
        BuildContent();
    }
}
