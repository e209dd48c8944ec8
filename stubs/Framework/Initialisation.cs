// Stand-in for the studio framework: InitialisationObject, InitialisationFacade and InitialisationState (start-up in order until every object reports FINISHED).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum InitialisationState
{
	INITIALISING,
	FINISHED,
}

/// <summary>
/// An object that takes part in start-up: it registers in Awake; the InitialisationFacade calls
/// startInitialising once, then updateInitialisation each frame until it returns FINISHED.
/// The default does its work at once and finishes.
/// </summary>
public class InitialisationObject : MonoBehaviour
{
	protected InitialisationState _currentState = InitialisationState.INITIALISING;

	protected virtual void Awake() { InitialisationFacade.Register(this); }

	protected virtual void OnDestroy() { InitialisationFacade.Unregister(this); }

	public virtual void startInitialising() { _currentState = InitialisationState.FINISHED; }

	public virtual InitialisationState updateInitialisation() { return _currentState; }
}

/// <summary>
/// Runs start-up: the registered objects one after another in registration order (the next starts
/// once the one before reports FINISHED; several can finish in one frame). Objects that register
/// later are started in turn. _pIsFinished holds once every object has finished. An object that
/// throws is logged and counted as finished, so one failure does not stop start-up.
/// </summary>
public class InitialisationFacade : MonoBehaviour
{
	private static InitialisationFacade _instance;
	private static readonly List<InitialisationObject> _pending = new List<InitialisationObject>();
	private static bool _firstStarted;
	private bool _hasRun;

	/// <summary>True while an initialisation facade is alive.</summary>
	public static bool _pExists { get { return _instance != null; } }

	/// <summary>True once the facade has run and every registered object has reported FINISHED.</summary>
	public static bool _pIsFinished { get { return _instance != null && _instance._hasRun && _pending.Count == 0; } }

	internal static void Register(InitialisationObject obj)
	{
		if (!_pending.Contains(obj)) _pending.Add(obj);
	}

	internal static void Unregister(InitialisationObject obj)
	{
		int index = _pending.IndexOf(obj);
		if (index < 0) return;
		_pending.RemoveAt(index);
		if (index == 0) _firstStarted = false;
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Debug.LogWarning("[InitialisationFacade] One already exists; this one is destroyed");
			Destroy(this);
			return;
		}
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	private void Update()
	{
		if (_instance != this) return;
		_hasRun = true;
		while (_pending.Count > 0)
		{
			InitialisationObject obj = _pending[0];
			if (obj == null) { _pending.RemoveAt(0); _firstStarted = false; continue; }
			InitialisationState state;
			try
			{
				if (!_firstStarted)
				{
					_firstStarted = true;
					obj.startInitialising();
				}
				state = obj.updateInitialisation();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Debug.LogError("[InitialisationFacade] " + obj.GetType().Name + " failed to initialise; start-up goes on without it");
				state = InitialisationState.FINISHED;
			}
			if (state != InitialisationState.FINISHED) return;
			if (_pending.Count > 0 && _pending[0] == obj) _pending.RemoveAt(0);
			_firstStarted = false;
		}
	}
}
