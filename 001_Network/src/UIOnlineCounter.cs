/*
 * Shows a localized online-player count and keeps it current. It subscribes to
 * OnlinePlayersCounter's UpdatePlayersCount event while enabled and unsubscribes when disabled.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/OnlineCounter")]
public class UIOnlineCounter : UINode
{
    UIText m_OnlineCount;

    public static UIOnlineCounter Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style = null)
    {
        UIOnlineCounter result = UITools.CreateObject<UIOnlineCounter>(_Group, _ID);
        result.Create(_Rect, _Style);
        return result;
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        OnlinePlayersCounter.instance.UpdatePlayersCount += OnUpdatePlayersCount;
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        OnlinePlayersCounter.instance.UpdatePlayersCount -= OnUpdatePlayersCount;
    }

    void Create(Rect _Rect, UIStyle _Style)
    {
        Create(_Rect);

        // When no style is passed, falls back to an HD or standard style chosen by
        // AppConfig.IS_HD.
        m_OnlineCount = UIText.Create(this, "player_online_label", RectInLCS, string.Empty, _Style ?? UIRender.GetStyle(AppConfig.IS_HD ? "player_online_label_hd" : "player_online_label"));

        // Seeds the label with the current count rather than waiting for the next event.
        OnUpdatePlayersCount(OnlinePlayersCounter.instance.PlayersCount);
    }

    void OnUpdatePlayersCount(int _Count)
    {
        // The count is formatted with the N specifier and the currency format info.
        m_OnlineCount.Text = Utility.StringFormat(Language.Get("MAIN_PLAYERS_ONLINE"), _Count.ToString("N", Utility.CurrencyFormatInfo));
    }
}
