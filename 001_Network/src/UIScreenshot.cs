using System;
using UnityEngine;
using Promises;

/// <summary>
/// The content of the screenshot dialog: the picture just taken, scaled to fit, and a share
/// button. Sharing uploads the picture (through the social network when it publishes pictures,
/// else to the game's picture host, ScreenshotManager.UploadScreenshot) and then shows the link,
/// copied to the clipboard where the device allows.
/// </summary>
public class UIScreenshot : UINode
{
	#region Constants
	private const float BUTTON_HEIGHT = 64f;
	private const float BUTTON_WIDTH = 260f;
	private const float PADDING = 12f;
	private const float WIDTH = 640f;
	private const float HEIGHT = 450f;
	#endregion

	#region Fields
	private Texture2D m_Screenshot;
	private Action m_Close;
	private UIButton m_ShareButton;
	private UIText m_StatusText;
	private UILoader m_Loader;
	private bool m_Uploading;
	private string m_Url;
	#endregion

	#region Static
	/// <summary>
	/// Whether screenshots can be taken and shared here: a picture host is configured.
	/// </summary>
	public static bool IsSupport
	{
		get
		{
			return !string.IsNullOrEmpty(AppConfig.SCREENSHOT_URL) || SocialManager.Instance is IScreenshotPublisher;
		}
	}

	/// <summary>
	/// Creates the content for a screenshot in _Rect; _Close closes the dialog.
	/// </summary>
	public static UIScreenshot Create(UINode _Group, string _ID, Rect _Rect, Texture2D _Screenshot, Action _Close)
	{
		UIScreenshot result = UITools.CreateObject<UIScreenshot>(_Group, _ID);
		result.Create(_Rect, _Screenshot, _Close);
		return result;
	}
	#endregion

	#region Properties
	/// <summary>The picture shown.</summary>
	public Texture2D Screenshot { get { return m_Screenshot; } }

	/// <summary>The link of the uploaded picture, once shared.</summary>
	public string Url { get { return m_Url; } }
	#endregion

	#region Public
	public void Create(Rect _Rect, Texture2D _Screenshot, Action _Close)
	{
		// The screenshot dialog gives no size (its content sizes itself): an empty area takes the content's own.
		if (_Rect.width <= 0f || _Rect.height <= 0f)
			_Rect = new Rect(_Rect.x, _Rect.y, WIDTH, HEIGHT);
		base.Create(_Rect);

		m_Screenshot = _Screenshot;
		m_Close = _Close;

		Rect imageArea = new Rect(PADDING, PADDING, _Rect.width - 2f * PADDING, _Rect.height - 3f * PADDING - BUTTON_HEIGHT);
		if (m_Screenshot != null)
		{
			UITextureImage.Create(this, "screenshot", FitRect(imageArea, m_Screenshot.width, m_Screenshot.height), m_Screenshot, UIScaleMode.StretchToFill);
		}

		Rect bottom = new Rect(PADDING, imageArea.yMax + PADDING, _Rect.width - 2f * PADDING, BUTTON_HEIGHT);
		m_StatusText = UIText.Create(this, "status", new Rect(bottom.x, bottom.y, bottom.width - BUTTON_WIDTH - PADDING, bottom.height), string.Empty, UIRender.GetStyle("menu_message_label"), false);

		IScreenshotPublisher publisher = SocialManager.Instance as IScreenshotPublisher;
		string title = publisher != null && !string.IsNullOrEmpty(publisher.UploadScreenshotLabel) ? publisher.UploadScreenshotLabel : Language.Get("MENU_BASE_SHARE");
		m_ShareButton = UIButton.Create(this, "share_button", new Rect(bottom.xMax - BUTTON_WIDTH, bottom.y, BUTTON_WIDTH, BUTTON_HEIGHT), title, UIRender.GetStyle("screenshot_button"), Share);
		m_ShareButton.Condition = m_Screenshot != null;
	}

	/// <summary>
	/// Uploads the picture and shows its link (nothing while an upload runs or once shared).
	/// </summary>
	public void Share()
	{
		if (m_Uploading || m_Screenshot == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(m_Url))
		{
			ShowUrl(m_Url);
			return;
		}

		Promise<string> upload = null;
		IScreenshotPublisher publisher = SocialManager.Instance as IScreenshotPublisher;
		if (publisher != null)
		{
			upload = publisher.UploadScreenshot(m_Screenshot);
		}
		else if (ScreenshotManager.instance != null)
		{
			upload = ScreenshotManager.instance.UploadScreenshot(m_Screenshot);
		}
		if (upload == null)
		{
			m_StatusText.Text = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			return;
		}

		m_Uploading = true;
		m_ShareButton.Condition = false;
		m_Loader = UILoader.Create(this, "loader", m_StatusText.Rect, string.Empty);
		upload.OnSuccess(delegate(string _Url)
		{
			if (this.IsNULL())
			{
				return;
			}
			OnUploadFinished();
			m_Url = _Url;
			ShowUrl(_Url);
		});
		upload.OnFail(delegate(string _Reason)
		{
			if (this.IsNULL())
			{
				return;
			}
			OnUploadFinished();
			Print.LogError("Screenshot upload failed: " + _Reason);
			m_StatusText.Text = Language.Get("HELP_CENTER_CANT_LOAD_PAGE");
		});
	}

	/// <summary>
	/// Closes the dialog through the action given at creation.
	/// </summary>
	public void Close()
	{
		if (m_Close != null)
		{
			m_Close();
		}
	}
	#endregion

	#region Private
	private void OnUploadFinished()
	{
		m_Uploading = false;
		m_ShareButton.Condition = true;
		if (m_Loader.IsNotNULL())
		{
			m_Loader.Remove();
		}
		m_Loader = null;
	}

	private void ShowUrl(string _Url)
	{
		m_StatusText.Text = _Url;
		if (HWUtils.IsClipboardAccessible)
		{
			HWUtils.CopyToClipboard(_Url);
		}
	}

	/// <summary>
	/// The largest rect of the picture's proportions centred in _Area.
	/// </summary>
	private static Rect FitRect(Rect _Area, int _Width, int _Height)
	{
		if (_Width <= 0 || _Height <= 0)
		{
			return _Area;
		}
		float scale = Mathf.Min(_Area.width / _Width, _Area.height / _Height);
		float width = _Width * scale;
		float height = _Height * scale;
		return new Rect(_Area.x + 0.5f * (_Area.width - width), _Area.y + 0.5f * (_Area.height - height), width, height);
	}
	#endregion
}
