using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton that runs the missions: holds the current MissionSession and resolves the
/// scene's object groups for the goals.
/// </summary>
public class MissionManager : MonoBehaviour
{
	private static MissionManager _instance;

	private MissionSession _currentSession;

	public static MissionManager _pInstance { get { return _instance; } }

	/// <summary>
	/// The session being played, or null while no mission runs.
	/// </summary>
	public MissionSession _pCurrentSession { get { return _currentSession; } }

	public bool _pIsMissionPlaying
	{
		get { throw new NotImplementedException(); }
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		else Debug.LogWarning("[MissionManager] Singleton instance already exists", gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	/// <summary>
	/// Adds to outObjects the components T of the scene object group objectGroupId that pass filter.
	/// </summary>
	public void GetObjectGroupComponents<T>(List<T> outObjects, string objectGroupId, Predicate<T> filter) where T : Component
	{
		throw new NotImplementedException();
	}
}
