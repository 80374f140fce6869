using System;
using UnityEngine;

/// <summary>
/// One curve of an animation clip: the property it drives (e.g. "m_LocalPosition.x") on the
/// component type at the clip path, and its keys.
/// </summary>
public class AnimationCurveInfo
{
	#region Public

	public AnimationCurveInfo()
	{
	}

	public AnimationCurveInfo(string _Path, Type _Type, string _PropertyName, AnimationCurve _Curve)
	{
		Path = _Path;
		Type = _Type;
		PropertyName = _PropertyName;
		Curve = _Curve;
	}

	/// <summary>The child path the curve animates ("" for the object itself).</summary>
	public string Path { get; set; }

	/// <summary>The component type the property belongs to.</summary>
	public Type Type { get; set; }

	/// <summary>The animated property.</summary>
	public string PropertyName { get; set; }

	/// <summary>The keys.</summary>
	public AnimationCurve Curve { get; set; }

	/// <summary>The curve's value at _Time (0 without a curve).</summary>
	public float Evaluate(float _Time)
	{
		return Curve != null ? Curve.Evaluate(_Time) : 0f;
	}

	#endregion
}
