using System;
using UnityEngine;

/// <summary>
/// A control node of a UISpline: its position in the spline's local coordinates, its tangent
/// (the curve leaves the node towards Position + Tangent and arrives from Position - Tangent) and
/// its colour.
/// </summary>
[Serializable]
public class UISplineNode
{
	#region Fields

	public Vector3 Position = Vector3.zero;
	public Vector3 Tangent = Vector3.zero;
	public Color Color = Color.white;

	#endregion

	#region Public

	public UISplineNode() { }

	public UISplineNode(Vector3 _Position, Vector3 _Tangent)
	{
		Position = _Position;
		Tangent = _Tangent;
	}

	public UISplineNode(Vector3 _Position, Vector3 _Tangent, Color _Color) : this(_Position, _Tangent)
	{
		Color = _Color;
	}

	/// <summary>A copy of the node.</summary>
	public UISplineNode Clone()
	{
		return new UISplineNode(Position, Tangent, Color);
	}

	#endregion
}
