// Stand-in for Unity's engine: MonoBehaviour, the player loop (EngineLoop), coroutine messages and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// MonoBehaviour turns activation and enabling changes into Awake, OnEnable and OnDisable
	/// messages, while the host drives everything else through EngineLoop.RunFrame. Each frame
	/// advances Time, then runs Start, fixed steps, Update, coroutines and LateUpdate on live,
	/// started, enabled behaviours, and ends with the destroys that have come due. Messages are
	/// found by reflection and cached per type, name and argument count, and objects marked as
	/// assets are kept out of the loop.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnableCalled;

		internal void OnBecameActive()
		{
			if (!_awoken) { _awoken = true; EngineLoop.Call(this, "Awake"); }
			if (_enabled && !_onEnableCalled && !_destroyed && _go.activeInHierarchy) { _onEnableCalled = true; EngineLoop.Call(this, "OnEnable"); }
		}
		internal void OnBecameInactive()
		{
			EngineLoop.StopCoroutines(this);
			if (_onEnableCalled) { _onEnableCalled = false; EngineLoop.Call(this, "OnDisable"); }
		}
		internal override void OnEnabledChanged()
		{
			if (_go == null || _go._isAsset || !_go.activeInHierarchy) return;
			if (_enabled) OnBecameActive();
			else if (_onEnableCalled) { _onEnableCalled = false; EngineLoop.Call(this, "OnDisable"); }
		}
	}

	/// <summary>A message running as a coroutine; each yield waits a frame.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour _owner; internal IEnumerator _routine; internal int _frame;
	}

	public static class Time
	{
		internal static bool _inFixed;
		internal static float _deltaTime, _time, _fixedTime, _unscaledDeltaTime, _realtime;
		public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
		public static float time { get { return _inFixed ? _fixedTime : _time; } }
		/// <summary>
		/// Fixed at 0.02 seconds with no setter, whereas Unity lets scripts change
		/// Time.fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		/// <summary>Unscaled time since the start; advanced by the frames the host runs (so runs are repeatable).</summary>
		public static float realtimeSinceStartup { get { return _realtime; } }
		public static int frameCount { get; internal set; }
	}

	/// <summary>The stand-in's driver, not Unity API: the host runs frames through it (Unity's player loop).</summary>
	public static class EngineLoop
	{
		static readonly List<GameObject> _all = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
		static float _fixedAccum;

		/// <summary>Live (not destroyed, not prefab asset) GameObjects, active or not.</summary>
		public static IEnumerable<GameObject> AllGameObjects { get { return _all.Where(g => !g._destroyed).ToArray(); } }

		/// <summary>Whether a scene load leaves the object (DontDestroyOnLoad was called on it).</summary>
		public static bool IsKeptOnLoad(GameObject go) { return go._dontDestroyOnLoad; }

		internal static void Register(GameObject go) { if (!go._isAsset) _all.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { _behaviours.Add(mb); }
		internal static void MarkAsset(GameObject go)
		{
			go._isAsset = true; _all.Remove(go);
			foreach (var t in go.transform._children) MarkAsset(t.gameObject);
		}

		/// <summary>Runs one frame of dt seconds: Starts, FixedUpdates (0.02 s steps), Updates, coroutines, LateUpdates, then destroys.</summary>
		public static void RunFrame(float dt)
		{
			Input.NewFrame();
			Debug.NewFrame();
			Time.frameCount++;
			Time._unscaledDeltaTime = dt; Time._realtime += dt;
			Time._deltaTime = Math.Min(dt, 1f / 3f) * Time.timeScale;
			Time._time += Time._deltaTime;
			RunStarts();
			_fixedAccum += Time._deltaTime;
			while (Time.fixedDeltaTime > 0 && _fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				_fixedAccum -= Time.fixedDeltaTime;
				Time._fixedTime += Time.fixedDeltaTime;
				Time._inFixed = true;
				try { ForEachStarted("FixedUpdate"); }
				finally { Time._inFixed = false; }
			}
			RunStarts();
			ForEachStarted("Update");
			RunCoroutines();
			RunStarts();
			ForEachStarted("LateUpdate");
			RunDestroys();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var todo = _behaviours.Where(b => !b._started && b._awoken && !b._destroyed && b._enabled && !b._go._isAsset && b._go.activeInHierarchy).ToArray();
				if (todo.Length == 0) return;
				foreach (var b in todo) if (!b._started && !b._destroyed && b._enabled && b._go.activeInHierarchy) { b._started = true; Call(b, "Start"); }
			}
		}
		static void ForEachStarted(string message)
		{
			_behaviours.RemoveAll(b => b._destroyed);
			foreach (var b in _behaviours.ToArray())
				if (b._started && !b._destroyed && b._enabled && !b._go._isAsset && b._go.activeInHierarchy) Call(b, message);
		}

		// --- messages, found by name on the script's type (private ones too) ---
		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			lock (_methods)
			{
				if (_methods.TryGetValue(key, out var m)) return m;
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				return _methods[key] = m;
			}
		}
		/// <summary>Calls a message on a script by name; an exception inside is logged and the loop goes on. A message returning IEnumerator (Start) runs as a coroutine.</summary>
		internal static void Call(Object target, string message)
		{
			var m = FindMethod(target.GetType(), message, 0);
			if (m == null) return;
			try
			{
				var r = m.Invoke(m.IsStatic ? null : target, null);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
		}

		// --- coroutines ---
		static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner._go == null || !owner._go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return;
			}
			var c = new Coroutine { _owner = owner, _routine = routine };
			_coroutines.Add(c);
			Step(c);
		}
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c._routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, c._owner); more = false; }
			if (!more) { _coroutines.Remove(c); return; }
			// Whatever the routine yields, such as WaitForSeconds or another coroutine, is ignored
			// here and the routine resumes on the next frame, whereas Unity waits for the yielded
			// instruction.
			c._frame = Time.frameCount;
		}
		// after Update: a routine resumes on the frame after its yield.
		static void RunCoroutines()
		{
			foreach (var c in _coroutines.ToArray())
			{
				if (c._owner._destroyed || c._owner._go == null || !c._owner._go.activeInHierarchy) { _coroutines.Remove(c); continue; }
				if (Time.frameCount > c._frame) Step(c);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			_coroutines.RemoveAll(c => c._owner == (object)owner);
		}

		// --- destruction (deferred to the end of the frame, as Unity does) ---
		internal static void ScheduleDestroy(Object obj, float t) { _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t))); }
		static void RunDestroys()
		{
			for (int pass = 0; pass < 10 && _pendingDestroy.Count > 0; pass++)
			{
				var due = _pendingDestroy.Where(p => p.Value <= Time.time + 1e-6f).ToArray();
				if (due.Length == 0) break;
				foreach (var p in due) { _pendingDestroy.Remove(p); DestroyNow(p.Key); }
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj._destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && !go._isAsset) go.Activate(false, true);
				DestroyTree(go);
				var p = go.transform._parent; if (p != null) p._children.Remove(go.transform);
				go.transform._parent = null;
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb._onEnableCalled) { mb._onEnableCalled = false; Call(mb, "OnDisable"); }
					StopCoroutines(mb);
					if (mb._awoken) Call(mb, "OnDestroy");
				}
				c._destroyed = true;
				c._go?._components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject so) { Call(so, "OnDisable"); Call(so, "OnDestroy"); _scriptables.Remove(so); }
				obj._destroyed = true;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var ch in go.transform._children.ToArray()) DestroyTree(ch.gameObject);
			foreach (var c in go._components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb._awoken && !go._isAsset) Call(mb, "OnDestroy");
				}
			foreach (var c in go._components) c._destroyed = true;
			go._destroyed = true;
			_all.Remove(go);
		}
	}
}
