using System;
using UnityEngine;

/// <summary>
/// The content of the social login reward dialog (UIDialogSocialLoginReward): the chips the server
/// gives for a first login with the social network (SEEFACEBOOKREGBONUS) and the login button,
/// which runs the dialog's action (counts the click and closes) and starts the social login
/// (LoginManager.SocialLogin); the lobby is reopened when it succeeds.
/// </summary>
public class UISocialLoginRewardContent : UINode
{
	#region Constants

	private const float BUTTON_WIDTH = 360f;
	private const float BUTTON_HEIGHT = 64f;

	#endregion

	#region Fields

	private Action m_LoginClicked;
	private long m_Bonus;

	#endregion

	#region Create

	public static UISocialLoginRewardContent Create(UINode _Group, string _ID, Rect _Rect, Action _LoginClicked, long _Bonus)
	{
		UISocialLoginRewardContent node = UITools.CreateObject<UISocialLoginRewardContent>(_Group, _ID);
		node.Create(_Rect, _LoginClicked, _Bonus);
		return node;
	}

	private void Create(Rect _Rect, Action _LoginClicked, long _Bonus)
	{
		base.Create(_Rect);
		m_LoginClicked = _LoginClicked;
		m_Bonus = _Bonus;

		Rect r = RectInLCS;
		UIText.Create(this, "title", new Rect(r.x, r.y + 10f, r.width, 50f), Language.Get("SOCIAL_LOGIN_REWARD_TITLE"), UIRender.GetStyle("notification_title_highlight"));
		UIImage.Create(this, "chips", new Rect(r.center.x - 80f, r.y + 70f, 160f, 160f), UIRender.GetStyle("social_login_reward_chips"));
		UIText.Create(this, "bonus", new Rect(r.x, r.y + 235f, r.width, 50f), ((double)m_Bonus).ToDisplayCurrencyString(), UIRender.GetStyle("notification_title"));
		UIText.Create(this, "text", new Rect(r.x + 20f, r.y + 285f, r.width - 40f, 50f), Language.Get("SOCIAL_LOGIN_REWARD_TEXT"), UIRender.GetStyle("notification_text"));
		UIButton.Create(this, "button_login", new Rect(r.center.x - BUTTON_WIDTH / 2f, r.yMax - BUTTON_HEIGHT - 10f, BUTTON_WIDTH, BUTTON_HEIGHT), true, false, false,
			Language.Get("SOCIAL_LOGIN_REWARD_BUTTON"), UIContentButton.ButtonType.Positive.ToStyle(), OnLogin);
	}

	#endregion

	#region Properties

	/// <summary>The chips the login gives.</summary>
	public long Bonus { get { return m_Bonus; } }

	#endregion

	#region Private

	private void OnLogin()
	{
		if (m_LoginClicked != null)
			m_LoginClicked();
		LoginManager.Instance.SocialLogin().OnSuccess(() => MenuMain.Instantiate());
	}

	#endregion
}
