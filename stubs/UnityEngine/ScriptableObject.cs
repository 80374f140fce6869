// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Reflection;

namespace UnityEngine {
	/// <summary>A data object that lives outside scenes. Awake and OnEnable run when it is created.</summary>
	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type) {
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = string.Empty;
			PlayerLoop.RegisterScriptableObject(so);
			MagicMethods mm = MagicMethods.Of(type);
			foreach (MethodInfo m in new[] { mm.Awake, mm.OnEnable }) {
				if (m == null) continue;
				try {
					m.Invoke(so, BindingFlags.DoNotWrapExceptions, null, null, null);
				} catch (Exception e) {
					Debug.LogException(e, so);
				}
			}
			return so;
		}
	}
}
