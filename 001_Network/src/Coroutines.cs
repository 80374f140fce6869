using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small animations run as coroutines: colour fades of nodes and colour attributes, and scalings
/// of transforms with a few easings. Each runs for its time in game time, then sets the end value.
/// </summary>
public static class Coroutines
{
	// -------------------------------------------------------------------------
	#region Colour
	// -------------------------------------------------------------------------

	/// <summary>Fades the node's own colour from one value to another.</summary>
	public static IEnumerator ColorLerp(UINode _Node, Color _From, Color _To, float _Time)
	{
		return Run(_Time, delegate(float _T)
		{
			if (_Node.IsNULL()) return false;
			_Node.Color = Color.Lerp(_From, _To, _T);
			return true;
		});
	}

	/// <summary>Fades a colour attribute from one value to another.</summary>
	public static IEnumerator AttributeColorLerp(UIAttributeColor _Attribute, Color _From, Color _To, float _Time)
	{
		return Run(_Time, delegate(float _T)
		{
			if (_Attribute == null || _Attribute.Root.IsNULL()) return false;
			_Attribute.Value = Color.Lerp(_From, _To, _T);
			return true;
		});
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Scale
	// -------------------------------------------------------------------------

	/// <summary>Scales linearly.</summary>
	public static IEnumerator ScaleLerp(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Scale(_Transform, _From, _To, _Time, t => t);
	}

	/// <summary>Scales, slowing down at the end (circular).</summary>
	public static IEnumerator ScaleEaseOutCirc(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Scale(_Transform, _From, _To, _Time, t => Mathf.Sqrt(1f - (t - 1f) * (t - 1f)));
	}

	/// <summary>Scales, speeding up from the start (circular).</summary>
	public static IEnumerator ScaleEaseInCirc(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Scale(_Transform, _From, _To, _Time, t => 1f - Mathf.Sqrt(1f - t * t));
	}

	/// <summary>Scales with an elastic settle at the end.</summary>
	public static IEnumerator ScaleEaseOutElastic(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Scale(_Transform, _From, _To, _Time, t =>
		{
			if (t <= 0f || t >= 1f) return t;
			float p = 0.3f;
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * (2f * Mathf.PI) / p) + 1f;
		});
	}

	/// <summary>Scales with a spring overshoot at the end.</summary>
	public static IEnumerator ScaleEaseOutSpring(Transform _Transform, Vector3 _From, Vector3 _To, float _Time)
	{
		return Scale(_Transform, _From, _To, _Time, t =>
		{
			float v = Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t;
			return v * (1f + 1.2f * (1f - t));
		});
	}

	private static IEnumerator Scale(Transform _Transform, Vector3 _From, Vector3 _To, float _Time, Func<float, float> _Ease)
	{
		return Run(_Time, delegate(float _T)
		{
			if (_Transform == null) return false;
			float e = _T >= 1f ? 1f : _Ease(_T);
			// Scales given as Vector2 come with z = 0: z stays 1 so the transform keeps an inverse.
			float z = _From.z == 0f && _To.z == 0f ? 1f : _From.z + (_To.z - _From.z) * e;
			_Transform.localScale = new Vector3(_From.x + (_To.x - _From.x) * e, _From.y + (_To.y - _From.y) * e, z);
			return true;
		});
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Runner
	// -------------------------------------------------------------------------

	/// <summary>Calls the step with the share of the time gone (0..1) each frame, ending with 1; stops when the step answers false.</summary>
	private static IEnumerator Run(float _Time, Func<float, bool> _Step)
	{
		float t = 0f;
		while (t < _Time)
		{
			if (!_Step(_Time <= 0f ? 1f : t / _Time)) yield break;
			yield return null;
			t += Time.deltaTime;
		}
		_Step(1f);
	}

	#endregion
}
