// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>
	/// The hidden registry of live objects and the frame loop that EngineHost.Frame drives. Each frame, in Unity's order:
	/// pending scene loads, Start of new behaviours, FixedUpdate steps, Update, coroutines (null, WaitForSeconds, WWW),
	/// Invoke timers, LateUpdate, OnGUI (one pass, as Unity's repaint), pending Destroys, WaitForEndOfFrame coroutines, then
	/// Destroys made by those.
	/// </summary>
	internal static class PlayerLoop {
		internal enum Phase { Idle, SceneLoad, Start, FixedUpdate, Update, Coroutines, LateUpdate, OnGUI, Destroy, EndOfFrame }

		internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
		internal const string DefaultScene = "Default";

		// Time, read by Time; the host advances it in Frame.
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		internal static double s_LevelLoadTime;
		internal static float s_DeltaTime;
		internal static float s_TimeScale = 1f;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static int s_FrameCount;
		internal static bool s_InFixed;
		internal static bool s_InFrame;
		internal static Phase s_Phase;

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_NotStarted = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static bool s_CoroutinesDirty;
		static bool s_GameObjectsDirty;
		static bool s_BehavioursDirty;
		static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();

		// Scenes.
		internal static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		internal static readonly List<string> s_LoadedScenes = new List<string>();
		internal static readonly List<KeyValuePair<string, LoadSceneMode>> s_PendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();
		internal static string s_ActiveScene = DefaultScene;
		static string s_BuildingScene;

		sealed class InvokeTimer {
			public MonoBehaviour Owner;
			public string Name;
			public MethodInfo Method;
			public double Due;
			public float Rate;
			public bool Cancelled;
		}

		/// <summary>The scene a GameObject created now belongs to.</summary>
		internal static string SceneForNewObjects { get { return s_BuildingScene ?? s_ActiveScene; } }

		// ---- registry ----

		internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }

		internal static void RegisterComponent(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			s_NotStarted.Add(mb);
		}

		internal static void RegisterScriptableObject(ScriptableObject so) { s_ScriptableObjects.Add(so); }

		/// <summary>A snapshot of the live GameObjects in creation order.</summary>
		internal static GameObject[] LiveGameObjects() {
			Compact();
			return s_GameObjects.ToArray();
		}

		static void Compact() {
			if (s_GameObjectsDirty) {
				s_GameObjects.RemoveAll(g => g.m_Destroyed);
				s_GameObjectsDirty = false;
			}
			if (s_BehavioursDirty) {
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				s_NotStarted.RemoveAll(b => b.m_Destroyed);
				s_BehavioursDirty = false;
			}
			if (s_CoroutinesDirty) {
				s_Coroutines.RemoveAll(c => c.m_Done);
				s_CoroutinesDirty = false;
			}
		}

		/// <summary>Live objects of the type: GameObjects and components on active GameObjects, and ScriptableObjects.</summary>
		internal static IEnumerable<Object> FindObjects(Type type) {
			if (type == null) yield break;
			foreach (GameObject go in LiveGameObjects()) {
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray()) {
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			}
			foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) {
				if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
			}
		}

		// ---- magic method calls ----

		static void Call(MethodInfo m, Object target) {
			if (m == null) return;
			try {
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			} catch (Exception e) {
				Debug.LogException(e, target);
			}
		}

		static void Call(MethodInfo m, Object target, object arg) {
			if (m == null) return;
			try {
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { arg }, null);
			} catch (Exception e) {
				Debug.LogException(e, target);
			}
		}

		/// <summary>Runs Awake once, then OnEnable when the behaviour is enabled; for a component on an active GameObject.</summary>
		internal static void AwakeAndEnable(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			MagicMethods mm = MagicMethods.Of(mb.GetType());
			if (!mb.m_Awoken) {
				mb.m_Awoken = true;
				Call(mm.Awake, mb);
			}
			if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_EnabledState && mb.m_GameObject.activeInHierarchy) {
				mb.m_EnabledState = true;
				Call(mm.OnEnable, mb);
			}
		}

		static void Disable(MonoBehaviour mb) {
			if (!mb.m_EnabledState) return;
			mb.m_EnabledState = false;
			Call(MagicMethods.Of(mb.GetType()).OnDisable, mb);
		}

		/// <summary>The GameObject and its descendants, parents first, skipping subtrees whose root is inactive (except the first).</summary>
		static List<GameObject> ActiveSubtree(GameObject top) {
			List<GameObject> result = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(top.m_Transform);
			while (stack.Count > 0) {
				Transform t = stack.Pop();
				if (t.m_GameObject != top && !t.m_GameObject.m_ActiveSelf) continue;
				result.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
			return result;
		}

		/// <summary>The GameObject became active in the hierarchy: Awake/OnEnable on it and its active descendants.</summary>
		internal static void ActivateHierarchy(GameObject top) {
			foreach (GameObject go in ActiveSubtree(top)) {
				foreach (Component c in go.m_Components.ToArray()) {
					if (go.activeInHierarchy) AwakeAndEnable(c);
				}
			}
		}

		/// <summary>The GameObject became inactive in the hierarchy: OnDisable on it and its descendants; their coroutines stop.</summary>
		internal static void DeactivateHierarchy(GameObject top) {
			foreach (GameObject go in ActiveSubtree(top)) {
				foreach (Component c in go.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					Disable(mb);
					StopCoroutines(mb);
				}
			}
		}

		/// <summary>A behaviour's enabled flag changed.</summary>
		internal static void EnabledChanged(Behaviour b) {
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_GameObject == null) return;
			if (mb.m_Enabled) {
				if (mb.m_Awoken && mb.m_GameObject.activeInHierarchy && !mb.m_EnabledState) {
					mb.m_EnabledState = true;
					Call(MagicMethods.Of(mb.GetType()).OnEnable, mb);
				}
			} else {
				Disable(mb);
			}
		}

		// ---- coroutines and invokes ----

		internal static void StopCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in s_Coroutines.ToArray()) {
				if (c.m_Owner == mb && !c.m_Done) c.Stop();
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate) {
			MethodInfo m = MagicMethods.FindMessage(mb.GetType(), methodName, null);
			if (m == null || m.GetParameters().Length != 0) {
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeTimer { Owner = mb, Name = methodName, Method = m, Due = s_Time + time, Rate = repeatRate });
		}

		internal static bool IsInvoking(MonoBehaviour mb, string methodName) {
			foreach (InvokeTimer t in s_Invokes) {
				if (!t.Cancelled && t.Owner == mb && (methodName == null || t.Name == methodName)) return true;
			}
			return false;
		}

		internal static void CancelInvoke(MonoBehaviour mb, string methodName) {
			foreach (InvokeTimer t in s_Invokes) {
				if (t.Owner == mb && (methodName == null || t.Name == methodName)) t.Cancelled = true;
			}
			s_Invokes.RemoveAll(t => t.Cancelled);
		}

		static void RunInvokes() {
			foreach (InvokeTimer t in s_Invokes.ToArray()) {
				if (t.Cancelled || t.Due > s_Time) continue;
				if (t.Owner.m_Destroyed) {
					t.Cancelled = true;
					continue;
				}
				if (t.Rate > 0f) t.Due += t.Rate;
				else t.Cancelled = true;
				Call(t.Method, t.Owner);
			}
			s_Invokes.RemoveAll(t => t.Cancelled || t.Owner.m_Destroyed);
		}

		static void RunCoroutines(bool endOfFrame) {
			Compact();
			foreach (Coroutine c in s_Coroutines.ToArray()) {
				if (c.IsDue(endOfFrame)) c.Step();
			}
			Compact();
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay) {
			s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, s_Time + Math.Max(0f, delay)));
		}

		static void ProcessDestroys() {
			if (s_PendingDestroys.Count == 0) return;
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_PendingDestroys.Count; i++) {
				if (s_PendingDestroys[i].Value <= s_Time) {
					due.Add(s_PendingDestroys[i].Key);
					s_PendingDestroys.RemoveAt(i--);
				}
			}
			foreach (Object o in due) {
				if (o) DestroyNow(o);
			}
		}

		/// <summary>Destroys at once: OnDisable, then OnDestroy (for behaviours that woke), children with their parents.</summary>
		internal static void DestroyNow(Object obj) {
			if (obj == null || obj.m_BeingDestroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null) {
				if (c is Transform) {
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				c.m_BeingDestroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) {
					Disable(mb);
					if (mb.m_Awoken) Call(MagicMethods.Of(mb.GetType()).OnDestroy, mb);
					Retire(mb);
				}
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
				return;
			}
			obj.m_BeingDestroyed = true;
			ScriptableObject so = obj as ScriptableObject;
			if (so != null) {
				MagicMethods mm = MagicMethods.Of(so.GetType());
				Call(mm.OnDisable, so);
				Call(mm.OnDestroy, so);
				s_ScriptableObjects.Remove(so);
			}
			obj.m_Destroyed = true;
		}

		static void Retire(MonoBehaviour mb) {
			StopCoroutines(mb);
			CancelInvoke(mb, null);
			mb.m_Destroyed = true;
			s_BehavioursDirty = true;
		}

		static void DestroyGameObject(GameObject top) {
			List<GameObject> all = new List<GameObject>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(top.m_Transform);
			while (stack.Count > 0) {
				Transform t = stack.Pop();
				if (t.m_GameObject.m_BeingDestroyed) continue;
				all.Add(t.m_GameObject);
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
			foreach (GameObject go in all) {
				go.m_BeingDestroyed = true;
				foreach (Component c in go.m_Components) c.m_BeingDestroyed = true;
			}
			foreach (GameObject go in all) {
				foreach (Component c in go.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Disable(mb);
				}
			}
			foreach (GameObject go in all) {
				foreach (Component c in go.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken) Call(MagicMethods.Of(mb.GetType()).OnDestroy, mb);
				}
			}
			foreach (GameObject go in all) {
				foreach (Component c in go.m_Components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Retire(mb);
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
			Transform parent = top.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(top.m_Transform);
			s_GameObjectsDirty = true;
		}

		// ---- cloning ----

		/// <summary>Instantiate: clones a GameObject hierarchy (or a component's), or shallow-copies any other object.</summary>
		internal static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation) {
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
			if (srcGo == null) {
				Object copy = original.ShallowClone();
				copy.name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				// A cloned ScriptableObject is only registered here and gets no Awake or OnEnable,
				// while Unity calls both on an instance made by Instantiate.
				if (so != null) RegisterScriptableObject(so);
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcGo, null, map, pairs);
			root.name = srcGo.name + "(Clone)";
			if (srcGo.m_Transform.m_Parent != null) {
				// A clone of a child goes to the root at the original's world pose.
				root.m_Transform.localPosition = srcGo.m_Transform.position;
				root.m_Transform.localRotation = srcGo.m_Transform.rotation;
				root.m_Transform.localScale = srcGo.m_Transform.lossyScale;
			}
			foreach (KeyValuePair<Component, Component> p in pairs) SerializedFields.Copy(p.Key, p.Value, map);
			if (setPose) {
				root.m_Transform.localPosition = position;
				root.m_Transform.localRotation = rotation;
			}
			if (root.m_ActiveSelf) ActivateHierarchy(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			Transform t = go.m_Transform;
			t.localPosition = src.m_Transform.localPosition;
			t.localRotation = src.m_Transform.localRotation;
			t.localScale = src.m_Transform.localScale;
			if (parent != null) {
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			map[src] = go;
			map[src.m_Transform] = t;
			foreach (Component c in src.m_Components) {
				if (c is Transform) continue;
				Component copy = go.AddComponentNoAwake(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children) CloneTree(child.m_GameObject, t, map, pairs);
			return go;
		}

		// ---- scenes ----

		/// <summary>Runs a scene's build with new objects placed in that scene.</summary>
		static void BuildScene(string name) {
			if (!s_LoadedScenes.Contains(name)) s_LoadedScenes.Add(name);
			string previous = s_BuildingScene;
			s_BuildingScene = name;
			try {
				s_SceneBuilders[name]();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				s_BuildingScene = previous;
			}
		}

		static void ProcessSceneLoads() {
			while (s_PendingLoads.Count > 0) {
				KeyValuePair<string, LoadSceneMode> load = s_PendingLoads[0];
				s_PendingLoads.RemoveAt(0);
				if (load.Value == LoadSceneMode.Single) {
					foreach (GameObject go in LiveGameObjects()) {
						if (go.m_Transform.m_Parent == null && go.m_Scene != DontDestroyOnLoadScene) DestroyNow(go);
					}
					s_LoadedScenes.Clear();
					s_ActiveScene = load.Key;
					s_LevelLoadTime = s_Time;
				}
				BuildScene(load.Key);
			}
		}

		/// <summary>Destroys at once the root objects of a loaded scene.</summary>
		internal static bool UnloadScene(string name) {
			// Any loaded scene can be unloaded here, even the last one, after which the active
			// scene falls back to the default; Unity refuses to unload the last loaded scene.
			bool wasLoaded = s_LoadedScenes.Remove(name);
			s_PendingLoads.RemoveAll(p => p.Key == name);
			foreach (GameObject go in LiveGameObjects()) {
				if (go.m_Transform.m_Parent == null && go.m_Scene == name) DestroyNow(go);
			}
			if (s_ActiveScene == name) s_ActiveScene = s_LoadedScenes.Count > 0 ? s_LoadedScenes[0] : DefaultScene;
			return wasLoaded;
		}

		// ---- the frame ----

		static MonoBehaviour[] Behaviours() {
			Compact();
			return s_Behaviours.ToArray();
		}

		static void RunStarts() {
			bool any = true;
			while (any) {
				any = false;
				Compact();
				foreach (MonoBehaviour mb in s_NotStarted.ToArray()) {
					if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					any = true;
					MethodInfo start = MagicMethods.Of(mb.GetType()).Start;
					if (start == null) continue;
					if (typeof(IEnumerator).IsAssignableFrom(start.ReturnType)) {
						try {
							IEnumerator routine = (IEnumerator)start.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
							if (routine != null) mb.StartCoroutineInternal(routine, null);
						} catch (Exception e) {
							Debug.LogException(e, mb);
						}
					} else {
						Call(start, mb);
					}
				}
				s_NotStarted.RemoveAll(b => b.m_Started || b.m_Destroyed);
			}
		}

		static void RunUpdates(Func<MagicMethods, MethodInfo> which) {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
				Call(which(MagicMethods.Of(mb.GetType())), mb);
			}
		}

		static void RunFixedUpdates() {
			int steps = 0;
			int maxSteps = Math.Max(1, (int)Math.Ceiling(0.3333 / s_FixedDeltaTime));
			while (s_FixedTime + s_FixedDeltaTime <= s_Time + 1e-9) {
				if (++steps > maxSteps) {
					s_FixedTime = s_Time;
					break;
				}
				s_FixedTime += s_FixedDeltaTime;
				s_InFixed = true;
				try {
					RunUpdates(m => m.FixedUpdate);
				} finally {
					s_InFixed = false;
				}
			}
		}

		/// <summary>Runs one frame of <paramref name="deltaTime"/> unscaled seconds.</summary>
		internal static void Frame(float deltaTime) {
			if (s_InFrame) throw new InvalidOperationException("EngineHost.Frame cannot be called from inside a frame.");
			if (deltaTime < 0f || float.IsNaN(deltaTime)) throw new ArgumentOutOfRangeException("deltaTime");
			s_FrameCount++;
			s_UnscaledTime += deltaTime;
			// Game time takes the whole delta, however long the frame; Unity caps Time.deltaTime
			// at Time.maximumDeltaTime, a third of a second by default, whereas here only the
			// fixed steps are bounded, by maxSteps in RunFixedUpdates.
			s_DeltaTime = deltaTime * s_TimeScale;
			s_Time += s_DeltaTime;
			s_InFrame = true;
			try {
				s_Phase = Phase.SceneLoad;
				ProcessSceneLoads();
				Input.BeginFrame();
				s_Phase = Phase.Start;
				RunStarts();
				s_Phase = Phase.FixedUpdate;
				RunFixedUpdates();
				s_Phase = Phase.Update;
				RunUpdates(m => m.Update);
				s_Phase = Phase.Coroutines;
				RunCoroutines(false);
				RunInvokes();
				s_Phase = Phase.LateUpdate;
				RunUpdates(m => m.LateUpdate);
				s_Phase = Phase.OnGUI;
				GUI.BeginPass();
				RunUpdates(m => m.OnGUI);
				GUI.EndPass();
				s_Phase = Phase.Destroy;
				ProcessDestroys();
				s_Phase = Phase.EndOfFrame;
				RunCoroutines(true);
				ProcessDestroys();
			} finally {
				s_InFrame = false;
				s_Phase = Phase.Idle;
			}
		}

		/// <summary>OnApplicationQuit on every live behaviour that woke.</summary>
		internal static void Quit() {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.m_Destroyed && mb.m_Awoken) Call(MagicMethods.Of(mb.GetType()).OnApplicationQuit, mb);
			}
		}

		/// <summary>OnApplicationPause(paused) on every live behaviour that woke.</summary>
		internal static void Pause(bool paused) {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!mb.m_Destroyed && mb.m_Awoken) Call(MagicMethods.Of(mb.GetType()).OnApplicationPause, mb, paused);
			}
		}

		/// <summary>Destroys everything at once and clears time, scenes and the registry.</summary>
		internal static void Reset() {
			foreach (GameObject go in LiveGameObjects()) {
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			}
			foreach (GameObject go in LiveGameObjects()) {
				if (!go.m_Destroyed) DestroyNow(go);
			}
			foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_NotStarted.Clear();
			s_ScriptableObjects.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroys.Clear();
			s_SceneBuilders.Clear();
			s_LoadedScenes.Clear();
			s_PendingLoads.Clear();
			s_ActiveScene = DefaultScene;
			s_BuildingScene = null;
			s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
			s_GameObjectsDirty = s_BehavioursDirty = s_CoroutinesDirty = false;
		}
	}

	/// <summary>The magic methods of a script type, found once by reflection on the type and its bases, whatever their visibility.</summary>
	internal sealed class MagicMethods {
		static readonly ConcurrentDictionary<Type, MagicMethods> s_Cache = new ConcurrentDictionary<Type, MagicMethods>();

		internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause;

		internal static MagicMethods Of(Type type) { return s_Cache.GetOrAdd(type, t => new MagicMethods(t)); }

		MagicMethods(Type type) {
			Awake = Find(type, "Awake", Type.EmptyTypes);
			OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
			Start = Find(type, "Start", Type.EmptyTypes);
			Update = Find(type, "Update", Type.EmptyTypes);
			LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
			OnGUI = Find(type, "OnGUI", Type.EmptyTypes);
			FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
			OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
			OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
			OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
			OnApplicationPause = Find(type, "OnApplicationPause", new[] { typeof(bool) });
		}

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsEngineBase(Type t) {
			return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);
		}

		static MethodInfo Find(Type type, string name, Type[] parameters) {
			for (Type t = type; !IsEngineBase(t); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
			}
			return null;
		}

		/// <summary>The method named so that takes no parameter or one the value fits, on the type or its bases; null if none.</summary>
		internal static MethodInfo FindMessage(Type type, string name, object value) {
			MethodInfo noArgs = null;
			for (Type t = type; !IsEngineBase(t); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name != name || m.IsAbstract || m.ContainsGenericParameters) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) return m;
					if (ps.Length == 1 && value == null && !ps[0].ParameterType.IsValueType) return m;
					if (ps.Length == 0 && noArgs == null) noArgs = m;
				}
				if (noArgs != null) return noArgs;
			}
			return noArgs;
		}
	}

	/// <summary>
	/// Instantiate's copy of saved fields, approximating Unity's serialization: public fields (not [NonSerialized]) and
	/// [SerializeField] ones of saveable types. References to objects inside the cloned hierarchy point to their clones;
	/// [Serializable] classes, arrays and lists are copied; engine placeholder components copy all their fields.
	/// </summary>
	internal static class SerializedFields {
		static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Cache = new ConcurrentDictionary<Type, FieldInfo[]>();
		/// <summary>
		/// Values nested deeper than this become null in the clone, whereas Unity's serializer
		/// allows ten levels of nesting.
		/// </summary>
		const int MaxDepth = 7;

		static FieldInfo[] FieldsOf(Type type) {
			return s_Cache.GetOrAdd(type, t => {
				List<FieldInfo> result = new List<FieldInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object) && b != typeof(object); b = b.BaseType) {
					bool engineType = b.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsLiteral) continue;
						if (engineType) {
							result.Add(f);
							continue;
						}
						bool saved = (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false);
						if (saved && IsSaveable(f.FieldType)) result.Add(f);
					}
				}
				return result.ToArray();
			});
		}

		static bool IsSaveable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSaveableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSaveableElement(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(object)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsSaveableElement(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSaveable(t); }

		/// <summary>Copies the saved fields of <paramref name="src"/> into <paramref name="dst"/> (same type).</summary>
		internal static void Copy(Component src, Component dst, Dictionary<Object, Object> map) {
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			foreach (FieldInfo f in FieldsOf(src.GetType())) f.SetValue(dst, Value(f.GetValue(src), map, 0));
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth) {
			// A null field of a [Serializable] class type stays null in the clone here; Unity's
			// serializer has no null for such classes and gives the clone a new default instance.
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (depth >= MaxDepth) return null;
			if (t.IsArray) {
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(Value(item, map, depth + 1));
				return list;
			}
			if (t.Assembly == typeof(Object).Assembly) return v;
			object obj;
			try {
				obj = Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
			foreach (FieldInfo f in FieldsOf(t)) f.SetValue(obj, Value(f.GetValue(v), map, depth + 1));
			return obj;
		}
	}
}
