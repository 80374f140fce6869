/*
 * Profile section that lists the player's top achievements when expanded. UpdateSection clears the
 * group and starts a UITopAchievements load, showing a loader until the callback reports the real
 * height. The callback then resizes the group and relayouts the parent. The section also refreshes
 * whenever AchievementManager reports an update for an account player.
 */
using UnityEngine;


public class UIPlayerAchievementSection : UIPlayerSection
{
    private Table m_Table;

    private bool m_Loading;
    private UILoader m_Loader;

    protected override string SectionName
    {
        get
        {
            return Language.Get("PROFILE_ACHIEVEMENTS");
        }
    }


    protected override void DoEnable()
    {
        base.DoEnable();

        if (AchievementManager.instance != null)
        {
            // Attached only while enabled; DoDisable removes the same handler.
            AchievementManager.instance.OnAchievementsUpdate += OnAchievementsUpdate;
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        if (AchievementManager.instance != null)
        {
            AchievementManager.instance.OnAchievementsUpdate -= OnAchievementsUpdate;
        }
    }

    public static UIPlayerAchievementSection Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, float _Size = 100)
    {
        UIPlayerAchievementSection instance = UITools.CreateObject<UIPlayerAchievementSection>(_Group, _ID);
        instance.Create(_Rect, _Player, _Table);

        return instance;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Table _Table)
    {
        base.Create(_Rect, _Player);
        m_Table = _Table;
    }

    protected override void UpdateSection(bool _Instant, bool _SendPackage = true)
    {
        if (IsNULL(Group))
            return;

        // Because m_Loading is cleared here, every call rebuilds the group and starts a new load.
        if (m_Loading) m_Loading = false;
        Group.RemoveAllNodes();

        float yOffset = 0.0f;

        if (Toggle.Toggled)
        {
            if (!m_Loading)
            {
                m_Loading = true;
                UITopAchievements.Create(Group, "achievements", Group.RectInLCS, Player, delegate(Rect _Rect)
                {
                    // The section may be gone by the time the load finishes.
                    if (IsNULL(this))
                        return;

                    if (IsNotNULL(m_Loader))
                        m_Loader.Remove();

                    m_Loading = false;

                    // Writes the captured yOffset, so the group takes the height UITopAchievements
                    // reports.
                    yOffset = _Rect.height;

                    Group.Rect = new Rect(0.0f, 55.0f, RectInLCS.width, yOffset);

                    ApplyBoundChildRectToSelf();
                    MoveParentIterator(_Instant);

                }, false);
            }

            // True only if the callback has not run yet. In that case a 40-high loader sits 10
            // below the top, and the group is 57 high until the callback resizes it.
            if (m_Loading)
            {
                yOffset += 10.0f;
                m_Loader = UILoader.Create(Group, "loader", new Rect(0.0f, yOffset, RectInLCS.width, 40.0f), string.Empty);
                yOffset += 47.0f;
            }
        }

        Group.Rect = new Rect(0.0f, 55.0f, RectInLCS.width, yOffset);
        ApplyBoundChildRectToSelf();
        MoveParentIterator(_Instant);
    }
	
	protected override void LogProfileEvent()
	{
		StatisticManager.LogUIProfilePageOpen(Player, m_Table,"achievements");
	}

    private void OnAchievementsUpdate()
    {
        if (IsNULL(this))
            return;

        // Updates for players without an account are ignored.
        if (!Player.IsAccount)
            return;

        UpdateSection(false);
    }
}
