using System;
using UnityEngine;

/// <summary>
/// Helpers of the UI: making node objects, null tests, springs and constraints, alignment offsets.
/// </summary>
public static class UITools
{
	// -------------------------------------------------------------------------
	#region Objects
	// -------------------------------------------------------------------------

	/// <summary>
	/// Makes a new object named _ID under the parent (a root when the parent is null) and adds the
	/// component; its Awake (DoAwake for nodes) runs at once when the object is active. A node parent
	/// links the new node (UINode.LinkChild), as lists that lay out their children expect.
	/// </summary>
	public static T CreateObject<T>(Component _Parent, string _ID) where T : Component
	{
		GameObject go = new GameObject(string.IsNullOrEmpty(_ID) ? typeof(T).Name : _ID);
		if (_Parent != null) go.transform.SetParent(_Parent.transform, false);
		T component = go.AddComponent<T>();
		UINode parent = _Parent as UINode;
		if (parent != null && component is UINode) parent.LinkChild(component as UINode);
		return component;
	}

	/// <summary>
	/// Makes the object from the prefab of that resource name under the parent; without a prefab the
	/// object is made plain, with the component added.
	/// </summary>
	public static T InstantiateObject<T>(Component _Parent, string _ID, string _FileName) where T : Component
	{
		GameObject prefab = string.IsNullOrEmpty(_FileName) ? null : Resources.Load(_FileName) as GameObject;
		if (prefab == null) return CreateObject<T>(_Parent, _ID);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = string.IsNullOrEmpty(_ID) ? prefab.name : _ID;
		if (_Parent != null) go.transform.SetParent(_Parent.transform, false);
		T component = go.GetComponent<T>();
		if (component == null) component = go.AddComponent<T>();
		return component;
	}

	/// <summary>Null, destroyed, or a node being removed.</summary>
	public static bool IsNULL(UnityEngine.Object _Object) { return ExtensionUINode.IsNULL(_Object); }

	/// <summary>Not IsNULL.</summary>
	public static bool IsNotNULL(UnityEngine.Object _Object) { return ExtensionUINode.IsNotNULL(_Object); }

	#endregion
	// -------------------------------------------------------------------------
	#region Springs
	// -------------------------------------------------------------------------

	/// <summary>Moves from towards to by a spring of that strength over the time step.</summary>
	public static float SpringLerp(float _From, float _To, float _Strength, float _DeltaTime)
	{
		if (_DeltaTime > 1f) _DeltaTime = 1f;
		int ms = Mathf.RoundToInt(_DeltaTime * 1000f);
		_DeltaTime = 0.001f * _Strength;
		for (int i = 0; i < ms; ++i) _From = Mathf.Lerp(_From, _To, _DeltaTime);
		return _From;
	}

	/// <summary>Moves from towards to by a spring of that strength over the time step.</summary>
	public static Vector2 SpringLerp(Vector2 _From, Vector2 _To, float _Strength, float _DeltaTime)
	{
		return new Vector2(SpringLerp(_From.x, _To.x, _Strength, _DeltaTime), SpringLerp(_From.y, _To.y, _Strength, _DeltaTime));
	}

	/// <summary>
	/// Slows the velocity down by a spring of that strength and returns the distance travelled in the
	/// time step; below the default velocity the velocity stays at it.
	/// </summary>
	public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime, Vector2 _DefaultVelocity)
	{
		if (_DeltaTime > 1f) _DeltaTime = 1f;
		float dampeningFactor = 1f - _Strength * 0.001f;
		int ms = Mathf.RoundToInt(_DeltaTime * 1000f);
		Vector2 offset = Vector2.zero;
		for (int i = 0; i < ms; ++i)
		{
			offset += _Velocity * 0.06f;
			_Velocity = (_Velocity - _DefaultVelocity) * dampeningFactor + _DefaultVelocity;
		}
		return offset;
	}

	/// <summary>SpringDampen towards rest.</summary>
	public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime)
	{
		return SpringDampen(ref _Velocity, _Strength, _DeltaTime, Vector2.zero);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Constraints
	// -------------------------------------------------------------------------

	/// <summary>
	/// The offset that brings the rect (min, max) inside the area (min, max); a rect larger than the
	/// area is kept covering it.
	/// </summary>
	public static Vector2 ConstrainRect(Vector2 _MinRect, Vector2 _MaxRect, Vector2 _MinArea, Vector2 _MaxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = _MaxRect.x - _MinRect.x;
		float contentY = _MaxRect.y - _MinRect.y;
		float areaX = _MaxArea.x - _MinArea.x;
		float areaY = _MaxArea.y - _MinArea.y;

		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			_MinArea.x -= diff;
			_MaxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			_MinArea.y -= diff;
			_MaxArea.y += diff;
		}

		if (_MinRect.x < _MinArea.x) offset.x += _MinArea.x - _MinRect.x;
		if (_MaxRect.x > _MaxArea.x) offset.x -= _MaxRect.x - _MaxArea.x;
		if (_MinRect.y < _MinArea.y) offset.y += _MinArea.y - _MinRect.y;
		if (_MaxRect.y > _MaxArea.y) offset.y -= _MaxRect.y - _MaxArea.y;
		return offset;
	}

	/// <summary>The offset that moves the rect so that it holds the point.</summary>
	public static Vector2 ConstrainRect(Rect _Rect, Vector2 _Point)
	{
		Vector2 offset = Vector2.zero;
		if (_Point.x < _Rect.xMin) offset.x = _Point.x - _Rect.xMin;
		else if (_Point.x > _Rect.xMax) offset.x = _Point.x - _Rect.xMax;
		if (_Point.y < _Rect.yMin) offset.y = _Point.y - _Rect.yMin;
		else if (_Point.y > _Rect.yMax) offset.y = _Point.y - _Rect.yMax;
		return offset;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Alignment
	// -------------------------------------------------------------------------

	/// <summary>The x where content of that width starts inside the rect for the alignment.</summary>
	public static float GetHorzOffset(Rect _Rect, float _Width, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
			case TextAnchor.UpperCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.LowerCenter:
				return _Rect.x + (_Rect.width - _Width) * 0.5f;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				return _Rect.xMax - _Width;
			default:
				return _Rect.x;
		}
	}

	/// <summary>The y where content of that height starts inside the rect for the alignment.</summary>
	public static float GetVertOffset(Rect _Rect, float _Height, TextAnchor _Alignment)
	{
		switch (_Alignment)
		{
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				return _Rect.y + (_Rect.height - _Height) * 0.5f;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				return _Rect.yMax - _Height;
			default:
				return _Rect.y;
		}
	}

	/// <summary>Logs how many vertices a mesh built by that type has.</summary>
	public static void LogMeshVertices(Type _Type, int _Vertices)
	{
		Print.Log(string.Format("{0} vertices: {1}", _Type == null ? "?" : _Type.Name, _Vertices));
	}

	#endregion
}
