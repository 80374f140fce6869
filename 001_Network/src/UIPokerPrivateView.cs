/*
 * Builds the lobby button that opens a private poker table, sized from its sprite and restyled
 * when the lobby controller's pro mode has changed between enables.
 */
using UnityEngine;

public class UIPokerPrivateView : UIBasePrivateView
{
	UIButton		m_Button;
	UILobbyController m_Controller;
	bool m_IsPro;

	public override bool LinkToList { get { return false; } }

	public static UIPokerPrivateView Create(UINode _List, string _ID, System.Action _Action, UILobbyController _Controller)
	{
		var ret = UITools.CreateObject<UIPokerPrivateView>(_List, _ID);
		ret.Create(_Action, _Controller);
		return ret;
	}
	
	private void Create(System.Action _Action, UILobbyController _Controller)
	{
		m_Controller = _Controller;
		m_IsPro = m_Controller.IsPro;
		UIStyle style = GetStyle();
		
		// Height is 73 in HD and 92 otherwise, and width keeps the sprite's aspect: a 200 by 100
		// sprite at height 92 gives width 184; non-HD screens wider than 1050 add 100.
		float h = AppConfig.IS_HD? 73: 92;
		float w = h * style.SpriteSize.width / style.SpriteSize.height;

		base.Create(new Rect(0, 0, w + (!AppConfig.IS_HD && UICamera.width > 1050? 100: 0), h));
		m_Button = UIButton.Create(this, "private_table", RectInLCS, string.Empty, style, _Action, UIButtonHoverModificator.DarkeningEffect);
	}

	UIStyle GetStyle()
	{
		return UIRender.GetStyle(!m_IsPro ? "lobby_table_new_poker" : "lobby_table_new_poker_pro");
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		// The cached pro flag means the style is swapped only when it actually changed.
		if(m_Controller != null && m_IsPro != m_Controller.IsPro)
		{
			m_IsPro = m_Controller.IsPro;
			m_Button.Style = GetStyle();
		}
	}

}
