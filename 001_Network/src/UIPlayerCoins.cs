/*
 * Label showing a player's Gold, polled in Update and rewritten through the caller's converter
 * only when the number changes. Full formats with the "N" number pattern and
 * Utility.CurrencyFormatInfo.
 */
using System;
using UnityEngine;


public class UIPlayerCoins : UINode
{
    private PlayerInfo m_Player;
    private double m_Value;
    private Func<double, string> m_Convert;

    private UIText m_Label;


    public static UIPlayerCoins Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert)
    {
        UIPlayerCoins instance = UITools.CreateObject<UIPlayerCoins>(_Group, _ID);
        instance.Create(_Rect, _Profile, _Style, _Convert);

        return instance;
    }

    private void Update()
    {
        // Compares against the last shown value, so unchanged gold costs no string work each
        // frame.
        if (IsNotNULL(m_Label) && m_Player.Gold != m_Value)
        {
            m_Value = m_Player.Gold;
            m_Label.Text = m_Convert(m_Value);
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, Func<double, string> _Convert)
    {
        Create(_Rect);

        m_Player = _Profile;
        m_Convert = _Convert;
        m_Value = m_Player.Gold;

        m_Label = UIText.Create(this, "val", RectInLCS, m_Convert(m_Value), _Style);
    }

    public static string Full(double _Value)
    {
        return _Value.ToString("N", Utility.CurrencyFormatInfo);
    }
}
