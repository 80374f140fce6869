using UnityEngine;

/// <summary>
/// The camera of the UI. The UI is laid out in points: the view port is the screen divided by the
/// pixel size (1 by default), origin at the top left, y down.
/// </summary>
[AddComponentMenu("UI/Camera")]
public class UICamera : MonoBehaviour
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static UICamera s_Instance;
	private static float s_PixelSize = 1f;
	private static float s_Shift = 0f;
	private Camera m_Camera;

	#endregion
	// -------------------------------------------------------------------------
	#region Statics
	// -------------------------------------------------------------------------

	/// <summary>The camera object of the UI, made on first use.</summary>
	public static UICamera instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("UICamera");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<UICamera>();
			}
			return s_Instance;
		}
	}

	/// <summary>Screen pixels per UI point (HOST: settable).</summary>
	public static float pixelSize
	{
		get { return s_PixelSize; }
		set { s_PixelSize = value <= 0f ? 1f : value; }
	}

	/// <summary>The view width in points.</summary>
	public static float width { get { return Screen.width / s_PixelSize; } }

	/// <summary>The view height in points.</summary>
	public static float height { get { return Screen.height / s_PixelSize; } }

	/// <summary>Half the view width.</summary>
	public static float halfWidth { get { return width * 0.5f; } }

	/// <summary>Half the view height.</summary>
	public static float halfHeight { get { return height * 0.5f; } }

	/// <summary>The whole view in points.</summary>
	public static Rect viewPort { get { return new Rect(0f, 0f, width, height); } }

	/// <summary>Width over height.</summary>
	public static float aspect { get { return height <= 0f ? 1f : width / height; } }

	/// <summary>The art scale for this screen.</summary>
	public static UIScaleFactor scaleFactor { get { return s_PixelSize >= 2f ? UIScaleFactor.is2X : UIScaleFactor.is1X; } }

	/// <summary>How far the view is shifted up (for the keyboard).</summary>
	public static float shift { get { return s_Shift; } }

	/// <summary>The engine camera of the UI: its world points are UI points (ScreenToUI, UIToScreen).</summary>
	public static Camera Camera { get { return instance.EngineCamera; } }

	/// <summary>The screen width in pixels.</summary>
	public static float GetScreenWidth() { return Screen.width; }

	/// <summary>Whether the bounds (in points) are inside the view.</summary>
	public static bool IsVisible(Bounds _Bounds)
	{
		Rect r = new Rect(_Bounds.center.x - _Bounds.extents.x, _Bounds.center.y - _Bounds.extents.y, _Bounds.size.x, _Bounds.size.y);
		return r.Overlaps(viewPort);
	}

	/// <summary>A screen position (pixels, origin bottom left) in UI points (origin top left).</summary>
	public static Vector2 ScreenToUI(Vector3 _ScreenPosition)
	{
		return new Vector2(_ScreenPosition.x / s_PixelSize, (Screen.height - _ScreenPosition.y) / s_PixelSize - s_Shift);
	}

	/// <summary>A UI point in screen pixels (origin bottom left).</summary>
	public static Vector3 UIToScreen(Vector2 _Point)
	{
		return new Vector3(_Point.x * s_PixelSize, Screen.height - (_Point.y + s_Shift) * s_PixelSize, 0f);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Instance
	// -------------------------------------------------------------------------

	private Camera EngineCamera
	{
		get
		{
			if (m_Camera == null)
			{
				m_Camera = GetComponent<Camera>();
				if (m_Camera == null) m_Camera = gameObject.AddComponent<Camera>();
				m_Camera.orthographic = true;
				transform.rotation = Quaternion.Euler(180f, 0f, 0f);
			}
			// The world is in UI points as ScreenToUI maps them: y down from the top, shifted.
			m_Camera.orthographicSize = halfHeight;
			transform.position = new Vector3(halfWidth, halfHeight - s_Shift, 0f);
			return m_Camera;
		}
	}

	private void Awake()
	{
		if (s_Instance == null) s_Instance = this;
	}

	/// <summary>Shifts the view up by that many points (0: back).</summary>
	public void ShiftCamera(float _Shift)
	{
		s_Shift = _Shift;
	}

	#endregion
}
