using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A mission read from the mission data: its name and brief, its goals, start health, intro camera
/// and story, trophy points and recommended boosts.
/// Goals are read from "goals", a list of objects with one key each, the goal's kind
/// (EMissionGoal name): "goals": [ {"Time": {...}}, {"Mow": {...}} ].
/// </summary>
public class MissionDefinition : ScriptableObject, ConfigData.ITarget
{
	[SerializeField] private string _missionName = string.Empty;
	[SerializeField] private string _missionBrief = string.Empty;
	[SerializeField] private float _timeLimit;
	[SerializeField] private float _startHealth;
	[SerializeField] private string _introCameraId;
	[SerializeField] private string _introStoryId;
	[SerializeField] private int _trophyPointsWorth;
	[SerializeField] private List<GameDefines.EBoostType> _recommendedBoosts = new List<GameDefines.EBoostType>();
	[SerializeField] private List<MissionGoal> _goalList = new List<MissionGoal>();
	private bool _isOutOfContext;

	/// <summary>
	/// Creates a definition, and reads configData into it when one is given.
	/// </summary>
	public static MissionDefinition CreateInstance(JsonData configData = null)
	{
		MissionDefinition missionDef = ScriptableObject.CreateInstance<MissionDefinition>();
		if (configData != null)
		{
			ConfigData.ReadConfig(missionDef, configData);
		}
		return missionDef;
	}

	public string _pMissionName
	{
		get { return _missionName; }
	}

	public string _pMissionBrief
	{
		get { return _missionBrief; }
	}

	/// <summary>
	/// True when the mission is used away from its garden (brief screens), so scene objects are
	/// not looked up: set when it is read while no MissionManager exists.
	/// </summary>
	public bool _pIsOutOfContext
	{
		get { return _isOutOfContext; }
	}

	/// <summary>
	/// Seconds that a session of this mission lasts.
	/// </summary>
	public float _pTimeLimit
	{
		get { return _timeLimit; }
	}

	public float _pStartHealth
	{
		get { return _startHealth; }
	}

	public bool _pHasIntroCamera
	{
		get { return !string.IsNullOrEmpty(_introCameraId); }
	}

	public string _pIntroCameraId
	{
		get { return _introCameraId; }
	}

	public bool _pHasIntroStory
	{
		get { return !string.IsNullOrEmpty(_introStoryId); }
	}

	public string _pIntroStoryId
	{
		get { return _introStoryId; }
	}

	public int _pTrophyPointsWorth
	{
		get { return _trophyPointsWorth; }
	}

	/// <summary>
	/// The goals in the order the data lists them.
	/// </summary>
	public List<MissionGoal> _pGoalList
	{
		get { return _goalList; }
	}

	/// <summary>
	/// The goal with unique id goalId, or null.
	/// </summary>
	public MissionGoal FindGoal(int goalId)
	{
		return _goalList.Find(goal => goal._pUid == goalId);
	}

	/// <summary>
	/// Whether the scene object lies in the garden's area in play (every object does when the
	/// garden has none).
	/// </summary>
	public bool IsLocalAreaObject(GameObject obj)
	{
		GameArea gameArea = GardenInfo.Instance._pCurrGameArea;
		return gameArea == null || gameArea.DoesContainScenePoint(obj.transform.position);
	}

	/// <summary>
	/// The recommended boost in slot index, or EBoostType.NUM_BOOST_TYPES for none.
	/// </summary>
	public GameDefines.EBoostType GetRecommendedBoost(int index)
	{
		if (index < 0 || index >= _recommendedBoosts.Count)
		{
			return GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
		return _recommendedBoosts[index];
	}

	// ConfigData.ITarget
	void ConfigData.ITarget.SetValue(ConfigData.IPath path, JsonData valueData)
	{
		switch (path._pFullPath)
		{
		case "name":
			ConfigData.ReadString(valueData, value => _missionName = value, msg => Debug.LogWarning("Failed to read mission name: " + msg));
			return;
		case "brief":
			ConfigData.ReadString(valueData, value => _missionBrief = value, msg => Debug.LogWarning("Failed to read mission brief: " + msg));
			return;
		case "timeLimit":
			ConfigData.ReadFloat(valueData, value => _timeLimit = value, msg => Debug.LogWarning("Failed to read mission time limit: " + msg));
			return;
		case "startHealth":
			ConfigData.ReadFloat(valueData, value => _startHealth = value, msg => Debug.LogWarning("Failed to read mission start health: " + msg));
			return;
		case "introCamera":
			ConfigData.ReadString(valueData, value => _introCameraId = value, msg => Debug.LogWarning("Failed to read mission intro camera: " + msg));
			return;
		case "introStory":
			ConfigData.ReadString(valueData, value => _introStoryId = value, msg => Debug.LogWarning("Failed to read mission intro story: " + msg));
			return;
		case "trophyPoints":
			ConfigData.ReadInt(valueData, value => _trophyPointsWorth = value, msg => Debug.LogWarning("Failed to read mission trophy points: " + msg));
			return;
		}

		if (path._pElements.Count == 2 && path._pElements[0] == "recommendedBoosts" && path._pIndices[1].HasValue)
		{
			int index = path._pIndices[1].Value;
			ConfigData.ReadString(valueData, value => _recommendedBoosts[index] = GameDefines.GlobalDefines.GetBoostTypeFromString(value), msg => Debug.LogWarning("Failed to read mission recommended boost: " + msg));
			return;
		}

		Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
	}

	/// <summary>
	/// Mission data is only read, never written back.
	/// </summary>
	JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
	{
		Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
		return null;
	}

	void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
	{
		switch (path._pFullPath)
		{
		case "goals":
			// Each element's goal is created by GetTarget when its kind is read.
			_goalList = new List<MissionGoal>(length);
			break;
		case "recommendedBoosts":
			_recommendedBoosts = new List<GameDefines.EBoostType>();
			for (int i = 0; i < length; i++)
			{
				_recommendedBoosts.Add(GameDefines.EBoostType.NUM_BOOST_TYPES);
			}
			break;
		default:
			Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
			break;
		}
	}

	int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
	{
		Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
		return 0;
	}

	/// <summary>
	/// The root read starts from a blank definition, so reading again replaces everything (goals
	/// included), and notes whether the mission is read in its garden.
	/// </summary>
	void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
	{
		if (path._pElements.Count > 0)
		{
			return;
		}

		_missionName = string.Empty;
		_missionBrief = string.Empty;
		_timeLimit = 0f;
		_startHealth = 0f;
		_introCameraId = null;
		_introStoryId = null;
		_trophyPointsWorth = 0;
		_recommendedBoosts = new List<GameDefines.EBoostType>();
		_goalList = new List<MissionGoal>();
		_isOutOfContext = MissionManager._pInstance == null;
	}

	/// <summary>
	/// Once the whole mission is read, each goal finishes its config (scene lookups, dependencies
	/// on the other goals).
	/// </summary>
	void ConfigData.ITarget.EndRead(ConfigData.IPath path)
	{
		if (path._pElements.Count > 0)
		{
			return;
		}

		for (int i = 0; i < _goalList.Count; i++)
		{
			_goalList[i].PostConfig();
		}
	}

	/// <summary>
	/// "goals[i].Kind" creates a goal of that kind, which reads the rest of the element.
	/// </summary>
	ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
	{
		if (path._pElements[0] == "recommendedBoosts" && path._pElements.Count == 1)
		{
			return this;
		}
		if (path._pElements[0] == "goals" && path._pElements.Count < 3)
		{
			return this;
		}
		if (path._pElements[0] == "goals" && path._pElements.Count == 3)
		{
			MissionGoal goal = null;
			switch (path._pElements[2])
			{
			case "Boost": goal = MissionGoal.CreateInstance<MissionGoal_Boost>(this); break;
			case "Collect": goal = MissionGoal.CreateInstance<MissionGoal_Collect>(this); break;
			case "Combo": goal = MissionGoal.CreateInstance<MissionGoal_Combo>(this); break;
			case "Destroy": goal = MissionGoal.CreateInstance<MissionGoal_Destroy>(this); break;
			case "Exit": goal = MissionGoal.CreateInstance<MissionGoal_Exit>(this); break;
			case "Health": goal = MissionGoal.CreateInstance<MissionGoal_Health>(this); break;
			case "Mow": goal = MissionGoal.CreateInstance<MissionGoal_Mow>(this); break;
			case "Points": goal = MissionGoal.CreateInstance<MissionGoal_Points>(this); break;
			case "Time": goal = MissionGoal.CreateInstance<MissionGoal_Time>(this); break;
			}
			if (goal != null)
			{
				_goalList.Add(goal);
				return goal;
			}
		}

		Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
		return null;
	}
}
