using System;
using UnityEngine;

/// <summary>
/// Ray picking over what the table holds. The engine stand-in runs no physics, so each active
/// object on a layer of the mask counts as a box around its transform: centred on its position,
/// as large as its world scale (a unit cube placeholder, the size the table gives its cells, buttons
/// and plane). The nearest box the ray enters is the hit.
/// </summary>
public static class CollisionManager
{
	#region Nested types
	/// <summary>What a ray hit: the object and the world point where the ray entered it.</summary>
	public class HitInfo
	{
		/// <summary>The object hit, null when the ray hit nothing.</summary>
		public GameObject Collision;
		/// <summary>The world point where the ray entered the object.</summary>
		public Vector3 Point;
		/// <summary>Distance along the ray.</summary>
		public float Distance;
	}
	#endregion

	#region Methods
	/// <summary>
	/// The nearest object on a layer of _LayerMask that the ray enters, or null. Objects without a
	/// scale in one axis (flat cells, the table plane) still count: their box is as thin as 0.001.
	/// </summary>
	public static HitInfo Raycast(Ray _Ray, int _LayerMask)
	{
		HitInfo best = null;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t == null)
				continue;
			GameObject go = t.gameObject;
			if (go == null || !go.activeInHierarchy || !Layers.InMask(go.layer, _LayerMask))
				continue;
			float distance;
			if (!IntersectBox(_Ray, t.position, t.lossyScale, out distance))
				continue;
			if (best == null || distance < best.Distance)
			{
				best = new HitInfo();
				best.Collision = go;
				best.Distance = distance;
				best.Point = _Ray.origin + _Ray.direction * distance;
			}
		}
		return best;
	}

	/// <summary>Slab test of a ray against an axis-aligned box.</summary>
	private static bool IntersectBox(Ray _Ray, Vector3 _Center, Vector3 _Size, out float _Distance)
	{
		_Distance = 0f;
		float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
		float[] origin = { _Ray.origin.x, _Ray.origin.y, _Ray.origin.z };
		float[] direction = { _Ray.direction.x, _Ray.direction.y, _Ray.direction.z };
		float[] center = { _Center.x, _Center.y, _Center.z };
		float[] size = { _Size.x, _Size.y, _Size.z };
		for (int axis = 0; axis < 3; ++axis)
		{
			float o = origin[axis], d = direction[axis];
			float half = Mathf.Max(Mathf.Abs(size[axis]) * 0.5f, 0.0005f);
			float lo = center[axis] - half, hi = center[axis] + half;
			if (Mathf.Abs(d) < 1e-8f)
			{
				if (o < lo || o > hi)
					return false;
				continue;
			}
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
			tMin = Mathf.Max(tMin, t1);
			tMax = Mathf.Min(tMax, t2);
			if (tMin > tMax)
				return false;
		}
		if (tMax < 0f)
			return false;
		_Distance = tMin >= 0f ? tMin : 0f;
		return true;
	}
	#endregion
}
