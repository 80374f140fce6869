using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start class that scene "Casino" holds: the code reaches it as GameManager.instance. It sets
/// the app going (payment platform, splash, login, lobby) and answers the app-wide questions the
/// screens ask: enough chips or coins, rate the app, quit, restart.
/// </summary>
public class GameManager : MonoBehaviour
{
	#region Properties
	public static GameManager instance { get; private set; }
	#endregion

	#region Unity
	private void Awake()
	{
		instance = this;
		AndroidPaymentManager.Create();
	}

	/// <summary>
	/// Logs the launch (sent to the statistics at once), shows the splash, then the login screen;
	/// with auto login on (after a first login) the screen logs in at once with the stored token.
	/// The lobby follows a login.
	/// </summary>
	private void Start()
	{
		StatisticManager.LogApplicationLaunched();
		UISplash.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
		MenuLogin.Instantiate(false, LoginManager.Instance.Workflow == LoginManager.LoginWorkflow.Auto);
		UISplash.DestroyInstance(true);
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Starts the app anew from scene "Casino", so every text and setting is read again. The Connector
	/// goes too: the new start logs in itself and makes one after its login, as the first start does.
	/// </summary>
	public void RestartApp()
	{
		if (Connector.instance != null)
			DestroyImmediate(Connector.instance.gameObject);
		SceneManager.LoadScene("Casino", LoadSceneMode.Single);
	}

	public static void ApplicationQuit()
	{
		Application.Quit();
	}

	/// <summary>
	/// The Connector keeps the player logged in across reconnects; one lives for the app's life.
	/// </summary>
	public void CreateConnector()
	{
		if (Connector.instance == null)
			new GameObject("Connector").AddComponent<Connector>();
	}

	/// <summary>
	/// Tells the install tracker that this device runs a session of the new player.
	/// </summary>
	public void SendDeviceTrackInfo()
	{
		AppMeasuring.MeasureSession();
	}

	/// <summary>
	/// True when the balance covers _Amount. Otherwise offers the chips store and returns false;
	/// _Result gets true when the player opens the store, false when he declines (then _Cancel runs).
	/// </summary>
	public bool IsEnoughChips(double _Amount, Action<bool> _Result = null, string _Title = "NOT_ENOUGH_CHIPS_TITLE", Action _Cancel = null)
	{
		double lack = _Amount - Account.instance.Info.Amount;
		return lack <= 0 || OfferStore(UIStore.PageType.Chips, (long)Math.Ceiling(lack), _Result, _Title, "NOT_ENOUGH_CHIPS_MESSAGE", _Cancel);
	}

	/// <summary>
	/// As IsEnoughChips, for coins and the coins store.
	/// </summary>
	public bool IsEnoughCoins(double _Amount, Action<bool> _Result = null, string _Title = "NOT_ENOUGH_COINS_TITLE", Action _Cancel = null)
	{
		double lack = _Amount - Account.instance.Info.Gold;
		return lack <= 0 || OfferStore(UIStore.PageType.Coins, (long)Math.Ceiling(lack), _Result, _Title, "NOT_ENOUGH_COINS_MESSAGE", _Cancel);
	}

	/// <summary>
	/// True when the app can hold _Size more bytes; otherwise shows the error when asked to.
	/// </summary>
	public static bool CheckMemoryAvailable(long _Size, string _Title, string _Message, bool _ShowError)
	{
		GCMemoryInfo memory = GC.GetGCMemoryInfo();
		bool enough = memory.TotalAvailableMemoryBytes - GC.GetTotalMemory(false) >= _Size;
		if (!enough && _ShowError)
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get(_Title), Language.Get(_Message), true);
		return enough;
	}

	/// <summary>
	/// Asks the player to rate the app: rate opens the store page, later and never just close.
	/// </summary>
	public void DrawRateMeDialog(Action _Rate, Action _Later, Action _Never)
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("RATEME_TITLE"), Language.Get("RATEME_MESSAGE"), new UIContentButton[] {
			new UIContentButton() { Text = Language.Get("RATEME_NEVER"), Delegate = _Never },
			new UIContentButton() { Text = Language.Get("RATEME_LATER"), Delegate = _Later },
			new UIContentButton() { Text = Language.Get("RATEME_RATE"), Type = UIContentButton.ButtonType.Positive, Delegate = () => {
				Application.OpenURL(AppConfig.RATE_ME_LINK);
				if (_Rate != null) _Rate();
			} },
		});
	}

	/// <summary>
	/// Switches between the VIP and the plain skin; the app restarts so the new skin is used.
	/// </summary>
	public void SwitchVipSkin()
	{
		Account.instance.EnableVipSkin = !Account.instance.EnableVipSkin;
		RestartApp();
	}

	/// <summary>
	/// The device's location service: this device has none, so the location stays as it is.
	/// </summary>
	public void UpdateLocation()
	{
		Print.LogWarning("[GameManager] No location service on this device");
	}

	/// <summary>
	/// Takes a new avatar photo with the device's photo picker and saves it as the player's avatar.
	/// </summary>
	public void CreateAvatarPhoto()
	{
		PhotoPicker.promptPhoto(PhotoPicker.PromptType.PROMPT_CAMERA, "avatar.jpg", AppConfig.UPLOAD_AVATAR_SIZE, AppConfig.UPLOAD_AVATAR_SIZE, true,
			_Path => GameClient.instance.Send(new Network.Packets.SaveAvatar(null, null, null)),
			_Error => Print.LogWarning("[GameManager] No avatar photo: " + _Error));
	}
	#endregion

	#region Private methods
	private bool OfferStore(UIStore.PageType _Page, long _Lack, Action<bool> _Result, string _Title, string _Message, Action _Cancel)
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get(_Title), Language.Get(_Message), new UIContentButton[] {
			new UIContentButton() { Text = Language.Get("GENERAL_CANCEL"), Delegate = () => {
				if (_Result != null) _Result(false);
				if (_Cancel != null) _Cancel();
			} },
			new UIContentButton() { Text = Language.Get("GENERAL_BUY"), Type = UIContentButton.ButtonType.Positive, Delegate = () => {
				MenuStore.Instantiate(_Page, StoreItem.SelectDefaultItem(_Lack));
				if (_Result != null) _Result(true);
			} },
		});
		return false;
	}
	#endregion
}
