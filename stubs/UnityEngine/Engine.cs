// Stand-in for the Unity engine (UnityEngine): the stand-in's own host API (not Unity's), working: the frame loop, the lifecycle messages, scene and prefab registration, for the start program and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		// No console output (logs still reach Application.logMessageReceived).
		public static bool Quiet;

		// The world, in creation order (destroyed and asset entries are dropped at the end of each frame).
		internal static readonly List<GameObject> liObjects = new List<GameObject>();
		internal static readonly List<Component> liComponents = new List<Component>();
		internal static readonly List<MonoBehaviour> liBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> liRoutines = new List<Coroutine>();
		internal static readonly List<Object> liDestroy = new List<Object>();
		internal static readonly List<Component> liWake = new List<Component>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> liLoads = new List<KeyValuePair<string, AsyncOperation>>();

		static readonly Dictionary<string, Action> dicScenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> dicPrefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static int nBuild;
		static double dFixedTime;
		static int nFixedSteps;
		static bool bInLog;
		internal static string strPersistentPath;

		public static string CurrentScene { get; private set; }
		public static event Action<string> SceneLoaded;
		public static bool QuitRequested { get; internal set; }

		internal static bool Building => nBuild > 0;

		// ---- setup ----

		// Tests: every live object destroyed at once, prefabs forgotten, clocks and PlayerPrefs' memory cleared; scene setups stay.
		public static void Reset()
		{
			foreach (GameObject go in liObjects.ToArray())
				if (!go.m_destroyed && !go.m_asset && ReferenceEquals(go.m_transform.m_parent, null)) DestroyObject(go);
			foreach (Object o in liDestroy) o.m_destroyed = true;
			foreach (Coroutine co in liRoutines) co.m_done = true;
			liObjects.Clear(); liComponents.Clear(); liBehaviours.Clear(); liRoutines.Clear();
			liDestroy.Clear(); liWake.Clear(); liLoads.Clear();
			dicPrefabs.Clear();
			Resources.Forget();
			nBuild = 0;
			Time.s_time = Time.s_realtime = 0;
			Time.frameCount = 0;
			// This is seeded with 0, so every reset replays the same numbers, where Unity seeds
			// its generator differently on each run.
			Random.Seed(0);
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			dFixedTime = 0;
			nFixedSteps = 0;
			CurrentScene = null;
			QuitRequested = false;
			PlayerPrefs.Drop();
			Application.targetFrameRate = -1;
			// This is a fixed language, where Unity reports the device's system language.
			Application.systemLanguage = SystemLanguage.Korean;
			ResetDevices();
		}

		// Objects made inside get Awake/OnEnable only when it returns, in creation order, as a scene's objects do.
		public static void Build(Action _build)
		{
			nBuild++;
			try { _build?.Invoke(); }
			catch (Exception e) { LogException(e); }
			finally { nBuild--; }
			if (nBuild > 0) return;
			while (liWake.Count > 0)
			{
				Component[] arr = liWake.ToArray();
				liWake.Clear();
				foreach (Component c in arr) c.m_pending = false;
				foreach (Component c in arr) Wake(c);
			}
		}

		// The object and its children leave the world as an asset: Resources.Load(_path) hands it back, Instantiate clones it.
		public static GameObject RegisterPrefab(string _path, GameObject _prefab)
		{
			if (_prefab == null) { Debug.LogError("RegisterPrefab: no object for '" + _path + "'"); return null; }
			MakeAsset(_prefab);
			dicPrefabs[Normalize(_path)] = _prefab;
			return _prefab;
		}

		public static T MakeAsset<T>(T _obj) where T : Object
		{
			GameObject go = _obj as GameObject ?? (_obj as Component)?.m_go;
			if (go != null && !go.m_asset)
			{
				Transform p = go.m_transform.m_parent;
				if (!ReferenceEquals(p, null) && !p.m_go.m_asset) go.m_transform.Attach(null);
				MarkAsset(go);
			}
			return _obj;
		}

		// A prefab as Unity keeps one: what _build makes never wakes (only its clones do) and leaves the world as an asset.
		public static GameObject BuildAsset(Func<GameObject> _build)
		{
			GameObject go = null;
			Build(() => go = MakeAsset(_build()));
			return go;
		}

		internal static void MarkAsset(GameObject _go)
		{
			_go.m_asset = true;
			foreach (Component c in _go.m_components)
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			foreach (Transform t in _go.m_transform.m_children) MarkAsset(t.m_go);
		}

		internal static GameObject FindPrefab(string _path)
		{
			GameObject go;
			return _path != null && dicPrefabs.TryGetValue(Normalize(_path), out go) && go != null ? go : null;
		}

		static string Normalize(string _path) => (_path ?? "").Replace('\\', '/').Trim('/');

		public static void RegisterScene(string _name, Action _setup) => dicScenes[_name] = _setup;

		internal static bool HasScene(string _name) => _name != null && dicScenes.ContainsKey(_name);

		// Synchronous (the first scene).
		public static void LoadScene(string _name)
		{
			if (!HasScene(_name)) { Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been registered."); return; }
			SwitchScene(_name, null);
		}

		public static void SetPersistentDataPath(string _path)
		{
			strPersistentPath = _path;
			PlayerPrefs.Drop();
		}

		// OnApplicationFocus / OnApplicationPause, in the order a device sends them.
		public static void Pause(bool _paused)
		{
			if (_paused)
			{
				Broadcast("OnApplicationFocus", false);
				Broadcast("OnApplicationPause", true);
			}
			else
			{
				Broadcast("OnApplicationPause", false);
				Broadcast("OnApplicationFocus", true);
			}
		}

		internal static void Broadcast(string _method, object _arg)
		{
			foreach (MonoBehaviour mb in liBehaviours.ToArray())
				if (!mb.m_destroyed && mb.m_awake && !mb.m_go.m_asset && mb.m_go.activeInHierarchy) mb.Call(_method, _arg);
		}

		// ---- the frame loop ----

		public static void Step(float _dt = 1f / 30f)
		{
			Time.frameCount++;
			float scaled = _dt * Time.timeScale;
			Time.unscaledDeltaTime = _dt;
			Time.deltaTime = scaled;
			Time.s_time += scaled;
			Time.s_realtime += _dt;

			foreach (MonoBehaviour mb in liBehaviours.ToArray())
				if (!mb.m_started && mb.m_awake && mb.isActiveAndEnabled && !mb.m_go.m_asset)
				{
					mb.m_started = true;
					mb.Call("Start");
				}

			dFixedTime += scaled;
			float fixedDt = Time.fixedDeltaTime;
			// Unlike Unity, there is no Time.maximumDeltaTime cap: one long step runs every fixed
			// step it covers. For example, a 1 s step at timeScale 1 and fixedDeltaTime 0.02 gives
			// 50 FixedUpdates and 50 physics steps in one frame.
			while (fixedDt > 0f && dFixedTime >= fixedDt - 1e-6)
			{
				dFixedTime -= fixedDt;
				Time.deltaTime = fixedDt;
				CallStarted("FixedUpdate");
				try { Physics2D.Simulate(fixedDt); }
				catch (Exception e) { LogException(e); }
				nFixedSteps++;
				Resume(true);
				Time.deltaTime = scaled;
			}

			CallStarted("Update");
			Resume(false);

			ProcessDestroys();
			ProcessLoads();
			ProcessDestroys();
			liObjects.RemoveAll(g => g.m_destroyed || g.m_asset);
			liComponents.RemoveAll(c => c.m_destroyed || c.m_go.m_asset);
			liBehaviours.RemoveAll(c => c.m_destroyed || c.m_go.m_asset);
			liRoutines.RemoveAll(co => co.m_done);
		}

		public static void Run(float _seconds, float _dt = 1f / 30f)
		{
			int n = (int)Math.Ceiling(_seconds / _dt - 1e-4);
			for (int i = 0; i < n; i++) Step(_dt);
		}

		// Steps until _done() is true (checked before each frame); false if _maxSeconds ran out first.
		public static bool RunUntil(Func<bool> _done, float _maxSeconds, float _dt = 1f / 30f)
		{
			for (double t = 0; ; t += _dt)
			{
				if (_done()) return true;
				if (t >= _maxSeconds - 1e-6) return false;
				Step(_dt);
			}
		}

		static void CallStarted(string _method)
		{
			foreach (MonoBehaviour mb in liBehaviours.ToArray())
				if (mb.m_started && mb.isActiveAndEnabled && !mb.m_go.m_asset) mb.Call(_method);
		}

		// ---- lifecycle ----

		// Awake (once) and OnEnable, when the component is on an active live object.
		internal static void Wake(Component _c)
		{
			if (_c.m_pending || _c.m_destroyed || _c.m_go == null || _c.m_go.m_asset || !_c.m_go.activeInHierarchy) return;
			MonoBehaviour mb = _c as MonoBehaviour;
			if (!_c.m_awake)
			{
				_c.m_awake = true;
				mb?.Call("Awake");
			}
			if (_c is Behaviour b && b.m_enabled && !b.m_on && !_c.m_destroyed && _c.m_go.activeInHierarchy)
			{
				b.m_on = true;
				mb?.Call("OnEnable");
			}
		}

		internal static void Sleep(Component _c)
		{
			if (_c is Behaviour b && b.m_on)
			{
				b.m_on = false;
				(_c as MonoBehaviour)?.Call("OnDisable");
			}
		}

		internal static void Activate(GameObject _go)
		{
			if (_go.m_asset || !_go.activeInHierarchy) return;
			foreach (Component c in _go.m_components.ToArray()) Wake(c);
			foreach (Transform t in _go.m_transform.m_children.ToArray())
				if (t.m_go.m_active) Activate(t.m_go);
		}

		internal static void Deactivate(GameObject _go)
		{
			foreach (Component c in _go.m_components.ToArray())
			{
				Sleep(c);
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
			foreach (Transform t in _go.m_transform.m_children.ToArray())
				if (t.m_go.m_active) Deactivate(t.m_go);
		}

		static void ProcessDestroys()
		{
			while (liDestroy.Count > 0)
			{
				Object[] arr = liDestroy.ToArray();
				liDestroy.Clear();
				foreach (Object o in arr)
				{
					if (o.m_destroyed) continue;
					if (o is GameObject go) DestroyObject(go);
					else if (o is Component c) DestroyComponent(c);
					else o.m_destroyed = true;
				}
			}
		}

		// At once: OnDisable on the whole hierarchy, then OnDestroy (for what was ever awake), then all count as destroyed.
		internal static void DestroyObject(GameObject _go)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(_go, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray()) Sleep(c);
			foreach (GameObject g in tree)
				foreach (Component c in g.m_components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed)
					{
						mb.StopAllCoroutines();
						if (mb.m_awake) mb.Call("OnDestroy");
						mb.StopAllCoroutines();
					}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components) c.m_destroyed = true;
				g.m_destroyed = true;
			}
			_go.m_transform.Attach(null);
		}

		static void DestroyComponent(Component _c)
		{
			Sleep(_c);
			if (_c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.m_awake) mb.Call("OnDestroy");
				mb.StopAllCoroutines();
			}
			_c.m_destroyed = true;
			_c.m_go.m_components.Remove(_c);
		}

		static void Collect(GameObject _go, List<GameObject> _li)
		{
			_li.Add(_go);
			foreach (Transform t in _go.m_transform.m_children) Collect(t.m_go, _li);
		}

		// ---- coroutines ----

		// Runs the coroutine to its next yield and notes what it waits for.
		internal static void Advance(Coroutine _co)
		{
			bool bMore;
			try { bMore = _co.m_routine.MoveNext(); }
			catch (Exception e) { LogException(e); bMore = false; }
			if (_co.m_done) return;
			if (!bMore) { _co.Finish(); return; }
			object y = _co.m_routine.Current;
			_co.m_wait = y;
			_co.m_waitFrame = Time.frameCount;
			_co.m_waitFixed = nFixedSteps;
			if (y is WaitForSeconds w) _co.m_until = Time.s_time + w.m_seconds;
		}

		static void Resume(bool _fixed)
		{
			int n = liRoutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = liRoutines[i];
				if (!co.m_done && Ready(co, _fixed)) Advance(co);
			}
		}

		static bool Ready(Coroutine _co, bool _fixed)
		{
			object w = _co.m_wait;
			if (w is WaitForFixedUpdate) return _fixed && nFixedSteps > _co.m_waitFixed;
			if (_fixed) return false;
			if (w is Coroutine c) return c.m_done;
			if (Time.frameCount <= _co.m_waitFrame) return false;
			if (w is WaitForSeconds) return Time.s_time >= _co.m_until - 1e-6;
			if (w is CustomYieldInstruction cy)
			{
				try { return !cy.keepWaiting; }
				catch (Exception e) { LogException(e); _co.Finish(); return false; }
			}
			if (w is WWW www) return www.Wait();
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		// ---- scenes ----

		// The first load in line: waits at 0.9 while its activation is not allowed, else switches.
		static void ProcessLoads()
		{
			if (liLoads.Count == 0) return;
			KeyValuePair<string, AsyncOperation> kv = liLoads[0];
			if (!kv.Value.allowSceneActivation) { kv.Value.progress = 0.9f; return; }
			liLoads.RemoveAt(0);
			SwitchScene(kv.Key, kv.Value);
		}

		static void SwitchScene(string _name, AsyncOperation _op)
		{
			foreach (GameObject go in liObjects.ToArray())
				if (!go.m_destroyed && !go.m_asset && !go.m_keep && ReferenceEquals(go.m_transform.m_parent, null)) DestroyObject(go);
			Action setup;
			dicScenes.TryGetValue(_name, out setup);
			Build(setup);
			if (_op != null)
			{
				_op.progress = 1f;
				_op.isDone = true;
			}
			CurrentScene = _name;
			try { SceneLoaded?.Invoke(_name); }
			catch (Exception e) { LogException(e); }
			Debug.Log("[scene] " + _name);
		}

		// ---- blanks ----

		// Unset serialized fields of engine types on that hierarchy's components get a blank (a new child object named after
		// the field, with that component); arrays and lists of them left null get empty ones. Game components are never made up.
		public static void FillBlanks(GameObject _root)
		{
			if (_root == null) return;
			List<GameObject> tree = new List<GameObject>();
			Collect(_root, tree);
			List<Component> comps = tree.SelectMany(g => g.m_components).ToList();
			foreach (Component c in comps)
				for (Type k = c.GetType(); k != null && !IsCoreType(k); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
						Type t = f.FieldType;
						// Unity leaves an unassigned reference field null; here it gets a blank
						// object instead.
						if (f.GetValue(c) != null) continue;
						if (t.IsArray && t.GetArrayRank() == 1 && Blankable(t.GetElementType())) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
						else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Blankable(t.GetGenericArguments()[0])) f.SetValue(c, Activator.CreateInstance(t));
						else if (Blankable(t)) f.SetValue(c, Blank(c.m_go, f.Name, t));
					}
		}

		static bool Blankable(Type _t) =>
			typeof(Object).IsAssignableFrom(_t) && _t.Namespace != null && _t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)
			&& !_t.IsAbstract && _t != typeof(Object) && _t != typeof(Component) && _t != typeof(Behaviour) && _t != typeof(MonoBehaviour);

		static Object Blank(GameObject _owner, string _name, Type _t)
		{
			if (_t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(_t))
			{
				Object o = (Object)New(_t);
				o.name = _name;
				return o;
			}
			GameObject g = new GameObject(_name);
			g.m_transform.Attach(_owner.m_transform);
			if (_t == typeof(GameObject)) return g;
			return g.AddComponent(_t);
		}

		// ---- for the other parts of the stand-in ----

		// Every live (not asset, not destroyed) component of that type, active or not; a copy, safe to change the world while walking it.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			List<T> li = new List<T>();
			foreach (Component c in liComponents)
				if (c is T t && !c.m_destroyed && !c.m_go.m_asset) li.Add(t);
			return li;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in liObjects)
				if (!go.m_destroyed && !go.m_asset) yield return go;
		}

		internal static bool IsEngineType(Type _t) => _t.Assembly == typeof(Object).Assembly;

		internal static bool IsCoreType(Type _t) =>
			_t == typeof(Object) || _t == typeof(Component) || _t == typeof(Behaviour) || _t == typeof(MonoBehaviour) || _t == typeof(Transform) || _t == typeof(RectTransform);

		// A new instance through its parameterless constructor (or one whose parameters all have defaults).
		internal static object New(Type _t)
		{
			ConstructorInfo best = null;
			foreach (ConstructorInfo ci in _t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (ci.GetParameters().All(p => p.IsOptional) && (best == null || ci.GetParameters().Length < best.GetParameters().Length)) best = ci;
			if (best == null) return RuntimeHelpers.GetUninitializedObject(_t);
			object[] args = best.GetParameters().Select(p => p.HasDefaultValue && p.DefaultValue != null ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
			try { return best.Invoke(args); }
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		// ---- logging ----

		internal static void Write(LogType _type, object _message, string _stackTrace)
		{
			string s = _message == null ? "Null" : _message.ToString();
			if (!Quiet) Console.WriteLine(_type == LogType.Error ? "[error] " + s : _type == LogType.Warning ? "[warning] " + s : s);
			if (bInLog) return;
			bInLog = true;
			try { Application.RaiseLog(s, _stackTrace ?? "", _type); }
			catch (Exception) { }
			finally { bInLog = false; }
		}

		// Exception type, message and the first stack lines, as an error; the caller goes on.
		internal static void LogException(Exception _e)
		{
			while (_e is TargetInvocationException && _e.InnerException != null) _e = _e.InnerException;
			string[] lines = (_e.StackTrace ?? "").Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0).Take(4).ToArray();
			string text = _e.GetType().FullName + ": " + _e.Message + (lines.Length > 0 ? "\n" + string.Join("\n", lines) : "");
			// This is reported as LogType.Error, where Unity's LogException reports
			// LogType.Exception. The message holds at most 4 stack lines, and the whole trace is
			// passed as the stack trace.
			Write(LogType.Error, text, _e.StackTrace);
		}
	}
}
