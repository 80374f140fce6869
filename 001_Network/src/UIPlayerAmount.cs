/*
 * Label showing a player's Amount, polled every frame in Update. The text is reformatted through
 * the caller's converter only when the value changes. Compact and Full are ready-made converters
 * to pass in.
 */
using System;
using UnityEngine;


public class UIPlayerAmount : UINode
{
    private PlayerInfo m_Player;
    private double m_Amount;
    private Func<double, string> m_Convert;

    private UIText m_Label;


    public static UIPlayerAmount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert)
    {
        UIPlayerAmount instance = UITools.CreateObject<UIPlayerAmount>(_Group, _ID);
        instance.Create(_Rect, _Profile, _Style, _Convert);

        return instance;
    }

    private void Update()
    {
        // m_Label is set last in Create, so nothing runs before the player and converter are in
        // place.
        if (IsNotNULL(m_Label) && m_Player.Amount != m_Amount)
        {
            m_Amount = m_Player.Amount;
            m_Label.Text = m_Convert(m_Amount);
        }
    }

	public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert)
    {
        Create(_Rect);

        m_Player = _Profile;
        m_Convert = _Convert;
        m_Amount = m_Player.Amount;

        m_Label = UIText.Create(this, "nick", RectInLCS, m_Convert(m_Amount), _Style);
    }

    public static string Compact(double _Amount)
    {
        return Utility.ToDisplayCurrencyString(_Amount, true, false, false, true);
    }

    public static string Full(double _Amount)
    {
        // Standard "C" currency format using Utility.CurrencyFormatInfo.
        return _Amount.ToString("C", Utility.CurrencyFormatInfo);
    }
}
