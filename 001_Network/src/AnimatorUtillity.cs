using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Applies the curves of a UI animation clip to a bound node at a time. Transform curves
/// (m_LocalPosition, m_LocalScale, m_LocalRotation, localEulerAngles(Raw/Baked) .x/.y/.z/.w) move
/// the transform, m_IsActive switches the GameObject, and any other property is set on the
/// component of the curve's type: a field or property of that name (a field marked with
/// [AnimationProperty] is set through the property it names), a bool from a value above 0.5 and
/// an int rounded.
/// </summary>
public static class AnimatorUtillity
{
	#region Fields

	private const BindingFlags MEMBER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	private static readonly Dictionary<string, MemberInfo> s_Members = new Dictionary<string, MemberInfo>();

	#endregion

	#region Public

	/// <summary>Applies every curve of the binding at _Time.</summary>
	public static void Sample(UIAnimator.NodeAnimationBinding _Binding, float _Time)
	{
		Transform transform = _Binding.Transform;
		if (transform == null || _Binding.Curves == null)
			return;
		foreach (AnimationCurveInfo curve in _Binding.Curves)
		{
			if (curve == null || curve.Curve == null || string.IsNullOrEmpty(curve.PropertyName))
				continue;
			try
			{
				Apply(transform, curve.Type, curve.PropertyName, curve.Evaluate(_Time));
			}
			catch (Exception e)
			{
				Print.LogError("[AnimatorUtillity] " + curve.PropertyName + " on " + transform.name + ": " + e.Message);
			}
		}
	}

	/// <summary>Sets one animated property of the object at _Transform to _Value.</summary>
	public static void Apply(Transform _Transform, Type _Type, string _Property, float _Value)
	{
		string prop = _Property;
		string axis = null;
		int dot = _Property.LastIndexOf('.');
		if (dot > 0)
		{
			prop = _Property.Substring(0, dot);
			axis = _Property.Substring(dot + 1);
		}
		if (_Type == null || _Type == typeof(Transform))
		{
			if (ApplyTransform(_Transform, prop, axis, _Value))
				return;
		}
		if (_Type == null || _Type == typeof(GameObject))
		{
			if (_Property == "m_IsActive")
			{
				bool active = _Value > 0.5f;
				if (_Transform.gameObject.activeSelf != active)
					_Transform.gameObject.SetActive(active);
				return;
			}
		}
		Component component = null;
		if (_Type != null && typeof(Component).IsAssignableFrom(_Type))
			component = _Transform.GetComponent(_Type);
		if (component == null)
			component = _Transform.GetComponent<UINode>();
		if (component == null)
			return;
		SetMember(component, prop, axis, _Value);
	}

	#endregion

	#region Private

	private static bool ApplyTransform(Transform _Transform, string _Prop, string _Axis, float _Value)
	{
		switch (_Prop)
		{
			case "m_LocalPosition":
				_Transform.localPosition = SetAxis(_Transform.localPosition, _Axis, _Value);
				return true;
			case "m_LocalScale":
				_Transform.localScale = SetAxis(_Transform.localScale, _Axis, _Value);
				return true;
			case "localEulerAngles":
			case "localEulerAnglesRaw":
			case "localEulerAnglesBaked":
				_Transform.localEulerAngles = SetAxis(_Transform.localEulerAngles, _Axis, _Value);
				return true;
			case "m_LocalRotation":
				Quaternion q = _Transform.localRotation;
				if (_Axis == "x") q.x = _Value;
				else if (_Axis == "y") q.y = _Value;
				else if (_Axis == "z") q.z = _Value;
				else if (_Axis == "w") q.w = _Value;
				_Transform.localRotation = q;
				return true;
		}
		return false;
	}

	private static Vector3 SetAxis(Vector3 _Vector, string _Axis, float _Value)
	{
		if (_Axis == "x") _Vector.x = _Value;
		else if (_Axis == "y") _Vector.y = _Value;
		else if (_Axis == "z") _Vector.z = _Value;
		return _Vector;
	}

	/// <summary>Sets the field or property _Name (an axis of a vector or colour member when _Axis is given).</summary>
	private static void SetMember(object _Target, string _Name, string _Axis, float _Value)
	{
		MemberInfo member = FindMember(_Target.GetType(), _Name);
		if (member == null)
		{
			// "m_Color.a" style paths whose last part is no axis: try the whole path as a name
			if (_Axis != null)
				member = FindMember(_Target.GetType(), _Name + "." + _Axis);
			if (member == null)
				return;
			_Axis = null;
		}
		FieldInfo field = member as FieldInfo;
		PropertyInfo property = member as PropertyInfo;
		Type type = field != null ? field.FieldType : property.PropertyType;
		object current = field != null ? field.GetValue(_Target) : (property.CanRead ? property.GetValue(_Target, null) : null);
		object value = Convert(type, current, _Axis, _Value);
		if (value == null)
			return;
		if (field != null)
			field.SetValue(_Target, value);
		else if (property.CanWrite)
			property.SetValue(_Target, value, null);
	}

	private static object Convert(Type _Type, object _Current, string _Axis, float _Value)
	{
		if (_Type == typeof(float)) return _Value;
		if (_Type == typeof(bool)) return _Value > 0.5f;
		if (_Type == typeof(int)) return Mathf.RoundToInt(_Value);
		if (_Type == typeof(double)) return (double)_Value;
		if (_Type == typeof(Vector3))
			return SetAxis(_Current is Vector3 ? (Vector3)_Current : Vector3.zero, _Axis, _Value);
		if (_Type == typeof(Vector2))
		{
			Vector2 v = _Current is Vector2 ? (Vector2)_Current : Vector2.zero;
			if (_Axis == "x") v.x = _Value; else if (_Axis == "y") v.y = _Value;
			return v;
		}
		if (_Type == typeof(Color))
		{
			Color c = _Current is Color ? (Color)_Current : Color.white;
			if (_Axis == "r") c.r = _Value; else if (_Axis == "g") c.g = _Value; else if (_Axis == "b") c.b = _Value; else if (_Axis == "a") c.a = _Value;
			return c;
		}
		return null;
	}

	/// <summary>The member an animation sets for _Name: the property named by an [AnimationProperty]
	/// field of that name, else the field, else a property of that name (cached per type).</summary>
	private static MemberInfo FindMember(Type _Type, string _Name)
	{
		string key = _Type.FullName + ":" + _Name;
		MemberInfo member;
		if (s_Members.TryGetValue(key, out member))
			return member;
		for (Type type = _Type; type != null && member == null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(_Name, MEMBER_FLAGS | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				AnimationPropertyAttribute attribute = Attribute.GetCustomAttribute(field, typeof(AnimationPropertyAttribute)) as AnimationPropertyAttribute;
				PropertyInfo target = attribute != null ? _Type.GetProperty(attribute.PropertyName, MEMBER_FLAGS) : null;
				member = target != null ? (MemberInfo)target : field;
			}
		}
		if (member == null)
			member = _Type.GetProperty(_Name, MEMBER_FLAGS);
		s_Members[key] = member;
		return member;
	}

	#endregion
}
