/*
 * Captures the screen, or a cropped region of it, into a Texture2D by rendering every camera
 * tagged ScreenCamera into a temporary render texture, and can upload the result as a JPEG.
 * TakeScreenshot only records a request in fields. Update then starts the ScreenshotTaking
 * coroutine once the delay has passed and no capture is running, so the capture happens on a later
 * frame. The capture lowers resolution until a memory check passes and can add a watermark strip.
 * It then hands the texture to the caller directly or after AnimateScreenshot flies it toward a
 * given point. m_ScreenshotInProgress stays set until the callback has run or the capture has
 * failed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using System.Linq;
using Promises;

[AddComponentMenu("Scripts/Managers/ScreenshotManager")]
public class ScreenshotManager : UINode
{
	public static ScreenshotManager instance = null;
	/// <summary>
	/// Divisor from screen pixels to texture pixels; recomputed for each request and doubled on
	/// each failed memory check.
	/// </summary>
	private float m_Scaledown = 2f;
	/// <summary>
	/// Smallest texture side, in pixels, at which the shrinking retry loop gives up.
	/// </summary>
	private static int MIN_SCREENSHOT_SIZE = 100;
	/// <summary>
	/// Limits used by GetDefaultScaledown: the longer side is compared with the width limit and the
	/// shorter with the height limit.
	/// </summary>
	private static int MAX_SCREENSHOT_SIZE_WIDTH = 1024;
	private static int MAX_SCREENSHOT_SIZE_HEIGHT = 768;
	
	/// <summary>
	/// One pending request only: a second TakeScreenshot before the capture starts replaces the
	/// first one's settings and callback.
	/// </summary>
	private bool m_RequestScreenshot = false;
	private Action<Texture2D> m_CompeteDelegate = null;
	private bool m_ScreenshotInProgress = false;
	/// <summary>
	/// Point the captured image flies to; Vector2.zero means the callback runs with no animation.
	/// </summary>
	private Vector2 m_ButtonPosition = Vector2.zero;
	/// <summary>
	/// Absolute time, in seconds since level load, before which Update will not start the capture.
	/// </summary>
	private float m_TimeOut = 0;
	private bool m_ShowWaterMark = false;
	private Rect m_CroppingRect;
	private bool m_ShowError = true;
	private Action m_BeforeRender = null;
	private Action m_AfterRender = null;


	protected override void DoAwake()
	{
		instance = this;
		base.DoAwake();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		instance = null;
	}

	public void Init()
	{
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Screenshot);
		// Only the watermark and animation nodes are created under this node, and it is set to
		// ignore events.
		IgnoreEvents = true;
	}

	public void TakeScreenshot(Action<Texture2D> _Complete, bool _Mark = false, bool _ShowError = true)
	{
		// Captures the whole viewport with no fly-to animation and no delay.
		TakeScreenshot(_Complete, Vector2.zero, _Mark, 0, _ShowError);
	}

	public void TakeScreenshot(Action<Texture2D> _Complete, Vector2 _PositionToHide, bool _Mark = false, float _Timeout = 0, bool _ShowError = true)
	{
		TakeScreenshot(_Complete, _PositionToHide, UICamera.viewPort, _Mark, _Timeout, _ShowError, null, null);
	}

	public void TakeScreenshot(Action<Texture2D> _Complete, Vector2 _PositionToHide, Rect _CroppingRect, bool _Mark = false, float _Timeout = 0, bool _ShowError = true, Action _BeforeRender = null, Action _AfterRender = null)
	{
		m_ButtonPosition = _PositionToHide;
		m_RequestScreenshot = true;
		m_CompeteDelegate = _Complete;
		m_CroppingRect = _CroppingRect;
		// The scale comes from the crop rect in physical pixels, not from the whole screen.
		m_Scaledown = GetDefaultScaledown(m_CroppingRect.width * UICamera.pixelSize, m_CroppingRect.height * UICamera.pixelSize);
		m_TimeOut = Time.timeSinceLevelLoad + _Timeout;
		m_ShowWaterMark = _Mark;
		m_ShowError = _ShowError;
		m_BeforeRender = _BeforeRender;
		m_AfterRender = _AfterRender;
	}

	/// <summary>
	/// Resolves with the URL found in the server response; fails when the texture is null, the
	/// request errors, or no URL can be extracted.
	/// </summary>
	public Promise<string> UploadScreenshot(Texture2D _Screenshot)
	{
		var promise = new Deferred<string>();
		StartCoroutine(UploadScreenshotToServer(_Screenshot, 
		delegate(string _Response)
		{
			string url = null;
			try
			{
				Print.LogError("Screenshot response " + _Response);
				// Takes the first quoted value after "url", e.g. {url:"abc"} gives abc; any
				// parse failure or empty value fails the promise.
				var idx = _Response.IndexOf("url");
				idx = _Response.IndexOf("\"", idx);
				idx++;
				var end = _Response.IndexOf("\"", idx);
				url = _Response.Substring(idx, end - idx);
			}
			catch (Exception e)
			{				
				Print.LogError("Error upload screenshot: " + e.Message);
			}
			if (string.IsNullOrEmpty(url))
			{
				promise.Fail();
			}
			else
			{
				promise.Success(url);
			}
		}, 
		promise.Fail));
		return promise;
	}
	
	private void Update()
	{
		// Starts only once the delay has passed and any running capture has finished.
		if (m_RequestScreenshot && !m_ScreenshotInProgress && Time.timeSinceLevelLoad >= m_TimeOut)
		{
			m_RequestScreenshot = false;
			
			StatisticManager.LogTakeScreenshot();
			
			StartCoroutine(ScreenshotTaking());
		}
    }

	/// <summary>
	/// If the longer side exceeds 1024, returns the divisor that brings it to 1024, raised if the
	/// shorter side would still exceed 768; sides are swapped first so portrait sizes are treated
	/// the same way. Example: 2048x1536 gives 2, since 1536/2 = 768 is not over the limit;
	/// 2048x1800 first gives 2, then 900 exceeds 768, so the result is 1800/768 ≈ 2.34. If the
	/// longer side is at most 1024 the result is 1, whatever the shorter side.
	/// </summary>
	private float GetDefaultScaledown(float _width, float _height)
	{
		if (_height > _width)
		{
			var t = _height;
			_height = _width;
			_width = t;
		}

		float scale = 1f;
		if (_width > MAX_SCREENSHOT_SIZE_WIDTH)
		{
			scale = _width / MAX_SCREENSHOT_SIZE_WIDTH;
			if (_height / scale > MAX_SCREENSHOT_SIZE_HEIGHT)
			{
				scale = _height / MAX_SCREENSHOT_SIZE_HEIGHT;
			}
		}
		return scale;
	}

	private UINode MakeWaterMark()
	{
		// The strip is a twelfth of the crop height, capped at 60 units; a 480-high crop gives 40.
		var h = Mathf.Min(60, m_CroppingRect.height / 12);
		var rect = new Rect(m_CroppingRect.x, m_CroppingRect.yMax - h, m_CroppingRect.width, h);
		var root = UINode.Create(this, "mark_root", rect);
		var r1 = new Rect(0, 0, rect.width, rect.height);
		UIImage.Create(root, "mark_label_bg", r1, UIRender.GetStyle("screenshot_mark_bg"));
		var label = UIText.Create(root, "mark_label_left", r1, AppConfig.LOCALIZED_TITLE_NAME, UIRender.GetStyle("screenshot_mark_left"));
		// Created hidden; ScreenshotTaking shows it only after the end-of-frame wait, just before
		// rendering.
		root.gameObject.SetActive(false);
		return root;
	}

    private IEnumerator ScreenshotTaking()
    {
        // Frees unused assets and memory before the memory check, which must find room for a
        // texture and a render texture.
        Resources.UnloadUnusedAssets();
        GC.Collect();

		m_ScreenshotInProgress = true;
		UINode Mark = m_ShowWaterMark ? MakeWaterMark() : null;
		
		yield return new WaitForEndOfFrame();

		if (Mark.IsNotNULL())
			Mark.gameObject.SetActive(m_ShowWaterMark);

		int textureWidth, textureHeight, textureSize;
		// Each pass sizes the textures for the current scale; if memory is short, the scale
		// doubles and the loop retries, giving up once the smaller texture side is at or below
		// MIN_SCREENSHOT_SIZE. Example: a 1920x1080 screen at scale 1 tries 1920x1080, 960x540,
		// 480x270, 240x135 and about 120x68, then gives up.
		do
		{
			textureWidth = Mathf.RoundToInt(Screen.width / m_Scaledown);
			textureHeight = Mathf.RoundToInt(Screen.height / m_Scaledown);
			// Maps the crop rect from UI units into texture pixels, including the camera viewport
			// offset; the y term measures from the bottom edge, flipping a crop y that counts from
			// the top.
			var scaledRect = new Rect(
				textureWidth * (UICamera.Camera.rect.x
				                + (m_CroppingRect.x / UICamera.width))
				, textureHeight * (UICamera.Camera.rect.y
				                   + ((UICamera.height - m_CroppingRect.height - m_CroppingRect.y) / UICamera.height))
				, textureWidth * (UICamera.Camera.rect.width) * m_CroppingRect.width / UICamera.width
				, textureHeight * (UICamera.Camera.rect.height) * m_CroppingRect.height / UICamera.height);

			textureSize = Utility.CalculateTexture2DSizeBytes((int)scaledRect.width, (int)scaledRect.height, false, TextureFormat.RGB24);
			textureSize += Utility.CalculateRenderTextureSizeBytes(textureWidth, textureHeight, RenderTextureFormat.Default, 24);
			textureSize += Mathf.FloorToInt(textureSize * 0.1f); //10% memory should be enough to process screenshot

			// The check runs without a message while retrying; the failure path below repeats it
			// with the low-memory texts.
			if (GameManager.CheckMemoryAvailable(textureSize, string.Empty, string.Empty, false))
			{
				Texture2D screenshot = new Texture2D((int)(scaledRect.width), (int)(scaledRect.height), TextureFormat.RGB24, false);

				RenderTexture screenshotRenderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 24, RenderTextureFormat.Default);

				var cams = Camera.allCameras.Where(cam => cam.tag == "ScreenCamera").ToArray();

				Print.Log("Taking screenshot using cameras: "
				          + string.Join(", ", new List<Camera>(cams).Select(c => c.gameObject.name).ToArray())
				          + " size: " + textureWidth + "x" + textureHeight
				          + "  expexted textureSize " + textureSize);

				// Ascending depth makes the cameras render in on-screen order, with later ones
				// drawing over earlier ones.
				Array.Sort<Camera>(cams, (Camera cam1, Camera cam2) => {
					if (cam1.depth < cam2.depth)
						return -1;
					else if (cam1.depth > cam2.depth)
						return 1;
					return 0;
				});

				if (m_BeforeRender != null)
				{
					m_BeforeRender();
				}

				var shift = UICamera.shift;
				// Rendering happens with the UI camera shift at 0; the previous shift is restored
				// afterwards.
				UICamera.instance.ShiftCamera(0);
				foreach (Camera cam in cams)
				{
					// Each camera is enabled only for its Render call and pointed at the shared
					// render texture, then its target and enabled state are restored.
					bool camEnabled = cam.enabled;
					cam.enabled = true;
					cam.targetTexture = screenshotRenderTexture;
					cam.targetTexture.anisoLevel = 0;
					cam.Render();

					cam.targetTexture = null;
					cam.enabled = camEnabled;
				}
				UICamera.instance.ShiftCamera(shift);

				if (m_AfterRender != null)
				{
					m_AfterRender();
				}

				// ReadPixels reads from the active render texture, so the capture texture is made
				// active and the previous one is put back afterwards.
				RenderTexture currentRenderTexture = RenderTexture.active;
				RenderTexture.active = screenshotRenderTexture;
				screenshot.ReadPixels(scaledRect, 0, 0);
				screenshot.Apply();

				RenderTexture.active = currentRenderTexture;
				RenderTexture.ReleaseTemporary(screenshotRenderTexture);

				if (m_CompeteDelegate != null)
				{
					// The callback field is cleared before the call, so a later capture cannot
					// fire it again.
					Action<Texture2D> completeDelegate = m_CompeteDelegate;
					m_CompeteDelegate = null;

					// With a zero position the callback runs now and the capture ends; otherwise
					// AnimateScreenshot runs the callback and clears the flag when it finishes.
					if (m_ButtonPosition == Vector2.zero)
					{
						completeDelegate(screenshot);
						m_ScreenshotInProgress = false;
					}
					else
					{
						StartCoroutine(AnimateScreenshot(completeDelegate, screenshot));
					}
				}
				else
				{
					m_ScreenshotInProgress = false;
				}
				if (Mark.IsNotNULL())
					Mark.Remove();
				yield break;
			}
			m_Scaledown *= 2f;

		} while (Mathf.Min(textureWidth, textureHeight) > MIN_SCREENSHOT_SIZE);


		if (Mark.IsNotNULL())
			Mark.Remove();
		
		//Failed on memory check
		if (m_CompeteDelegate != null)
		{
			m_CompeteDelegate(null);
		}
		GameManager.CheckMemoryAvailable(textureSize, "SCREENSHOT_LOW_MEMORY_TITLE", "SCREENSHOT_LOW_MEMORY_MESSAGE", m_ShowError);
		m_ScreenshotInProgress = false;
    }

	IEnumerator AnimateScreenshot(Action<Texture2D> _Complete, Texture2D _Screenshot)
	{
		// The node sits at the crop centre and the texture is offset by half its size, so scaling
		// the node shrinks the image about its centre.
		UINode img = UINode.Create(this, "imgNode", new Rect(m_CroppingRect.center.x, m_CroppingRect.center.y, 0, 0));
		UITextureImage.Create(img, "screenshot", new Rect(-m_CroppingRect.width/2, -m_CroppingRect.height/2, m_CroppingRect.width, m_CroppingRect.height), _Screenshot, UIScaleMode.StretchToFill);

		UIImage shotImg = UIImage.Create(this, "whiteShot", m_CroppingRect, UIRender.GetStyle("white_pattern"));

		// The white flash fades from full alpha to zero over 0.5 s.
		float phase = 1f;
		float transitionTime = 0.5f;

		while (phase > 0f)
		{
			shotImg.SetAlpha(phase);
			phase -= Time.deltaTime / transitionTime;
            yield return null;
		}
		shotImg.Remove();

		phase = 1f;
		transitionTime = 1f;

		Vector3 startPosition = img.transform.position;
		Vector3 endPosition = new Vector3(m_ButtonPosition.x, m_ButtonPosition.y, img.transform.position.z);

		// Over 1 s the shot shrinks, fades and moves to m_ButtonPosition; Lerp(end, start, phase),
		// with phase falling from 1 to 0, travels from start to end.
		while (phase > 0f)
		{
			img.transform.position = Vector3.Lerp(endPosition, startPosition, phase);
			
			img.transform.localScale = new Vector3(phase, phase, 1f);
			img.SetAlpha(phase);
			
			phase -= Time.deltaTime / transitionTime;
			yield return null;
		}
		img.Remove();

		if (_Complete != null)
		{
			_Complete(_Screenshot);
		}
		m_ScreenshotInProgress = false;
	}

	private IEnumerator UploadScreenshotToServer(Texture2D _Screenshot, Action<string> _SuccessDelegate, Action<string> _FailDelegate)
	{
		// Waits one frame before starting the work.
		yield return 0;

		if (_Screenshot == null)
		{
			if(_FailDelegate != null)
				_FailDelegate("Screenshot is null");
			yield break;
		}

		// The JPEG bytes, at quality 100, form the request body.
		var imageBytes = _Screenshot.EncodeToJPG(100);
		Print.Log("Screenshot compressed bytes: " + imageBytes.Length + "  Screenshot dimensions: " + _Screenshot.width + " " + _Screenshot.height);

		var path = new StringBuilder(string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/content_upload.php", AppConfig.AUTOMATION_DOMAIN_NAME));
		path.Append("?");
		path.Append(string.Format("loginType={0}&", "0"));
		path.Append(string.Format("userId={0}&", Account.instance.ID.ToString()));
		path.Append(string.Format("token={0}&", Account.instance.AuthToken));
		// Checksum: MD5 of the image bytes, characters 8 to 31 of that hash, then the user ID and
		// token appended, and the result hashed with MD5 again.
		path.Append(string.Format("chksumm={0}&", (Utility.GetMD5Hash(Utility.GetMD5Hash(imageBytes).Substring(8, 24) + Account.instance.ID.ToString() + Account.instance.AuthToken))));
		path.Append("type=screenshot&");
		// A random integer makes each request URL different.
		path.Append(string.Format("rand={0}&raw=1", UnityEngine.Random.Range(0,int.MaxValue).ToString()));

        HttpManager.Request request = null;
        yield return HttpManager.POSTCoroutine("upload screenshot to server", path.ToString(), imageBytes, delegate(HttpManager.Request www) { request = www; }, false, false);

        // A non-empty error closes the processing overlay and reports the error; otherwise the raw
        // response text goes to UploadScreenshot's parser.
        if (!String.IsNullOrEmpty(request.error))
		{
			UIProcessing.DestroyInstance();

			if(_FailDelegate != null)
				_FailDelegate(request.error);
		}
		else if(_SuccessDelegate != null)
		{
			_SuccessDelegate(request.text);
		}
	}
}
