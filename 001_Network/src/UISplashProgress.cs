using UnityEngine;

/// <summary>
/// The loading bar of a splash screen: an image of which only the left Progress part (0..1) is
/// shown; the rest of its sprite is cut off, so the bar fills from left to right.
/// </summary>
public class UISplashProgress : UIImage
{
	#region Fields

	private float m_Progress = 0f;

	#endregion

	#region Create

	public static UISplashProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true)
	{
		UISplashProgress progress = UITools.CreateObject<UISplashProgress>(_Group, _ID);
		progress.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen);
		return progress;
	}

	#endregion

	#region Properties

	/// <summary>The part shown, 0..1 (values outside are clamped); a change rebuilds the mesh.</summary>
	public float Progress
	{
		get { return m_Progress; }
		set
		{
			float progress = Mathf.Clamp01(value);
			if (Mathf.Approximately(progress, m_Progress))
				return;
			m_Progress = progress;
			if (Sprite != null && Sprite.Valid)
				BuildMesh();
		}
	}

	/// <summary>The progress as shown to a person (e.g. "45%").</summary>
	public override string DisplayText { get { return Mathf.RoundToInt(m_Progress * 100f) + "%"; } }

	#endregion

	#region Image

	/// <summary>The left Progress part of the sprite's pixels.</summary>
	protected override Rect GetPixelRect()
	{
		Rect rect = base.GetPixelRect();
		rect.width *= m_Progress;
		return rect;
	}

	/// <summary>The left Progress part of the sprite's texture rect.</summary>
	protected override Rect GetUV()
	{
		Rect uv = base.GetUV();
		uv.width *= m_Progress;
		return uv;
	}

	#endregion
}
