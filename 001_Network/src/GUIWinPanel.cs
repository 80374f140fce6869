/*
 * Shows a fading win banner. Enable fills the label with a localized message holding the payout as
 * currency and plays a win sound, and Disable clears the flag. Update moves a view phase between 0
 * and 1 over ANIM_TIME seconds and uses it as the panel alpha.
 */
using UnityEngine;


public class GUIWinPanel : UINode
{
    static float ANIM_TIME = 0.3f;

    public static GUIWinPanel Create(UINode _Group, string _ID, Rect _Rect)
    {
        GUIWinPanel _GUIWinPanel = UITools.CreateObject<GUIWinPanel>(_Group, _ID);
        _GUIWinPanel.Create(_ID, _Rect);
        return _GUIWinPanel;
    }

    public void Create(string _ID, Rect _Rect)
    {
        base.Create(_Rect);
        m_Label = UILabel.Create(this, "win_label", RectInLCS, string.Empty, UIRender.GetStyle("game_win_panel"));
        Update();
    }

    public void Enable(double _Result)
    {
        m_Enabled = true;
        if(m_Label.IsNotNULL())
        {
            m_Label.Text = Utility.StringFormat(Language.Get("GAME_WIN_LABEL"), _Result.ToString("C", Utility.CurrencyFormatInfo));
        }

        SoundManager.instance.PlaySfx2D("WinHand");
    }

    public void Disable()
    {
        m_Enabled = false;
    }

    void Update()
    {
        // With ANIM_TIME at 0.3 and a 60 fps frame (deltaTime about 0.0167), each frame moves the
        // phase by about 0.056, so a full fade takes about 18 frames; the label is switched off
        // once the phase reaches 0.
        if (!m_Enabled && m_ViewPhase > 0) m_ViewPhase = Mathf.Clamp01(m_ViewPhase - Time.deltaTime / ANIM_TIME);
        else if (m_Enabled && m_ViewPhase < 1) m_ViewPhase = Mathf.Clamp01(m_ViewPhase + Time.deltaTime / ANIM_TIME);

        Color = new Color(1, 1, 1, m_ViewPhase);
        m_Label.gameObject.SetActive(!Mathf.Approximately(m_ViewPhase, 0));
    }

    bool m_Enabled = false;
    float m_ViewPhase = 0;

    UILabel m_Label;
}
