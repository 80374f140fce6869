using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds legacy move clips from key frames: position, rotation and scale curves of the
/// animated object itself.
/// </summary>
public static class AnimationClipUtil
{
	#region Methods

	/// <summary>
	/// A clip through the key frames (time, matrix). _Legacy marks it for the Animation
	/// component.
	/// </summary>
	public static AnimationClip GetMoveClip(KeyValuePair<float, Matrix4x4>[] _Frames, bool _Legacy)
	{
		AnimationClip clip = new AnimationClip();
		clip.legacy = _Legacy;
		if (_Frames == null || _Frames.Length == 0)
			return clip;

		string[] position = { "m_LocalPosition.x", "m_LocalPosition.y", "m_LocalPosition.z" };
		string[] rotation = { "m_LocalRotation.x", "m_LocalRotation.y", "m_LocalRotation.z", "m_LocalRotation.w" };
		string[] scale = { "m_LocalScale.x", "m_LocalScale.y", "m_LocalScale.z" };

		for (int c = 0; c < 3; c++)
		{
			Keyframe[] pos = new Keyframe[_Frames.Length];
			Keyframe[] scl = new Keyframe[_Frames.Length];
			for (int i = 0; i < _Frames.Length; i++)
			{
				Vector3 p = _Frames[i].Value.GetPosition();
				Vector3 s = _Frames[i].Value.GetScale();
				pos[i] = new Keyframe(_Frames[i].Key, c == 0 ? p.x : (c == 1 ? p.y : p.z), 0f, 0f);
				scl[i] = new Keyframe(_Frames[i].Key, c == 0 ? s.x : (c == 1 ? s.y : s.z), 0f, 0f);
			}
			clip.SetCurve(string.Empty, typeof(Transform), position[c], Linear(pos));
			clip.SetCurve(string.Empty, typeof(Transform), scale[c], Linear(scl));
		}
		for (int c = 0; c < 4; c++)
		{
			Keyframe[] rot = new Keyframe[_Frames.Length];
			for (int i = 0; i < _Frames.Length; i++)
			{
				Quaternion q = _Frames[i].Value.GetRotation();
				float v = c == 0 ? q.x : (c == 1 ? q.y : (c == 2 ? q.z : q.w));
				rot[i] = new Keyframe(_Frames[i].Key, v, 0f, 0f);
			}
			clip.SetCurve(string.Empty, typeof(Transform), rotation[c], Linear(rot));
		}
		return clip;
	}

	/// <summary>A move clip from _Start to _End over _Time seconds, eased as _Smooth says.</summary>
	public static AnimationClip GetMoveClip(Vector3 _Start, Vector3 _End, float _Time, ClipSmooth _Smooth)
	{
		float mid = _Smooth == ClipSmooth.LEFT ? 0.3f : (_Smooth == ClipSmooth.RIGHT ? 0.7f : 0.5f);
		KeyValuePair<float, Matrix4x4>[] frames = {
			new KeyValuePair<float, Matrix4x4>(0f, Matrix4x4.TRS(_Start, Quaternion.identity, Vector3.one)),
			new KeyValuePair<float, Matrix4x4>(_Time * 0.5f, Matrix4x4.TRS(Vector3.Lerp(_Start, _End, mid), Quaternion.identity, Vector3.one)),
			new KeyValuePair<float, Matrix4x4>(_Time, Matrix4x4.TRS(_End, Quaternion.identity, Vector3.one)),
		};
		return GetMoveClip(frames, true);
	}

	/// <summary>Gives each key the slopes to its neighbours, so the curve runs straight between keys.</summary>
	private static AnimationCurve Linear(Keyframe[] _Keys)
	{
		for (int i = 0; i < _Keys.Length; i++)
		{
			float inT = 0f, outT = 0f;
			if (i > 0 && _Keys[i].time > _Keys[i - 1].time)
				inT = (_Keys[i].value - _Keys[i - 1].value) / (_Keys[i].time - _Keys[i - 1].time);
			if (i < _Keys.Length - 1 && _Keys[i + 1].time > _Keys[i].time)
				outT = (_Keys[i + 1].value - _Keys[i].value) / (_Keys[i + 1].time - _Keys[i].time);
			_Keys[i].inTangent = inT;
			_Keys[i].outTangent = outT;
		}
		return new AnimationCurve(_Keys);
	}

	#endregion
}
