/*
 * Shows a player's level as formatted text and refreshes it when PlayerInfo.Level changes. Update
 * polls the player each frame, and m_Value caches the shown number so the label text is rebuilt
 * only when the level actually changes.
 */
using UnityEngine;

public class UIPlayerLevel : UINode {
	private PlayerInfo m_Player;
	int m_Value;
	private UIText m_Label;
	
	public UIPlayerLevel() {
	}

	public static UIPlayerLevel Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style) {
		var result = UITools.CreateObject<UIPlayerLevel>(_Group, _ID);
		result.Create(_Rect, _Profile, _Style);
		return result;
	}

	private void Update() {
		if (m_Label.IsNotNULL() && m_Player.Level != m_Value) {
			m_Value = m_Player.Level;
			m_Label.Text = Level2String(m_Value);
		}
	}
	
	public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style) {
		Create(_Rect);
		m_Player = _Profile;
		m_Value	 = m_Player.Level;
		m_Label  = UIText.Create(this, "val", RectInLCS, Level2String(m_Value), _Style, false);
	}

	private string Level2String(int _Level) {
		return _Level.ToString("N", Utility.CurrencyFormatInfo);
	}
}
