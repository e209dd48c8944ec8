/*
 * Tests progression data outside the flow: a mission definition built from JSON and then re-read,
 * and an XP gain that moves the player's level and saves it. The first test swaps Debug.LogHandler
 * for a list so it can assert on what parsing logged, and restores the handler in finally so a
 * throwing parse doesn't leave logging redirected for other tests.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

[Collection("Scene")]
public class ProgressionTests
{
	readonly SceneFixture _scene;
	public ProgressionTests(SceneFixture scene) { _scene = scene; }

	[Fact]
	public void AMissionDefinitionMakesEachGoalByItsKindAndAReReadReplacesThem()
	{
		List<string> log = new List<string>();
		System.Action<string> handler = Debug.LogHandler;
		Debug.LogHandler = log.Add;
		MissionDefinition missionDef;
		try
		{
			// Each goal is an object keyed by its kind (Time, Points), which decides the goal type
			// made. The colour field must produce a log line, caught by the swapped handler.
			missionDef = MissionDefinition.CreateInstance(JsonMapper.ToObject("{\"name\":\"Test\",\"timeLimit\":12,\"colour\":1,"
				+ "\"goals\":[{\"Time\":{\"goalId\":1,\"target\":0,\"requiredForWin\":true}},{\"Points\":{\"goalId\":2,\"target\":100}}]}"));
		}
		finally
		{
			Debug.LogHandler = handler;
		}

		Assert.Equal("Test", missionDef._pMissionName);
		Assert.Equal(12f, missionDef._pTimeLimit);
		Assert.True(missionDef._pIsOutOfContext);
		Assert.Equal(new[] { EMissionGoal.Time, EMissionGoal.Points }, missionDef._pGoalList.ConvertAll(goal => goal._pType));
		Assert.Equal(EMissionGoal.Points, missionDef.FindGoal(2)._pType);
		Assert.Contains(log, line => line.Contains("colour"));

		// A re-read with only a goals array replaces the whole list. Mow becomes the only goal,
		// and FindGoal returns null for id 2, which is no longer present.
		ConfigData.ReadConfig(missionDef, JsonMapper.ToObject("{\"goals\":[{\"Mow\":{\"goalId\":5,\"target\":50}}]}"));
		Assert.Equal(EMissionGoal.Mow, Assert.Single(missionDef._pGoalList)._pType);
		Assert.Null(missionDef.FindGoal(2));
	}

	[Fact]
	public void GainingXpClimbsEveryLevelThatItsTotalReaches()
	{
		playerProgressionFacade progression = playerProgressionFacade.Instance;
		int level = progression._pPlayerLevel;
		// XP needed to reach two levels up. For example, at level 3 with 400 XP, where level 5
		// requires 900, the gain is 500.
		int xpToSkipALevel = PlayerLevelsDataManager._pInstance.GetLevelData(level + 2)._pXpRequired - progression._pPlayerXP;

		// playerGainXP returns true when the gain raises the level; a gain of 0 returns false.
		Assert.True(progression.playerGainXP(xpToSkipALevel));
		Assert.Equal(level + 2, progression._pPlayerLevel);
		Assert.False(progression.playerGainXP(0));
		// The new level must also be saved to PlayerPrefs under level.
		Assert.Equal(level + 2, PlayerPrefs.GetInt("level"));
	}
}
