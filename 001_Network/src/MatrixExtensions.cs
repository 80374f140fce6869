using UnityEngine;

/// <summary>
/// Matrix helpers of the blackjack table's card and chip animations, which build their key
/// frames from matrices: a TRS matrix read back into position, rotation and scale, a transform's
/// world or local matrix, a transform set from a world matrix, and a NaN test for points.
/// </summary>
public static class MatrixExtensions
{
	#region Methods

	/// <summary>The translation part.</summary>
	public static Vector3 GetPosition(this Matrix4x4 _M)
	{
		return new Vector3(_M.m03, _M.m13, _M.m23);
	}

	/// <summary>The length of each basis column.</summary>
	public static Vector3 GetScale(this Matrix4x4 _M)
	{
		return new Vector3(
			Mathf.Sqrt(_M.m00 * _M.m00 + _M.m10 * _M.m10 + _M.m20 * _M.m20),
			Mathf.Sqrt(_M.m01 * _M.m01 + _M.m11 * _M.m11 + _M.m21 * _M.m21),
			Mathf.Sqrt(_M.m02 * _M.m02 + _M.m12 * _M.m12 + _M.m22 * _M.m22));
	}

	/// <summary>The rotation part (the basis with the scale divided out).</summary>
	public static Quaternion GetRotation(this Matrix4x4 _M)
	{
		Vector3 s = _M.GetScale();
		float sx = s.x != 0f ? s.x : 1f, sy = s.y != 0f ? s.y : 1f, sz = s.z != 0f ? s.z : 1f;
		float m00 = _M.m00 / sx, m01 = _M.m01 / sy, m02 = _M.m02 / sz;
		float m10 = _M.m10 / sx, m11 = _M.m11 / sy, m12 = _M.m12 / sz;
		float m20 = _M.m20 / sx, m21 = _M.m21 / sy, m22 = _M.m22 / sz;
		float trace = m00 + m11 + m22;
		float x, y, z, w;
		if (trace > 0f)
		{
			float k = Mathf.Sqrt(trace + 1f) * 2f;
			w = 0.25f * k; x = (m21 - m12) / k; y = (m02 - m20) / k; z = (m10 - m01) / k;
		}
		else if (m00 > m11 && m00 > m22)
		{
			float k = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
			w = (m21 - m12) / k; x = 0.25f * k; y = (m01 + m10) / k; z = (m02 + m20) / k;
		}
		else if (m11 > m22)
		{
			float k = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
			w = (m02 - m20) / k; x = (m01 + m10) / k; y = 0.25f * k; z = (m12 + m21) / k;
		}
		else
		{
			float k = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
			w = (m10 - m01) / k; x = (m02 + m20) / k; y = (m12 + m21) / k; z = 0.25f * k;
		}
		return new Quaternion(x, y, z, w);
	}

	/// <summary>The transform's world matrix (position, rotation, scale).</summary>
	public static Matrix4x4 GetMatrix(this Transform _Transform)
	{
		return Matrix4x4.TRS(_Transform.position, _Transform.rotation, _Transform.lossyScale);
	}

	/// <summary>The transform's local matrix (relative to its parent).</summary>
	public static Matrix4x4 GetMatrixLocal(this Transform _Transform)
	{
		return Matrix4x4.TRS(_Transform.localPosition, _Transform.localRotation, _Transform.localScale);
	}

	/// <summary>Sets the transform's world position and rotation from _M (and its scale, relative to the parent's).</summary>
	public static void FromMatrix4x4(this Transform _Transform, Matrix4x4 _M)
	{
		_Transform.position = _M.GetPosition();
		_Transform.rotation = _M.GetRotation();
		Vector3 scale = _M.GetScale();
		Vector3 parent = _Transform.parent != null ? _Transform.parent.lossyScale : Vector3.one;
		_Transform.localScale = new Vector3(
			parent.x != 0f ? scale.x / parent.x : scale.x,
			parent.y != 0f ? scale.y / parent.y : scale.y,
			parent.z != 0f ? scale.z / parent.z : scale.z);
	}

	/// <summary>True when any coordinate is NaN (a point behind the camera, say).</summary>
	public static bool IsNaN(this Vector3 _V)
	{
		return float.IsNaN(_V.x) || float.IsNaN(_V.y) || float.IsNaN(_V.z);
	}

	#endregion
}
