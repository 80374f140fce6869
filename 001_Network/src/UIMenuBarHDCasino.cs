/*
 * Casino variant of the HD menu bar, with no padding or title style. CreateTitle centers a clock,
 * a connection indicator and a battery indicator in the top row. It also adds a roulette title,
 * shown only when the current game is roulette, and creates the game selector.
 */
using UnityEngine;

public class UIMenuBarHDCasino : UIMenuBarHD
{
    protected override float Padding
    {
        get { return 0f; }
    }

    protected override UIStyle TitleStyle
    {
        get { return null; }
    }

    protected override Rect GameSelectorRect
    {
        get
        {
            float width = 270f;
            // This is a 270-wide box centered horizontally. For example, GeneralRect (0,0,400,60)
            // gives x 65, y 16 and height 34.
            return new Rect((GeneralRect.center.x - width / 2f), GeneralRect.y + 16f, width, GeneralRect.height - 26f);
        }
    }

    private UINode m_RouletteTitle;

    public override void ShowTitle(bool _Show)
    {
        if (m_RouletteTitle.IsNotNULL())
        {
            m_RouletteTitle.gameObject.SetActive(_Show && Account.instance.CurrentGame == GameID.ROULETTE);
        }
    }

    protected override void CreateTitle()
    {
        UIStyle style = UIRender.GetStyle("indicator_clock_hd");
        // The time 23:59:59 is formatted so the measured width covers two-digit hour and minute
        // fields in the current short time pattern.
        string s = new System.DateTime(9999, 12, 31, 23, 59, 59).ToString(CultureManager.ShortTimePattern);
        float width = style.CalcScreenWidth(s);
        Vector2 origin = new Vector2((GeneralRect.width - width)  * 0.5f, GeneralRect.y + 1f);
        Rect timerRect = new Rect(origin.x, origin.y, width, 12f);
        // For example, origin.x 170 with width 60 puts the connection indicator at x 130 and the
        // battery at x 242.
        Rect connectionRect = new Rect(origin.x - 24 - 16, origin.y + 4f, 24f, 4f);
        Rect chargeRect = new Rect(origin.x + width + 12f, origin.y + 2f, 16f, 8f);
        UITimeIndicator.Create(this, "indicator_clock", timerRect, style);
        UISignalIndicator.Create(this, "indicator_connection", connectionRect);
        UIChargeIndicator.Create(this, "indicator_battery", chargeRect);

        UIStyle titleStyle = UIRender.GetStyle("roulettist_title_hd");
        UISize titleSize = titleStyle.SpriteSize;
        m_RouletteTitle = UIButton.Create(this, "game_title", new Rect(GeneralRect.x + (GeneralRect.width - titleSize.width) / 2f, origin.y + 12f, titleSize.width, GeneralRect.height - (origin.y + 12f)), string.Empty, titleStyle);
        m_RouletteTitle.gameObject.SetActive(false);

        CreateGameSelector();
    }
}
