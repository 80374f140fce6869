using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A UI animation: curves grouped by the child path they drive ("" for the animated root, "a/b"
/// below it), its length and whether it loops. UIAnimator plays it on a node tree;
/// UIRender.GetAnimation gives clips by name.
///
/// A clip is read from the text asset "Animations/NAME" when there is one. Its lines:
///   length 1.5            the length in seconds (default: the time of the last key)
///   loop true             loops (default false)
///   curve PATH|TYPE|PROPERTY|t:v[:in:out] t:v ...
/// where PATH may be empty, TYPE is a type name (Transform, GameObject, or a game class) and
/// PROPERTY a property path such as m_LocalPosition.x or m_StarAnimation. Lines starting with '#'
/// are comments. A clip without an asset is empty, of length 0, and finishes at once.
/// </summary>
public class UIAnimationClip
{
	#region Fields

	/// <summary>The folder of Resources the clips are read from.</summary>
	public const string RESOURCE_FOLDER = "Animations/";

	private string m_Name;
	private float m_Lenght = -1f;
	private bool m_Looping = false;
	private readonly Dictionary<string, List<AnimationCurveInfo>> m_Curves = new Dictionary<string, List<AnimationCurveInfo>>();

	#endregion

	#region Construction

	public UIAnimationClip(string _Name)
	{
		m_Name = _Name ?? string.Empty;
	}

	public UIAnimationClip(string _Name, float _Lenght, bool _Looping) : this(_Name)
	{
		m_Lenght = _Lenght;
		m_Looping = _Looping;
	}

	#endregion

	#region Properties

	/// <summary>The clip's name.</summary>
	public string Name { get { return m_Name; } }

	/// <summary>The length in seconds (the time of the last key unless set).</summary>
	public float Lenght
	{
		get
		{
			if (m_Lenght >= 0f)
				return m_Lenght;
			float length = 0f;
			foreach (List<AnimationCurveInfo> curves in m_Curves.Values)
			{
				foreach (AnimationCurveInfo info in curves)
				{
					if (info.Curve != null && info.Curve.length > 0)
						length = Mathf.Max(length, info.Curve[info.Curve.length - 1].time);
				}
			}
			return length;
		}
		set { m_Lenght = value; }
	}

	/// <summary>The clip starts again when it ends.</summary>
	public bool Looping { get { return m_Looping; } set { m_Looping = value; } }

	/// <summary>The curves by child path.</summary>
	public Dictionary<string, List<AnimationCurveInfo>> Curves { get { return m_Curves; } }

	/// <summary>The clip has no curve.</summary>
	public bool IsEmpty { get { return m_Curves.Count == 0; } }

	#endregion

	#region Building

	/// <summary>Adds a curve under its path.</summary>
	public void AddCurve(AnimationCurveInfo _Curve)
	{
		if (_Curve == null)
			return;
		string path = _Curve.Path ?? string.Empty;
		List<AnimationCurveInfo> list;
		if (!m_Curves.TryGetValue(path, out list))
		{
			list = new List<AnimationCurveInfo>();
			m_Curves.Add(path, list);
		}
		list.Add(_Curve);
	}

	/// <summary>Adds a curve for the property of the component of type _Type at _Path.</summary>
	public void AddCurve(string _Path, Type _Type, string _PropertyName, AnimationCurve _Curve)
	{
		AddCurve(new AnimationCurveInfo(_Path ?? string.Empty, _Type, _PropertyName, _Curve));
	}

	#endregion

	#region Loading

	private static readonly Dictionary<string, UIAnimationClip> s_Cache = new Dictionary<string, UIAnimationClip>();

	/// <summary>The clip of that name, loaded once and kept (UIRender.GetAnimation).</summary>
	public static UIAnimationClip Get(string _Name)
	{
		string key = _Name ?? string.Empty;
		UIAnimationClip clip;
		if (!s_Cache.TryGetValue(key, out clip))
		{
			clip = Load(key);
			s_Cache[key] = clip;
		}
		return clip;
	}

	/// <summary>The clip of that name from its text asset, or an empty clip when there is none.</summary>
	public static UIAnimationClip Load(string _Name)
	{
		TextAsset asset = string.IsNullOrEmpty(_Name) ? null : Resources.Load(RESOURCE_FOLDER + _Name) as TextAsset;
		if (asset == null)
			return new UIAnimationClip(_Name, 0f, false);
		return Parse(_Name, asset.text);
	}

	/// <summary>Reads a clip from its text form (see the class summary); bad lines are logged and skipped.</summary>
	public static UIAnimationClip Parse(string _Name, string _Text)
	{
		UIAnimationClip clip = new UIAnimationClip(_Name);
		if (string.IsNullOrEmpty(_Text))
		{
			clip.m_Lenght = 0f;
			return clip;
		}
		foreach (string raw in _Text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			try
			{
				if (line.StartsWith("length "))
					clip.m_Lenght = float.Parse(line.Substring(7).Trim(), CultureInfo.InvariantCulture);
				else if (line.StartsWith("loop "))
					clip.m_Looping = line.Substring(5).Trim().ToLowerInvariant() == "true";
				else if (line.StartsWith("curve "))
					clip.AddCurve(ParseCurve(line.Substring(6)));
				else
					Print.LogWarning("[UIAnimationClip] " + _Name + ": unknown line: " + line);
			}
			catch (Exception e)
			{
				Print.LogError("[UIAnimationClip] " + _Name + ": bad line '" + line + "': " + e.Message);
			}
		}
		return clip;
	}

	private static AnimationCurveInfo ParseCurve(string _Text)
	{
		string[] parts = _Text.Split('|');
		if (parts.Length < 4)
			throw new FormatException("expected PATH|TYPE|PROPERTY|KEYS");
		List<Keyframe> keys = new List<Keyframe>();
		foreach (string key in parts[3].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] values = key.Split(':');
			float time = float.Parse(values[0], CultureInfo.InvariantCulture);
			float value = float.Parse(values[1], CultureInfo.InvariantCulture);
			float inTangent = values.Length > 2 ? float.Parse(values[2], CultureInfo.InvariantCulture) : 0f;
			float outTangent = values.Length > 3 ? float.Parse(values[3], CultureInfo.InvariantCulture) : 0f;
			keys.Add(new Keyframe(time, value, inTangent, outTangent));
		}
		return new AnimationCurveInfo(parts[0].Trim(), FindType(parts[1].Trim()), parts[2].Trim(), new AnimationCurve(keys.ToArray()));
	}

	/// <summary>The type of that name in the engine or the game (null when unknown).</summary>
	public static Type FindType(string _Name)
	{
		if (string.IsNullOrEmpty(_Name))
			return null;
		Type type = Type.GetType(_Name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + _Name) ?? typeof(UIAnimationClip).Assembly.GetType(_Name);
		return type;
	}

	#endregion
}
