// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The base of the scripts. The player loop finds Awake, OnEnable, Start, Update, LateUpdate, OnGUI, FixedUpdate, OnDisable,
	/// OnDestroy, OnApplicationQuit and OnApplicationPause by reflection, whatever their visibility.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool m_Awoken;
		internal bool m_Started;
		/// <summary>OnEnable ran and OnDisable has not run since.</summary>
		internal bool m_EnabledState;

		/// <summary>Starts a coroutine; it runs at once up to its first yield. Null (with an error logged) when the GameObject is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			return StartCoroutineInternal(routine, null);
		}

		/// <summary>Starts the coroutine method of that name; StopCoroutine(name) can stop it.</summary>
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>Starts the coroutine method of that name, passing it the value; StopCoroutine(name) can stop it.</summary>
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = MagicMethods.FindMessage(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null);
			return StartCoroutineInternal(routine, methodName);
		}

		internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName) {
			if (m_Destroyed) return null;
			if (m_GameObject == null || !m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			PlayerLoop.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		/// <summary>Stops the coroutine running that enumerator.</summary>
		public void StopCoroutine(IEnumerator routine) {
			if (routine == null) return;
			foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray()) {
				if (c.m_Owner == this && c.m_Routine == routine) c.Stop();
			}
		}

		/// <summary>Stops the coroutine.</summary>
		public void StopCoroutine(Coroutine routine) {
			if (routine != null && routine.m_Owner == this) routine.Stop();
		}

		/// <summary>Stops the coroutines started by that method name.</summary>
		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray()) {
				if (c.m_Owner == this && c.m_MethodName == methodName) c.Stop();
			}
		}

		/// <summary>Stops every coroutine running on this behaviour.</summary>
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this); }

		/// <summary>Calls the method of that name after <paramref name="time"/> seconds of game time.</summary>
		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }

		/// <summary>Calls the method of that name after <paramref name="time"/> seconds, then every <paramref name="repeatRate"/> seconds.</summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			if (repeatRate <= 0.00001f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		/// <summary>Whether any Invoke is pending on this behaviour.</summary>
		public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }

		/// <summary>Whether an Invoke of that method is pending on this behaviour.</summary>
		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

		/// <summary>Cancels every pending Invoke on this behaviour.</summary>
		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }

		/// <summary>Cancels the pending Invokes of that method on this behaviour.</summary>
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
	}

	/// <summary>An error raised by the engine.</summary>
	public class UnityException : Exception {
		public UnityException(string message) : base(message) {
		}
	}
}
