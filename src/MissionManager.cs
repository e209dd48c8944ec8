using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using GameDefines;

/// <summary>
/// Scene singleton that runs the missions: holds the current MissionSession and resolves the
/// scene's object groups for the goals.
/// The session starts with the level, plays while the flow is at PLAY_LOCATION and is paused
/// elsewhere; when it finishes, the results go to the results screen and the flow follows
/// "Complete". A level left before then (exit, retry) ends its session without results.
/// An object group is the level's objects named like the group id, with their children.
/// </summary>
public class MissionManager : MonoBehaviour, ILocationHandler
{
	private const string PLAY_LOCATION = "FrontEndFlow.InGame.Play";

	private static MissionManager _instance;

	private MissionSession _currentSession;

	public static MissionManager _pInstance { get { return _instance; } }

	/// <summary>
	/// The session being played, or null while no mission runs.
	/// </summary>
	public MissionSession _pCurrentSession { get { return _currentSession; } }

	public bool _pIsMissionPlaying
	{
		get { return _currentSession != null && _currentSession._pIsPlaying; }
	}

	int ILocationHandler.locationChangePriority
	{
		get { return 0; }
	}

	void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
	{
		if (_currentSession != null)
		{
			_currentSession.SetPlaying(current == PLAY_LOCATION);
		}
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		else Debug.LogWarning("[MissionManager] Singleton instance already exists", gameObject);
		FlowFacade.AddLocationHandler(this);
	}

	/// <summary>
	/// The level has loaded: the session of the current mission starts, its definition read in
	/// context so that the goals find their object groups, with the game changers applied to it (the
	/// time changer extends its clock); the goals are prepared a frame later, once the garden has
	/// initialised its items.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		Screen_GameOver._pInstance.OnLevelStart();
		Screen_GameOverWebDemo._pInstance.OnLevelStart();
		ManagerPoints._pInstance.OnLevelStart();
		if (FindObjectOfType(typeof(WebDemo)) != null)
		{
			WebDemo.OnInitMission();
		}

		if (GlobalDefines._pCurrentMission == null)
		{
			// Played from the developer menus before any mission was chosen: the first one.
			GlobalDefines.SetCurrentMission(0);
		}
		ZoneData zone = GlobalDefines.GetZoneData(GlobalDefines._pCurrentZoneIndex);
		JsonData missionData = GlobalDefines._pCurrentMissionData[zone.GetMissionIndex(GlobalDefines._pCurrentMissionId)];
		GameChangers.OnMissionStarted();
		_currentSession = new MissionSession(MissionDefinition.CreateInstance(missionData));
		fuelManager.Instance.useFuel();
		if (GameChangers._pGameChangerTime)
		{
			_currentSession.ExtendTime(GameChangers.BONUS * _currentSession._pMissionDef._pTimeLimit);
		}
		yield return null;
		_currentSession.PrepareGoals();
	}

	void Update()
	{
		if (!_pIsMissionPlaying)
		{
			return;
		}

		_currentSession.OnUpdate(Time.deltaTime);
		if (_currentSession._pIsFinished)
		{
			OnSessionFinished();
		}
	}

	void OnDestroy()
	{
		if (_currentSession != null && !_currentSession._pIsFinished)
		{
			_currentSession.SetPlaying(false);
			_currentSession.CleanUp();
		}
		_currentSession = null;
		Facades<FlowFacade>.Instance.RemoveLocationChangeTarget(this);
		if (_instance == this) _instance = null;
	}

	/// <summary>
	/// Adds to outObjects the components T of the scene object group objectGroupId that pass filter.
	/// </summary>
	public void GetObjectGroupComponents<T>(List<T> outObjects, string objectGroupId, Predicate<T> filter) where T : Component
	{
		foreach (Transform groupObject in FindObjectsOfType(typeof(Transform)))
		{
			if (groupObject.name != objectGroupId)
			{
				continue;
			}
			foreach (T component in groupObject.GetComponentsInChildren<T>(true))
			{
				if (filter == null || filter(component))
				{
					outObjects.Add(component);
				}
			}
		}
	}

	/// <summary>
	/// Hands the results to the results screens (the game's and the web demo's), cleans up the goals
	/// and goes on to the outro.
	/// </summary>
	private void OnSessionFinished()
	{
		ManagerPoints._pInstance.OnLevelFinish();

		Screen_GameOver.Reset();
		Screen_GameOverWebDemo.Reset();
		foreach (MissionGoal goal in _currentSession._pMissionDef._pGoalList)
		{
			MissionGoal reportedGoal = goal;
			Screen_GameOver.AddGoalReport(ref reportedGoal);
			Screen_GameOverWebDemo.AddGoalReport(ref reportedGoal);
		}
		Screen_GameOver.Subtitle = _currentSession._pMissionDef._pMissionName;
		Screen_GameOverWebDemo.Subtitle = _currentSession._pMissionDef._pMissionName;

		_currentSession.CleanUp();
		Facades<FlowFacade>.Instance.FollowLink("Complete");
	}
}
