// Stand-in for iTween (Bob Berkebile, Pixelplacement), the tween library the scripts drive with
// iTween.Hash / Hashtable arguments. It tweens for real over the engine stand-in: each call adds an
// iTween component to the target, which moves, scales or rotates its transform (or hands a value to
// "onupdate") every frame by Time.deltaTime, with iTween's easing curves and loop types.
//
// Keys honoured (case-insensitive, ints and doubles read as floats, as iTween's CleanArgs does):
//   all        "time" (1 s), "delay" (0 s, waited again before each loop leg), "easetype" (EaseType or
//              its name; easeOutExpo), "looptype" (LoopType or its name; none), "name",
//              "ignoretimescale", "onstart" / "onupdate" / "oncomplete" (a method name, sent to the
//              matching "...target" GameObject or the tweened one like SendMessage without needing
//              a receiver, with "...params"; or a delegate)
//   MoveTo     "position" (Vector3 or Transform) or "x" / "y" / "z", "islocal", "speed"
//   MoveBy     "amount" or "x" / "y" / "z" (along the object's own axes)
//   ScaleTo    "scale" (Vector3 or Transform) or "x" / "y" / "z"; ScaleFrom starts there and tweens
//              back to the present scale
//   RotateTo   "rotation" (Euler Vector3 or Transform) or "x" / "y" / "z", "islocal"
//   RotateAdd  "amount" or "x" / "y" / "z" (degrees, in the object's own space)
//   ValueTo    "from" / "to" (float, Vector2, Vector3, Color or Rect); "onupdate" gets the value
// As in iTween, "oncomplete" runs at the end of every leg of a looping tween, a new move / scale /
// rotate tween on an object replaces a running one of the same kind, and a tween pauses while its
// object is inactive. Paths, punch / shake, physics and "space" are not part of this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	#region Enums

	/// <summary>
	/// The easing curves, in iTween's order.
	/// </summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	#endregion

	#region Defaults

	/// <summary>
	/// iTween's defaults for the keys a call leaves out.
	/// </summary>
	public static class Defaults
	{
		public static float time = 1f;
		public static float delay = 0f;
		public static EaseType easeType = EaseType.easeOutExpo;
		public static LoopType loopType = LoopType.none;
		public static bool isLocal = false;
	}

	#endregion

	#region Fields

	/// <summary>
	/// Every tween alive, for StopByName and Stop().
	/// </summary>
	private static readonly List<iTween> s_Tweens = new List<iTween>();

	/// <summary>
	/// The callback methods found, by receiver type, name and value type.
	/// </summary>
	private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

	public string type = string.Empty;
	public string method = string.Empty;
	public string _name = string.Empty;
	public float time;
	public float delay;
	public EaseType easeType;
	public LoopType loopType;
	public bool isRunning;

	private Hashtable m_Args;
	private GameObject m_Target;
	private bool m_Disposed;
	private bool m_Started;
	private bool m_Reverse;
	private bool m_IsLocal;
	private bool m_IgnoreTimeScale;
	private float m_LastRealTime;
	private double m_DelayLeft;
	private double m_RunningTime;

	private Vector3 m_StartVector;
	private Vector3 m_EndVector;
	private Vector3 m_AppliedVector;
	private float[] m_StartValues;
	private float[] m_EndValues;
	private Type m_ValueType;

	#endregion

	#region Public Methods

	/// <summary>
	/// The Hashtable of key / value pairs given one after the other.
	/// </summary>
	public static Hashtable Hash(params object[] _Args)
	{
		Hashtable hashTable = new Hashtable(_Args.Length / 2);
		if (_Args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < _Args.Length - 1; i += 2)
			hashTable.Add(_Args[i], _Args[i + 1]);
		return hashTable;
	}

	/// <summary>
	/// iTween warms itself up on the object so that the first real tween does not stutter; here
	/// there is nothing to warm up.
	/// </summary>
	public static void Init(GameObject _Target)
	{
	}

	public static void MoveTo(GameObject _Target, Vector3 _Position, float _Time)
	{
		MoveTo(_Target, Hash("position", _Position, "time", _Time));
	}

	public static void MoveTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, _Args, "move", "to");
	}

	public static void MoveBy(GameObject _Target, Vector3 _Amount, float _Time)
	{
		MoveBy(_Target, Hash("amount", _Amount, "time", _Time));
	}

	public static void MoveBy(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, _Args, "move", "by");
	}

	public static void ScaleTo(GameObject _Target, Vector3 _Scale, float _Time)
	{
		ScaleTo(_Target, Hash("scale", _Scale, "time", _Time));
	}

	public static void ScaleTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, _Args, "scale", "to");
	}

	public static void ScaleFrom(GameObject _Target, Vector3 _Scale, float _Time)
	{
		ScaleFrom(_Target, Hash("scale", _Scale, "time", _Time));
	}

	/// <summary>
	/// Sets the object to the given scale at once and tweens it back to the scale it had.
	/// </summary>
	public static void ScaleFrom(GameObject _Target, Hashtable _Args)
	{
		if (_Target == null || _Args == null)
			return;
		Hashtable args = CleanArgs(_Args);
		Transform transform = _Target.transform;
		Vector3 original = transform.localScale;
		Vector3 from = original;
		if (args.Contains("scale"))
		{
			Transform scaleTransform = args["scale"] as Transform;
			from = scaleTransform != null ? scaleTransform.localScale : ToVector3(args["scale"]);
		}
		else
		{
			from = OverrideXYZ(args, from);
		}
		transform.localScale = from;
		args["scale"] = original;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		LaunchCleaned(_Target, args, "scale", "to");
	}

	public static void RotateTo(GameObject _Target, Vector3 _Rotation, float _Time)
	{
		RotateTo(_Target, Hash("rotation", _Rotation, "time", _Time));
	}

	public static void RotateTo(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, _Args, "rotate", "to");
	}

	public static void RotateAdd(GameObject _Target, Vector3 _Amount, float _Time)
	{
		RotateAdd(_Target, Hash("amount", _Amount, "time", _Time));
	}

	public static void RotateAdd(GameObject _Target, Hashtable _Args)
	{
		Launch(_Target, _Args, "rotate", "add");
	}

	/// <summary>
	/// Tweens a value from "from" to "to" and hands each step to "onupdate".
	/// </summary>
	public static void ValueTo(GameObject _Target, Hashtable _Args)
	{
		if (_Args == null)
			return;
		if (!_Args.ContainsKey("onupdate") || !_Args.ContainsKey("from") || !_Args.ContainsKey("to"))
		{
			Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.  The supplied 'onupdate' callback must accept a single argument that is the same type as the supplied 'from' and 'to' properties!");
			return;
		}
		Launch(_Target, _Args, "value", string.Empty);
	}

	/// <summary>
	/// Stops every tween.
	/// </summary>
	public static void Stop()
	{
		foreach (iTween tween in Live())
			tween.Dispose();
	}

	/// <summary>
	/// Stops the tweens running on the object.
	/// </summary>
	public static void Stop(GameObject _Target)
	{
		if (_Target == null)
			return;
		foreach (iTween tween in Live())
		{
			if (!tween.m_Disposed && tween.IsOn(_Target))
				tween.Dispose();
		}
	}

	public static void Stop(GameObject _Target, bool _IncludeChildren)
	{
		Stop(_Target);
		if (!_IncludeChildren || _Target == null)
			return;
		foreach (Transform child in _Target.transform)
			Stop(child.gameObject, true);
	}

	/// <summary>
	/// Stops every tween given that "name".
	/// </summary>
	public static void StopByName(string _Name)
	{
		foreach (iTween tween in Live())
		{
			if (!tween.m_Disposed && tween._name == _Name)
				tween.Dispose();
		}
	}

	/// <summary>
	/// Stops the tweens on the object given that "name".
	/// </summary>
	public static void StopByName(GameObject _Target, string _Name)
	{
		if (_Target == null)
			return;
		foreach (iTween tween in Live())
		{
			if (!tween.m_Disposed && tween._name == _Name && tween.IsOn(_Target))
				tween.Dispose();
		}
	}

	/// <summary>
	/// The number of tweens running or waiting on the object.
	/// </summary>
	public static int Count(GameObject _Target)
	{
		int count = 0;
		foreach (iTween tween in Live())
		{
			if (!tween.m_Disposed && tween.IsOn(_Target))
				count++;
		}
		return count;
	}

	#endregion

	/// <summary>
	/// The tweens alive, dropping those whose object is gone.
	/// </summary>
	private static iTween[] Live()
	{
		s_Tweens.RemoveAll(_Tween => _Tween == null);
		return s_Tweens.ToArray();
	}

	#region Launch

	private static void Launch(GameObject _Target, Hashtable _Args, string _Type, string _Method)
	{
		if (_Target == null || _Args == null)
			return;
		LaunchCleaned(_Target, CleanArgs(_Args), _Type, _Method);
	}

	private static void LaunchCleaned(GameObject _Target, Hashtable _Args, string _Type, string _Method)
	{
		iTween tween = _Target.AddComponent<iTween>();
		tween.Setup(_Args, _Type, _Method);
	}

	/// <summary>
	/// A copy of the arguments with lower-case keys and ints and doubles as floats, so that the
	/// caller may change its table afterwards.
	/// </summary>
	private static Hashtable CleanArgs(Hashtable _Args)
	{
		Hashtable args = new Hashtable(_Args.Count);
		foreach (DictionaryEntry item in _Args)
		{
			object value = item.Value;
			if (value is int)
				value = (float)(int)value;
			else if (value is double)
				value = (float)(double)value;
			else if (value is long)
				value = (float)(long)value;
			args[item.Key.ToString().ToLowerInvariant()] = value;
		}
		return args;
	}

	private void Setup(Hashtable _Args, string _Type, string _Method)
	{
		m_Args = _Args;
		m_Target = gameObject;
		type = _Type;
		method = _Method;
		_name = m_Args.Contains("name") ? m_Args["name"] as string ?? string.Empty : string.Empty;
		time = m_Args.Contains("time") ? ToFloat(m_Args["time"], Defaults.time) : Defaults.time;
		delay = m_Args.Contains("delay") ? ToFloat(m_Args["delay"], Defaults.delay) : Defaults.delay;
		easeType = ReadEnum(m_Args, "easetype", Defaults.easeType);
		loopType = ReadEnum(m_Args, "looptype", Defaults.loopType);
		m_IsLocal = m_Args.Contains("islocal") ? (bool)m_Args["islocal"] : Defaults.isLocal;
		m_IgnoreTimeScale = m_Args.Contains("ignoretimescale") && (bool)m_Args["ignoretimescale"];
		m_DelayLeft = delay;
		m_LastRealTime = Time.realtimeSinceStartup;
		s_Tweens.Add(this);
	}

	private static T ReadEnum<T>(Hashtable _Args, string _Key, T _Default) where T : struct
	{
		if (!_Args.Contains(_Key) || _Args[_Key] == null)
			return _Default;
		object value = _Args[_Key];
		if (value is T)
			return (T)value;
		T parsed;
		if (Enum.TryParse<T>(value.ToString(), true, out parsed))
			return parsed;
		Debug.LogWarning("iTween: Unsupported " + _Key + " supplied! Default will be used.");
		return _Default;
	}

	private static float ToFloat(object _Value, float _Default)
	{
		if (_Value is float)
			return (float)_Value;
		try
		{
			return Convert.ToSingle(_Value, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return _Default;
		}
	}

	private static Vector3 ToVector3(object _Value)
	{
		if (_Value is Vector2)
			return (Vector2)_Value;
		return (Vector3)_Value;
	}

	private static Vector3 OverrideXYZ(Hashtable _Args, Vector3 _Vector)
	{
		if (_Args.Contains("x"))
			_Vector.x = ToFloat(_Args["x"], _Vector.x);
		if (_Args.Contains("y"))
			_Vector.y = ToFloat(_Args["y"], _Vector.y);
		if (_Args.Contains("z"))
			_Vector.z = ToFloat(_Args["z"], _Vector.z);
		return _Vector;
	}

	private bool IsOn(GameObject _Target)
	{
		return !ReferenceEquals(m_Target, null) && ReferenceEquals(m_Target, _Target);
	}

	#endregion

	#region Frame

	private void Update()
	{
		if (m_Disposed)
			return;
		if (m_Args == null)
		{
			// A copy made by Instantiate: nothing to tween.
			Dispose();
			return;
		}
		double step;
		if (m_IgnoreTimeScale)
		{
			step = Time.realtimeSinceStartup - m_LastRealTime;
			m_LastRealTime = Time.realtimeSinceStartup;
		}
		else
		{
			step = Time.deltaTime;
		}

		if (!isRunning)
		{
			m_DelayLeft -= step;
			if (m_DelayLeft > 1e-6)
				return;
			step = -m_DelayLeft;
			m_DelayLeft = 0;
			try
			{
				TweenStart();
			}
			catch (InvalidCastException e)
			{
				// A key of the wrong type: iTween gives the tween up.
				Debug.LogError("iTween Error: " + type + " " + method + " on " + name + ": " + e.Message);
				Dispose();
			}
			if (m_Disposed)
				return;
		}

		m_RunningTime += step;
		bool finished = time <= 0f || m_RunningTime >= time - 1e-4;
		float percentage = finished ? 1f : (float)(m_RunningTime / time);
		Apply(m_Reverse ? 1f - percentage : percentage);
		CallBack("onupdate");
		if (finished && !m_Disposed)
			TweenComplete();
	}

	private void TweenStart()
	{
		if (!m_Started)
		{
			m_Started = true;
			ConflictCheck();
			if (m_Disposed)
				return;
			GenerateTargets();
		}
		isRunning = true;
		m_RunningTime = 0;
		CallBack("onstart");
	}

	private void TweenComplete()
	{
		isRunning = false;
		double overrun = Math.Max(0, m_RunningTime - time);
		if (loopType == LoopType.none)
		{
			Dispose();
		}
		else
		{
			if (loopType == LoopType.loop)
				Apply(0f);
			else
				m_Reverse = !m_Reverse;
			// The next leg waits the delay again; time already past the end counts towards it.
			m_DelayLeft = delay - overrun;
		}
		CallBack("oncomplete");
	}

	/// <summary>
	/// A new move / scale / rotate tween replaces a running one of the same kind, unless it is the
	/// very same tween started again, which then gives way.
	/// </summary>
	private void ConflictCheck()
	{
		if (type == "value")
			return;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other == this || other.m_Disposed || !other.isRunning || other.type != type || other.method != method)
				continue;
			if (SameArgs(other.m_Args, m_Args))
			{
				Dispose();
				return;
			}
			other.Dispose();
		}
	}

	private static bool SameArgs(Hashtable _A, Hashtable _B)
	{
		if (_A.Count != _B.Count)
			return false;
		foreach (DictionaryEntry entry in _B)
		{
			if (!_A.Contains(entry.Key))
				return false;
			if ((string)entry.Key != "id" && !object.Equals(_A[entry.Key], entry.Value))
				return false;
		}
		return true;
	}

	private void Dispose()
	{
		if (m_Disposed)
			return;
		m_Disposed = true;
		isRunning = false;
		s_Tweens.Remove(this);
		if (this != null)
			Destroy(this);
	}

	private void OnDestroy()
	{
		m_Disposed = true;
		isRunning = false;
		s_Tweens.Remove(this);
	}

	#endregion

	#region Targets

	private void GenerateTargets()
	{
		Transform transform = this.transform;
		switch (type + "/" + method)
		{
			case "move/to":
				m_StartVector = m_IsLocal ? transform.localPosition : transform.position;
				m_EndVector = m_StartVector;
				if (m_Args.Contains("position"))
				{
					Transform positionTransform = m_Args["position"] as Transform;
					m_EndVector = positionTransform != null ? (m_IsLocal ? positionTransform.localPosition : positionTransform.position) : ToVector3(m_Args["position"]);
				}
				else
				{
					m_EndVector = OverrideXYZ(m_Args, m_EndVector);
				}
				if (m_Args.Contains("speed"))
				{
					float speed = ToFloat(m_Args["speed"], 0f);
					if (speed > 0f)
						time = (m_EndVector - m_StartVector).magnitude / speed;
				}
				break;
			case "move/by":
			case "rotate/add":
				m_StartVector = Vector3.zero;
				m_EndVector = m_Args.Contains("amount") ? ToVector3(m_Args["amount"]) : OverrideXYZ(m_Args, Vector3.zero);
				m_AppliedVector = Vector3.zero;
				break;
			case "scale/to":
				m_StartVector = transform.localScale;
				m_EndVector = m_StartVector;
				if (m_Args.Contains("scale"))
				{
					Transform scaleTransform = m_Args["scale"] as Transform;
					m_EndVector = scaleTransform != null ? scaleTransform.localScale : ToVector3(m_Args["scale"]);
				}
				else
				{
					m_EndVector = OverrideXYZ(m_Args, m_EndVector);
				}
				break;
			case "rotate/to":
				m_StartVector = m_IsLocal ? transform.localEulerAngles : transform.eulerAngles;
				m_EndVector = m_StartVector;
				if (m_Args.Contains("rotation"))
				{
					Transform rotationTransform = m_Args["rotation"] as Transform;
					m_EndVector = rotationTransform != null ? (m_IsLocal ? rotationTransform.localEulerAngles : rotationTransform.eulerAngles) : ToVector3(m_Args["rotation"]);
				}
				else
				{
					m_EndVector = OverrideXYZ(m_Args, m_EndVector);
				}
				// The shortest way round, as iTween turns.
				m_EndVector = new Vector3(Clerp(m_StartVector.x, m_EndVector.x, 1f), Clerp(m_StartVector.y, m_EndVector.y, 1f), Clerp(m_StartVector.z, m_EndVector.z, 1f));
				break;
			case "value/":
				object from = m_Args["from"];
				object to = m_Args["to"];
				m_ValueType = from == null ? typeof(float) : from.GetType();
				m_StartValues = ToValues(from, m_ValueType);
				m_EndValues = ToValues(to, m_ValueType);
				break;
		}
	}

	private static float[] ToValues(object _Value, Type _Type)
	{
		if (_Type == typeof(Vector2))
		{
			Vector2 v = _Value is Vector3 ? (Vector2)(Vector3)_Value : (Vector2)_Value;
			return new float[] { v.x, v.y };
		}
		if (_Type == typeof(Vector3))
		{
			Vector3 v = _Value is Vector2 ? (Vector3)(Vector2)_Value : (Vector3)_Value;
			return new float[] { v.x, v.y, v.z };
		}
		if (_Type == typeof(Color))
		{
			Color c = (Color)_Value;
			return new float[] { c.r, c.g, c.b, c.a };
		}
		if (_Type == typeof(Rect))
		{
			Rect r = (Rect)_Value;
			return new float[] { r.x, r.y, r.width, r.height };
		}
		return new float[] { ToFloat(_Value, 0f) };
	}

	private object FromValues(float[] _Values)
	{
		if (m_ValueType == typeof(Vector2))
			return new Vector2(_Values[0], _Values[1]);
		if (m_ValueType == typeof(Vector3))
			return new Vector3(_Values[0], _Values[1], _Values[2]);
		if (m_ValueType == typeof(Color))
			return new Color(_Values[0], _Values[1], _Values[2], _Values[3]);
		if (m_ValueType == typeof(Rect))
			return new Rect(_Values[0], _Values[1], _Values[2], _Values[3]);
		return _Values[0];
	}

	/// <summary>
	/// Puts the tweened property where the eased curve is at _Percentage.
	/// </summary>
	private void Apply(float _Percentage)
	{
		Transform transform = this.transform;
		switch (type + "/" + method)
		{
			case "move/to":
				{
					Vector3 position = EaseVector(m_StartVector, m_EndVector, _Percentage);
					if (m_IsLocal)
						transform.localPosition = position;
					else
						transform.position = position;
				}
				break;
			case "move/by":
				{
					Vector3 current = EaseVector(m_StartVector, m_EndVector, _Percentage);
					transform.Translate(current - m_AppliedVector);
					m_AppliedVector = current;
				}
				break;
			case "rotate/add":
				{
					Vector3 current = EaseVector(m_StartVector, m_EndVector, _Percentage);
					transform.Rotate(current - m_AppliedVector);
					m_AppliedVector = current;
				}
				break;
			case "scale/to":
				transform.localScale = EaseVector(m_StartVector, m_EndVector, _Percentage);
				break;
			case "rotate/to":
				{
					Vector3 euler = EaseVector(m_StartVector, m_EndVector, _Percentage);
					if (m_IsLocal)
						transform.localRotation = Quaternion.Euler(euler);
					else
						transform.rotation = Quaternion.Euler(euler);
				}
				break;
			case "value/":
				{
					float[] values = new float[m_StartValues.Length];
					for (int i = 0; i < values.Length; i++)
						values[i] = _Percentage >= 1f ? m_EndValues[i] : (_Percentage <= 0f ? m_StartValues[i] : Ease(easeType, m_StartValues[i], m_EndValues[i], _Percentage));
					m_Args["onupdateparams"] = FromValues(values);
				}
				break;
		}
	}

	private Vector3 EaseVector(Vector3 _Start, Vector3 _End, float _Percentage)
	{
		// Dialled in at the ends, as iTween does, since some curves (easeOutExpo) stop just short.
		if (_Percentage >= 1f)
			return _End;
		if (_Percentage <= 0f)
			return _Start;
		return new Vector3(Ease(easeType, _Start.x, _End.x, _Percentage), Ease(easeType, _Start.y, _End.y, _Percentage), Ease(easeType, _Start.z, _End.z, _Percentage));
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// Runs "onstart" / "onupdate" / "oncomplete": a method name is sent to the "...target" object
	/// (the tweened one by default) with "...params", and needs no receiver; a delegate is invoked.
	/// </summary>
	private void CallBack(string _CallbackType)
	{
		if (m_Args == null || !m_Args.Contains(_CallbackType))
			return;
		object callback = m_Args[_CallbackType];
		object parameter = m_Args.Contains(_CallbackType + "params") ? m_Args[_CallbackType + "params"] : null;
		Delegate handler = callback as Delegate;
		if (handler != null)
		{
			ParameterInfo[] parameters = handler.Method.GetParameters();
			try
			{
				if (parameters.Length == 0)
					handler.DynamicInvoke();
				else
					handler.DynamicInvoke(Fit(parameter, parameters[0].ParameterType));
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return;
		}
		string methodName = callback as string;
		if (methodName == null)
		{
			Debug.LogError("iTween Error: Callback method references must be passed as a String!");
			Dispose();
			return;
		}
		GameObject target = m_Args.Contains(_CallbackType + "target") ? m_Args[_CallbackType + "target"] as GameObject : m_Target;
		SendMessageDontRequireReceiver(target, methodName, parameter);
	}

	private static void SendMessageDontRequireReceiver(GameObject _Target, string _MethodName, object _Value)
	{
		if (_Target == null || !_Target.activeInHierarchy)
			return;
		foreach (MonoBehaviour behaviour in _Target.GetComponents<MonoBehaviour>())
		{
			if (behaviour == null)
				continue;
			MethodInfo method = FindMethod(behaviour.GetType(), _MethodName, _Value);
			if (method == null)
				continue;
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new object[] { Fit(_Value, parameters[0].ParameterType) };
			try
			{
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>
	/// The method of that name on the type or its bases taking the value (or nothing).
	/// </summary>
	private static MethodInfo FindMethod(Type _Type, string _Name, object _Value)
	{
		string key = _Type.AssemblyQualifiedName + "|" + _Name + "|" + (_Value == null ? "null" : _Value.GetType().FullName);
		MethodInfo cached;
		if (s_Methods.TryGetValue(key, out cached))
			return cached;
		cached = LookUpMethod(_Type, _Name, _Value);
		s_Methods[key] = cached;
		return cached;
	}

	private static MethodInfo LookUpMethod(Type _Type, string _Name, object _Value)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		MethodInfo noArgs = null;
		for (Type t = _Type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != _Name || m.IsAbstract || m.ContainsGenericParameters)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && Fits(_Value, ps[0].ParameterType))
					return m;
				if (ps.Length == 0 && noArgs == null)
					noArgs = m;
			}
			if (noArgs != null)
				return noArgs;
		}
		return noArgs;
	}

	private static bool Fits(object _Value, Type _Type)
	{
		if (_Value == null)
			return !_Type.IsValueType;
		if (_Type.IsInstanceOfType(_Value))
			return true;
		if ((_Value is Vector2 && _Type == typeof(Vector3)) || (_Value is Vector3 && _Type == typeof(Vector2)))
			return true;
		return _Value is IConvertible && _Type.IsPrimitive && _Type != typeof(bool) && _Type != typeof(char) && !(_Value is string) && !(_Value is bool);
	}

	private static object Fit(object _Value, Type _Type)
	{
		if (_Value == null)
			return _Type.IsValueType ? Activator.CreateInstance(_Type) : null;
		if (_Type.IsInstanceOfType(_Value))
			return _Value;
		if (_Value is Vector2 && _Type == typeof(Vector3))
			return (Vector3)(Vector2)_Value;
		if (_Value is Vector3 && _Type == typeof(Vector2))
			return (Vector2)(Vector3)_Value;
		try
		{
			return Convert.ChangeType(_Value, _Type, System.Globalization.CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return _Value;
		}
	}

	#endregion

	#region Easing

	/// <summary>
	/// iTween's easing curves: the value between _Start and _End at _Value (0..1).
	/// </summary>
	public static float Ease(EaseType _EaseType, float _Start, float _End, float _Value)
	{
		switch (_EaseType)
		{
			case EaseType.easeInQuad: return EaseInQuad(_Start, _End, _Value);
			case EaseType.easeOutQuad: return EaseOutQuad(_Start, _End, _Value);
			case EaseType.easeInOutQuad: return EaseInOutQuad(_Start, _End, _Value);
			case EaseType.easeInCubic: return (_End - _Start) * _Value * _Value * _Value + _Start;
			case EaseType.easeOutCubic: { float v = _Value - 1f; return (_End - _Start) * (v * v * v + 1f) + _Start; }
			case EaseType.easeInOutCubic:
				{
					float v = _Value / 0.5f; float e = _End - _Start;
					if (v < 1f) return e * 0.5f * v * v * v + _Start;
					v -= 2f; return e * 0.5f * (v * v * v + 2f) + _Start;
				}
			case EaseType.easeInQuart: return (_End - _Start) * _Value * _Value * _Value * _Value + _Start;
			case EaseType.easeOutQuart: { float v = _Value - 1f; return -(_End - _Start) * (v * v * v * v - 1f) + _Start; }
			case EaseType.easeInOutQuart:
				{
					float v = _Value / 0.5f; float e = _End - _Start;
					if (v < 1f) return e * 0.5f * v * v * v * v + _Start;
					v -= 2f; return -e * 0.5f * (v * v * v * v - 2f) + _Start;
				}
			case EaseType.easeInQuint: return (_End - _Start) * _Value * _Value * _Value * _Value * _Value + _Start;
			case EaseType.easeOutQuint: { float v = _Value - 1f; return (_End - _Start) * (v * v * v * v * v + 1f) + _Start; }
			case EaseType.easeInOutQuint:
				{
					float v = _Value / 0.5f; float e = _End - _Start;
					if (v < 1f) return e * 0.5f * v * v * v * v * v + _Start;
					v -= 2f; return e * 0.5f * (v * v * v * v * v + 2f) + _Start;
				}
			case EaseType.easeInSine: { float e = _End - _Start; return -e * (float)Math.Cos(_Value * (Math.PI * 0.5)) + e + _Start; }
			case EaseType.easeOutSine: return (_End - _Start) * (float)Math.Sin(_Value * (Math.PI * 0.5)) + _Start;
			case EaseType.easeInOutSine: return -(_End - _Start) * 0.5f * ((float)Math.Cos(Math.PI * _Value) - 1f) + _Start;
			case EaseType.easeInExpo: return (_End - _Start) * (float)Math.Pow(2, 10 * (_Value - 1)) + _Start;
			case EaseType.easeOutExpo: return (_End - _Start) * (-(float)Math.Pow(2, -10 * _Value) + 1f) + _Start;
			case EaseType.easeInOutExpo:
				{
					float v = _Value / 0.5f; float e = _End - _Start;
					if (v < 1f) return e * 0.5f * (float)Math.Pow(2, 10 * (v - 1)) + _Start;
					v--; return e * 0.5f * (-(float)Math.Pow(2, -10 * v) + 2f) + _Start;
				}
			case EaseType.easeInCirc: return -(_End - _Start) * ((float)Math.Sqrt(Math.Max(0f, 1f - _Value * _Value)) - 1f) + _Start;
			case EaseType.easeOutCirc: { float v = _Value - 1f; return (_End - _Start) * (float)Math.Sqrt(Math.Max(0f, 1f - v * v)) + _Start; }
			case EaseType.easeInOutCirc:
				{
					float v = _Value / 0.5f; float e = _End - _Start;
					if (v < 1f) return -e * 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - v * v)) - 1f) + _Start;
					v -= 2f; return e * 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - v * v)) + 1f) + _Start;
				}
			case EaseType.spring:
				{
					float v = Mathf.Clamp01(_Value);
					v = ((float)Math.Sin(v * Math.PI * (0.2f + 2.5f * v * v * v)) * (float)Math.Pow(1f - v, 2.2f) + v) * (1f + (1.2f * (1f - v)));
					return _Start + (_End - _Start) * v;
				}
			case EaseType.easeInBounce: return EaseInBounce(_Start, _End, _Value);
			case EaseType.easeOutBounce: return EaseOutBounce(_Start, _End, _Value);
			case EaseType.easeInOutBounce:
				{
					float e = _End - _Start;
					if (_Value < 0.5f) return EaseInBounce(0f, e, _Value * 2f) * 0.5f + _Start;
					return EaseOutBounce(0f, e, _Value * 2f - 1f) * 0.5f + e * 0.5f + _Start;
				}
			case EaseType.easeInBack: { const float s = 1.70158f; return (_End - _Start) * _Value * _Value * ((s + 1f) * _Value - s) + _Start; }
			case EaseType.easeOutBack: { const float s = 1.70158f; float v = _Value - 1f; return (_End - _Start) * (v * v * ((s + 1f) * v + s) + 1f) + _Start; }
			case EaseType.easeInOutBack:
				{
					float s = 1.70158f * 1.525f; float e = _End - _Start; float v = _Value / 0.5f;
					if (v < 1f) return e * 0.5f * (v * v * ((s + 1f) * v - s)) + _Start;
					v -= 2f; return e * 0.5f * (v * v * ((s + 1f) * v + s) + 2f) + _Start;
				}
			case EaseType.easeInElastic: return EaseElastic(_Start, _End, _Value, -1);
			case EaseType.easeOutElastic: return EaseElastic(_Start, _End, _Value, 1);
			case EaseType.easeInOutElastic: return EaseElastic(_Start, _End, _Value, 0);
			default: return Mathf.Lerp(_Start, _End, _Value);
		}
	}

	private static float EaseInQuad(float _Start, float _End, float _Value)
	{
		return (_End - _Start) * _Value * _Value + _Start;
	}

	private static float EaseOutQuad(float _Start, float _End, float _Value)
	{
		return -(_End - _Start) * _Value * (_Value - 2f) + _Start;
	}

	private static float EaseInOutQuad(float _Start, float _End, float _Value)
	{
		float v = _Value / 0.5f;
		float e = _End - _Start;
		if (v < 1f)
			return e * 0.5f * v * v + _Start;
		v--;
		return -e * 0.5f * (v * (v - 2f) - 1f) + _Start;
	}

	private static float EaseInBounce(float _Start, float _End, float _Value)
	{
		float e = _End - _Start;
		return e - EaseOutBounce(0f, e, 1f - _Value) + _Start;
	}

	private static float EaseOutBounce(float _Start, float _End, float _Value)
	{
		float v = _Value;
		float e = _End - _Start;
		if (v < (1f / 2.75f))
			return e * (7.5625f * v * v) + _Start;
		if (v < (2f / 2.75f))
		{
			v -= (1.5f / 2.75f);
			return e * (7.5625f * v * v + 0.75f) + _Start;
		}
		if (v < (2.5f / 2.75f))
		{
			v -= (2.25f / 2.75f);
			return e * (7.5625f * v * v + 0.9375f) + _Start;
		}
		v -= (2.625f / 2.75f);
		return e * (7.5625f * v * v + 0.984375f) + _Start;
	}

	/// <summary>
	/// The elastic curves: _Kind -1 in, 1 out, 0 in-out.
	/// </summary>
	private static float EaseElastic(float _Start, float _End, float _Value, int _Kind)
	{
		float e = _End - _Start;
		if (_Value == 0f)
			return _Start;
		const float p = 0.3f;
		float a = e;
		float s = p / 4f;
		if (a == 0f)
			return _Start;
		if (_Kind < 0)
		{
			if (_Value >= 1f) return _Start + e;
			float v = _Value - 1f;
			return -(a * (float)Math.Pow(2, 10 * v) * (float)Math.Sin((v - s) * (2 * Math.PI) / p)) + _Start;
		}
		if (_Kind > 0)
		{
			if (_Value >= 1f) return _Start + e;
			return a * (float)Math.Pow(2, -10 * _Value) * (float)Math.Sin((_Value - s) * (2 * Math.PI) / p) + e + _Start;
		}
		float w = _Value / 0.5f;
		if (w >= 2f) return _Start + e;
		if (w < 1f)
		{
			w -= 1f;
			return -0.5f * (a * (float)Math.Pow(2, 10 * w) * (float)Math.Sin((w - s) * (2 * Math.PI) / p)) + _Start;
		}
		w -= 1f;
		return a * (float)Math.Pow(2, -10 * w) * (float)Math.Sin((w - s) * (2 * Math.PI) / p) * 0.5f + e + _Start;
	}

	/// <summary>
	/// iTween's lerp of angles in degrees, the short way round.
	/// </summary>
	private static float Clerp(float _Start, float _End, float _Value)
	{
		const float half = 180f;
		if ((_End - _Start) < -half)
			return _Start + ((360f - _Start) + _End) * _Value;
		if ((_End - _Start) > half)
			return _Start - ((360f - _End) + _Start) * _Value;
		return _Start + (_End - _Start) * _Value;
	}

	#endregion
}
