using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A mission read from the mission data: its name and brief, its goals, start health, intro camera
/// and story, trophy points and recommended boosts.
/// </summary>
public class MissionDefinition : ScriptableObject, ConfigData.ITarget
{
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
		get { throw new NotImplementedException(); }
	}

	public string _pMissionBrief
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// True when the mission is used away from its garden (brief screens), so scene objects are
	/// not looked up.
	/// </summary>
	public bool _pIsOutOfContext
	{
		get { throw new NotImplementedException(); }
	}

	public float _pStartHealth
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pHasIntroCamera
	{
		get { throw new NotImplementedException(); }
	}

	public string _pIntroCameraId
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pHasIntroStory
	{
		get { throw new NotImplementedException(); }
	}

	public string _pIntroStoryId
	{
		get { throw new NotImplementedException(); }
	}

	public int _pTrophyPointsWorth
	{
		get { throw new NotImplementedException(); }
	}

	public List<MissionGoal> _pGoalList
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The goal with unique id goalId, or null.
	/// </summary>
	public MissionGoal FindGoal(int goalId)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the scene object belongs to this mission's local area.
	/// </summary>
	public bool IsLocalAreaObject(GameObject obj)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The recommended boost in slot index, or EBoostType.NUM_BOOST_TYPES for none.
	/// </summary>
	public GameDefines.EBoostType GetRecommendedBoost(int index)
	{
		throw new NotImplementedException();
	}

	// ConfigData.ITarget
	void ConfigData.ITarget.SetValue(ConfigData.IPath path, JsonData valueData)
	{
		throw new NotImplementedException();
	}

	JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
	{
		throw new NotImplementedException();
	}

	void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
	{
		throw new NotImplementedException();
	}

	int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
	{
		throw new NotImplementedException();
	}

	void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
	{
		throw new NotImplementedException();
	}

	void ConfigData.ITarget.EndRead(ConfigData.IPath path)
	{
		throw new NotImplementedException();
	}

	ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
	{
		throw new NotImplementedException();
	}
}
