// Stand-in for the studio framework: managed init and update lists, GameObject state capture, SimpleStates, ObjectPool, JobCounter, FrameDelayedActions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MirevexEngine
{
	/// <summary>FULL runs each target's initialise once; RESET runs the reset hooks of initialised targets.</summary>
	public enum EManagedInitType { FULL, RESET }

	/// <summary>
	/// A script's hooks for the scene's managed initialisation and reset. Every live target is kept in one
	/// registry (from construction to OnDestroy) that FindAndInitialize walks.
	/// </summary>
	public class ManagedInitTarget
	{
		static readonly List<ManagedInitTarget> _targets = new List<ManagedInitTarget>();

		readonly Action _onPreInitialize, _onInitialize, _onReset, _onPostReset;

		public ManagedInitTarget(MonoBehaviour parentScript, Action onPreInitialize, Action onInitialize, Action onReset, Action onPostReset)
		{
			_pParentScript = parentScript;
			_onPreInitialize = onPreInitialize;
			_onInitialize = onInitialize;
			_onReset = onReset;
			_onPostReset = onPostReset;
			_targets.Add(this);
		}

		public MonoBehaviour _pParentScript { get; private set; }
		public bool _pIsInitialized { get; set; }

		public void OnDestroy() { _targets.Remove(this); }

		/// <summary>
		/// Runs the targets whose script sits on root (or under it when isIncludeChildren; every target when root
		/// is null), skipping inactive ones unless isIncludeInactive and those the filter refuses.
		/// </summary>
		public static void FindAndInitialize(EManagedInitType type, GameObject root, bool isIncludeInactive, bool isIncludeChildren, Func<ManagedInitTarget, bool> filter)
		{
			foreach (ManagedInitTarget t in _targets.ToArray()) {
				MonoBehaviour script = t._pParentScript;
				if (script == null || !_targets.Contains(t)) continue;
				if (root != null && !IsUnder(script.transform, root.transform, isIncludeChildren)) continue;
				if (!isIncludeInactive && !script.gameObject.activeInHierarchy) continue;
				if (filter != null && !filter(t)) continue;
				if (type == EManagedInitType.FULL) {
					if (t._pIsInitialized) continue;
					if (t._onPreInitialize != null) t._onPreInitialize();
					if (t._onInitialize != null) t._onInitialize();
					t._pIsInitialized = true;
				} else if (t._pIsInitialized) {
					if (t._onReset != null) t._onReset();
					if (t._onPostReset != null) t._onPostReset();
				}
			}
		}

		static bool IsUnder(Transform t, Transform root, bool isIncludeChildren)
		{
			if (t == root) return true;
			if (!isIncludeChildren) return false;
			for (Transform p = t.parent; p != null; p = p.parent) if (p == root) return true;
			return false;
		}
	}

	/// <summary>A GameObject's parent, world pose and active state, captured for a later restore.</summary>
	public class GameObjectState
	{
		public Transform _pParent { get; set; }
		public Vector3 _pPosition { get; set; }
		public Quaternion _pRotation { get; set; }
		public bool _pIsActive { get; set; }
	}

	/// <summary>An enum-keyed state machine with begin and update callbacks per state.</summary>
	public class SimpleStates<T> where T : struct
	{
		readonly T _initialState;
		T _state;

		public SimpleStates(T initialState) { _initialState = _state = initialState; }

		public Dictionary<T, Action> _pOnBeginState { get; } = new Dictionary<T, Action>();
		public Dictionary<T, Action<float>> _pOnUpdateState { get; } = new Dictionary<T, Action<float>>();
		public event Action<T, T> _pOnStateChanged;

		/// <summary>Setting fires _pOnStateChanged(old, new), then the new state's begin callback.</summary>
		public T _pState
		{
			get { return _state; }
			set {
				T old = _state;
				_state = value;
				if (_pOnStateChanged != null) _pOnStateChanged(old, value);
				Action begin;
				if (_pOnBeginState.TryGetValue(value, out begin) && begin != null) begin();
			}
		}

		public void ResetState() { _pState = _initialState; }

		public void OnUpdate(float dt)
		{
			Action<float> update;
			if (_pOnUpdateState.TryGetValue(_state, out update) && update != null) update(dt);
		}
	}
}

namespace MirevexEngine.ManagedUpdate
{
	public interface ITarget
	{
		void ManagedUpdate(float dt);
	}

	public static class Target
	{
		public static ITarget Create(Action<float> update) { return new DelegateTarget(update); }

		class DelegateTarget : ITarget
		{
			readonly Action<float> _update;
			public DelegateTarget(Action<float> update) { _update = update; }
			public void ManagedUpdate(float dt) { _update(dt); }
		}
	}

	/// <summary>Targets ticked in the order added; targets may add or remove targets during an update.</summary>
	public class TargetList
	{
		readonly List<ITarget> _targets = new List<ITarget>();

		public void AddTarget(ITarget target) { if (target != null && !_targets.Contains(target)) _targets.Add(target); }
		public void RemoveTarget(ITarget target) { _targets.Remove(target); }

		public void Update(float dt)
		{
			foreach (ITarget t in _targets.ToArray()) if (_targets.Contains(t)) t.ManagedUpdate(dt);
		}
	}
}

public static class GameObjectStateExtensions
{
	public static MirevexEngine.GameObjectState GetState(this GameObject go)
	{
		return new MirevexEngine.GameObjectState {
			_pParent = go.transform.parent, _pPosition = go.transform.position, _pRotation = go.transform.rotation, _pIsActive = go.activeSelf
		};
	}

	/// <summary>Puts back the parent, world pose and active state.</summary>
	public static void SetState(this GameObject go, MirevexEngine.GameObjectState state)
	{
		if (state == null) return;
		if (go.transform.parent != state._pParent) go.transform.parent = state._pParent;
		go.transform.position = state._pPosition;
		go.transform.rotation = state._pRotation;
		go.SetActive(state._pIsActive);
	}
}

/// <summary>A fixed set of objects made up front; Allocate answers null when all are in use.</summary>
public class ObjectPool<T> where T : class
{
	readonly List<T> _free = new List<T>(), _active = new List<T>();
	readonly Action<T> _onFree;

	public ObjectPool(int capacity, Func<T> create, Action<T> onFree)
	{
		_onFree = onFree;
		for (int i = 0; i < capacity; ++i) _free.Add(create());
	}

	/// <summary>A copy of the objects in use, so Free is allowed while iterating.</summary>
	public IEnumerable<T> ActiveObjects { get { return _active.ToArray(); } }

	public T Allocate()
	{
		if (_free.Count == 0) return null;
		T obj = _free[_free.Count - 1];
		_free.RemoveAt(_free.Count - 1);
		_active.Add(obj);
		return obj;
	}

	public void Free(T obj)
	{
		if (!_active.Remove(obj)) return;
		_free.Add(obj);
		if (_onFree != null) _onFree(obj);
	}
}

/// <summary>Counts open jobs and calls back when the count returns to zero.</summary>
public class JobCounter
{
	readonly Action _onAllDone;
	int _count;

	public JobCounter(Action onAllDone) { _onAllDone = onAllDone; }

	public void BeginJob() { ++_count; }

	public void EndJob()
	{
		if (_count <= 0) return;
		if (--_count == 0 && _onAllDone != null) _onAllDone();
	}
}

/// <summary>Actions run after a number of OnFrame calls (actions added while running wait for the next frames).</summary>
public class FrameDelayedActions
{
	class Entry { public Action Action; public int Frames; }

	readonly List<Entry> _entries = new List<Entry>();

	public void AddAction(Action action, int frames = 1) { _entries.Add(new Entry { Action = action, Frames = frames }); }

	public void OnFrame()
	{
		foreach (Entry e in _entries.ToArray()) {
			if (--e.Frames > 0) continue;
			_entries.Remove(e);
			if (e.Action != null) e.Action();
		}
	}
}
