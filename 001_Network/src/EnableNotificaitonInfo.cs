/// <summary>
/// Keeps the enable-notifications dialog state for each account: whether the player chose "don't
/// show again", whether they enabled notifications, and how many times the dialog was shown. Each
/// setter writes straight to player prefs under a key that includes Account.instance.ID, then
/// updates the cached field. Init must run once the account ID is known, so the cached values come
/// from that account's keys. The show-permission properties are fixed: the dialog is never shown,
/// and requesting a token after login is always allowed.
/// </summary>
public class EnableNotificaitonInfo
{
	private bool m_DontShow = false;
	private bool m_PlayerEnableNotifications = false;
	private int m_ShowTimes = 0;

    public EnableNotificaitonInfo() { }
    
	private string SHOWN_TIMES_KEY
    { get { return Utility.CombineKey("ENABLE_NOTIFICARIONS_DIALOG_SHOW_TIMES_", Account.instance.ID.ToString()); } }
    
	private string DONT_SHOW_AGAIN_KEY
    { get { return Utility.CombineKey("ENABLE_NOTIFICATIONS_DIALOG_DONT_SHOW_AGAIN_", Account.instance.ID.ToString()); } }
    
	private string PLAYER_ENBLE_NOTIFICATIONS_KEY
    { get { return Utility.CombineKey("ENABLE_NOTIFICATIONS_OK_", Account.instance.ID.ToString()); } }

	public bool DontShowAgain {
		get {
			return m_DontShow;
		}
		set {
			PlayerPrefsController.SetInt(DONT_SHOW_AGAIN_KEY, value ? 1 : 0);
			m_DontShow = value;
		}
	}

	public bool PlayerEnableNotifications {
		get {
			return m_PlayerEnableNotifications;
		}
		set {
			PlayerPrefsController.SetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, value ? 1 : 0);
			m_PlayerEnableNotifications = value;
		}
	}


	public int ShownTimes {
		get {
			return m_ShowTimes;
		}
		set {
			PlayerPrefsController.SetInt(SHOWN_TIMES_KEY, value);
			m_ShowTimes = value;
		}
	}

	private bool CanShow {
		get {			
			return false;
		}
	}
	
    public bool CanShowMainMenu {
		get {
			return false;
		}
	}

	public bool CanShowAfterDailyBonus {
		get {
			return false;
		}
	}

	public bool CanRequestTokenAfterLogin
	{
		get
		{
			return true;
		}
	}

	public void Init ()
	{
		m_DontShow = PlayerPrefsController.GetInt(DONT_SHOW_AGAIN_KEY, 0) == 1;
		m_PlayerEnableNotifications = PlayerPrefsController.GetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, 0) == 1;
		m_ShowTimes = PlayerPrefsController.GetInt(SHOWN_TIMES_KEY, 0);
	}

	public void DialogShown ()
	{
		// The increment goes through the ShownTimes setter, so the new count is saved as well as
		// cached.
		ShownTimes++;
	}
}
