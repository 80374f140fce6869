/*
 * Draws one roulette player in the landscape layout. It adds a confirmation overlay shown once the
 * player's bets are confirmed, and a winner animation, on top of GUIPlayerViewLandscape.
 * Instantiate creates the component and builds it with a left orientation. CreateView adds the
 * overlay, UpdateView toggles it, and EnableWinnerEffect runs the winner frame.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/PlayerViewLandscapeRoulette")]
public class GUIPlayerViewLandscapeRoulette : GUIPlayerViewLandscape
{
  private UINode m_ConfirmView;

    private UINode m_ConfirmIcon;

    private UIWinnerFrame m_Winner;

    private Roulette m_Table;

    public override Table Table
    {
        get
        {
            return this.m_Table;
        }
        // Only a Roulette or null is stored. Any other table type is logged as an error and the
        // previous table is kept.
        protected set
        {
            Roulette roulette = value as Roulette;
            if (roulette == null && value != null)
                Print.LogError("GUIPlayerViewLandscapeRoulette.Table should be of type Roulette!");
            else
                this.m_Table = roulette;
        }
    }

    private Rect ConfirmMsgRect
    {
        get
        {
            Rect rectinLcs = this.m_PlayerView.RectInLCS;
            Rect avatarRect = this.AvatarRect;
            // The bottom third of the player view, to the right of the avatar. For a view 90 high
            // with an avatar ending at x 40 and a width of 200, the result is (40, 60, 160, 30).
            return new Rect(avatarRect.xMax, 2f * rectinLcs.height / 3f, rectinLcs.width - avatarRect.xMax, rectinLcs.height / 3f);
        }
    }

    protected override float GiftViewOffs
    {
        get
        {
            return this.ViewRect.center.y;
        }
    }

    public static GUIPlayerViewLandscapeRoulette Instantiate(UINode _Group, Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer)
    {
        GUIPlayerViewLandscapeRoulette playerViewLandscapeRoulette = UITools.CreateObject<GUIPlayerViewLandscapeRoulette>(_Group, "PlayerViewLandscapeRoulette");
        playerViewLandscapeRoulette.Create(_Rect, _Table, _Player, _ShowOwnPlayer, PlayerViewOrientation.Left);
        return playerViewLandscapeRoulette;
    }

    protected override void CreateView()
    {
        base.CreateView();
        Rect viewRect = this.ViewRect;
        // The zero-sized node only groups the icon, background and label, so that UpdateView can
        // show or hide them together.
        this.m_ConfirmView = UINode.Create(this.m_PlayerView, "confirm", new Rect(0.0f, 0.0f, 0.0f, 0.0f), false);
        UIStyle style = !AppConfig.IS_HD ? UIRender.GetStyle("player_confirm_ready_icon") : UIRender.GetStyle("player_confirm_ready_icon_hd");
        // Centres the icon on the right edge of the view rect, at its vertical middle.
        Rect rect = new Rect(viewRect.x - style.SpriteSize.width / 2f + viewRect.width, viewRect.center.y - style.SpriteSize.height / 2f, style.SpriteSize.width, style.SpriteSize.height);
        this.m_ConfirmIcon = UIImage.Create(this.m_ConfirmView, "icon", rect, style, false);
        UIStyle uiStyle = UIRender.GetStyle("opponent_ready_bg_hd");
        Rect confirmMsgRect = this.ConfirmMsgRect;
        UIImage.Create(this.m_ConfirmView, "bg", uiStyle.Padding.Remove(confirmMsgRect), uiStyle, false);
        UIText.Create(this.m_ConfirmView, "label", confirmMsgRect, Language.Get("GAME_OPPONENT_IS_READY"), UIRender.GetStyle("game_opponent_name"), false, new int?());
        this.m_Winner = UIWinnerFrame.Create(this.m_WinnerFrame, "winner_effect", this.m_WinnerFrame.RectInLCS, true);
    }

    protected override void UpdateView()
    {
        base.UpdateView();
        if (this.m_ConfirmView == null)
            return;
        // Requires Player to be a PlayerRoulette, because the direct cast throws for any other
        // type.
        this.m_ConfirmView.gameObject.SetActive(((PlayerRoulette) this.Player).BetsConfirmed);
    }

    protected override void OnScaleChanged()
    {
        base.OnScaleChanged();
        this.UnscaleNode(this.m_ConfirmIcon);
    }

    public override void EnableWinnerEffect(string _Text = null, float _ShowTime = -1f)
    {
        this.Winner = true;
        // Winner stays true until the animation calls back the lambda, which clears it.
        this.m_Winner.StartAnimation(this, this.m_WinnerFrame, () => this.Winner = false, _Text, _ShowTime);
    }
}
