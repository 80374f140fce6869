using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A curve through control nodes (cubic Bézier segments between consecutive nodes, shaped by
/// their tangents), open or closed, with a width for subclasses that draw it as a band
/// (UISplineMesh) or mark points along it (UISplineTopograph). The nodes come from the object the
/// subclass instantiates; without any, Create gives a closed frame along the node's rect.
/// </summary>
public class UISpline : UINode
{
	#region Fields

	/// <summary>The control nodes, in the spline's local coordinates.</summary>
	public UISplineNode[] Nodes = null;

	/// <summary>Half the width of the band drawn along the curve.</summary>
	public float Width = 2f;

	/// <summary>The last node joins back to the first.</summary>
	public bool Closed = false;

	/// <summary>Points computed along each segment (at least 1).</summary>
	public int Subdivisions = 8;

	private static MethodInfo s_NodeOnDestroy = null;

	#endregion

	#region Create

	/// <summary>Sets the rect; a spline without nodes becomes a closed frame along the rect.</summary>
	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		if (Nodes == null || Nodes.Length == 0)
		{
			Nodes = new UISplineNode[]
			{
				new UISplineNode(new Vector3(RectInLCS.xMin, RectInLCS.yMin, 0f), Vector3.zero),
				new UISplineNode(new Vector3(RectInLCS.xMax, RectInLCS.yMin, 0f), Vector3.zero),
				new UISplineNode(new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0f), Vector3.zero),
				new UISplineNode(new Vector3(RectInLCS.xMin, RectInLCS.yMax, 0f), Vector3.zero)
			};
			Closed = true;
		}
	}

	#endregion

	#region Curve

	/// <summary>The point at _T (0..1) of the segment from _From to _To.</summary>
	public Vector3 Division(UISplineNode _From, UISplineNode _To, float _T)
	{
		Vector3 p0 = _From.Position;
		Vector3 p1 = _From.Position + _From.Tangent;
		Vector3 p2 = _To.Position - _To.Tangent;
		Vector3 p3 = _To.Position;
		float u = 1f - _T;
		return p0 * (u * u * u) + p1 * (3f * u * u * _T) + p2 * (3f * u * _T * _T) + p3 * (_T * _T * _T);
	}

	/// <summary>
	/// The points of the curve in local coordinates: each node, then Subdivisions - 1 points inside
	/// each segment (a closed spline also walks the last node back to the first, without repeating
	/// the first node), with the nodes' colours blended.
	/// </summary>
	public List<UISplinePoint> SplineLocal
	{
		get
		{
			List<UISplinePoint> points = new List<UISplinePoint>();
			if (Nodes == null || Nodes.Length == 0)
				return points;
			int steps = Mathf.Max(1, Subdivisions);
			bool closed = Closed && Nodes.Length > 2;
			int segments = Nodes.Length - 1 + (closed ? 1 : 0);
			for (int i = 0; i < segments; i++)
			{
				UISplineNode from = Nodes[i];
				UISplineNode to = Nodes[(i + 1) % Nodes.Length];
				for (int s = 0; s < steps; s++)
				{
					float t = (float)s / steps;
					points.Add(new UISplinePoint(Division(from, to, t), Color.Lerp(from.Color, to.Color, t)));
				}
			}
			if (!closed)
			{
				UISplineNode last = Nodes[Nodes.Length - 1];
				points.Add(new UISplinePoint(last.Position, last.Color));
			}
			return points;
		}
	}

	/// <summary>The points of the curve in world coordinates.</summary>
	public IEnumerable<Vector3> SplineWorld
	{
		get
		{
			foreach (UISplinePoint point in SplineLocal)
				yield return transform.TransformPoint(point.Position);
		}
	}

	/// <summary>The length of the curve through its points (local units).</summary>
	public float Length
	{
		get
		{
			float length = 0f;
			bool first = true;
			Vector3 previous = Vector3.zero;
			Vector3 start = Vector3.zero;
			foreach (UISplinePoint point in SplineLocal)
			{
				if (first)
					start = point.Position;
				else
					length += (point.Position - previous).magnitude;
				previous = point.Position;
				first = false;
			}
			if (!first && Closed && Nodes.Length > 2)
				length += (start - previous).magnitude;
			return length;
		}
	}

	#endregion

	#region Unity

	/// <summary>Marks the curve's points in the editor's scene view.</summary>
	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		foreach (Vector3 point in SplineWorld)
			Gizmos.DrawSphere(point, Mathf.Max(0.5f, Width * 0.5f));
	}

	/// <summary>
	/// Subclasses free what they made here; the node's own destruction (UINode's OnDestroy, which
	/// this hides from the engine's message lookup) still runs.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (s_NodeOnDestroy == null)
			s_NodeOnDestroy = typeof(UINode).GetMethod("OnDestroy", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		if (s_NodeOnDestroy != null)
			s_NodeOnDestroy.Invoke(this, null);
		else
			DoDestroy();
	}

	#endregion
}
