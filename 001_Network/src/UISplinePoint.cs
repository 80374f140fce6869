using UnityEngine;

/// <summary>
/// A point on a UISpline's curve in the spline's local coordinates, with the colour there (the
/// colours of the two nodes around it, blended).
/// </summary>
public struct UISplinePoint
{
	#region Public

	public Vector3 Position;
	public Color Color;

	public UISplinePoint(Vector3 _Position, Color _Color)
	{
		Position = _Position;
		Color = _Color;
	}

	public override string ToString()
	{
		return Position.ToString();
	}

	#endregion
}
