/*
 * Plays one mission through taps: the map, brief, loading, intro story, countdown, play, pause and
 * results. ByNameOrderer runs the tests in name order: "MapShows" before "Pausing" and "PlayedTo",
 * then "TheIntro". The map therefore sees mission 2 locked before the win that unlocks it. Each
 * test leaves the flow on the map, either by ExitToMap or through the results, so the next one can
 * start from there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>Runs a class's tests in the order of their names: the map's first look comes before any mission is won.</summary>
public class ByNameOrderer : ITestCaseOrderer
{
	public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
	{
		// Sorting by method name alone fixes the order, whatever order the test cases arrive in.
		return testCases.OrderBy(t => t.TestMethod.Method.Name);
	}
}

/// <summary>One mission, from the map through the brief, loading, intro and play to the results, as a player taps it.</summary>
[Collection("Scene")]
[TestCaseOrderer("ByNameOrderer", "Program.Tests")]
public class MissionTests
{
	readonly SceneFixture _scene;
	public MissionTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static MissionSession Session { get { return MissionManager._pInstance._pCurrentSession; } }

	void ToMap()
	{
		// Only a flow at the title is moved on; anywhere other than the title or map fails the
		// assert.
		if (Location == "FrontEndFlow.Title") _scene.Run("tap Screen_Title.OnStartPressed");
		Assert.Equal("FrontEndFlow.Map", Location);
	}

	/// <summary>Mission 1 from the map to the start of its intro; returns what the loading screen's play printed.</summary>
	string PlayFirstMission()
	{
		ToMap();
		_scene.Run("tap MissionButton1.OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_Brief.OnPressedPlay");
		_scene.Run("wait 1");
		// Returns the tap's printed output, which the intro test searches for the flow transition.
		return _scene.Run("tap Screen_GameLoading.OnPressedPlay");
	}

	void ExitToMap()
	{
		_scene.Run("tap Screen_HUD.OnPausePressed");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_PauseMenu.OnExitPressed");
		Assert.Equal("FrontEndFlow.Map", Location);
	}

	[Fact]
	public void MapShowsTheZonesMissionsAndOnlyAnUnlockedOneGoesOnToItsBrief()
	{
		ToMap();
		string map = _scene.Run("show");
		Assert.Contains("MissionButton4/_number: 4", map);
		Assert.DoesNotContain("MissionButton1/_lock", map);
		Assert.Contains("MissionButton4/_lock: padLock", map);

		// Mission 4 is locked, so Next leaves the flow on the map.
		_scene.Run("tap MissionButton4.OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		Assert.Equal("FrontEndFlow.Map", Location);

		_scene.Run("tap MissionButton1.OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		_scene.Run("wait 1");
		string brief = _scene.Run("show");
		Assert.Equal("FrontEndFlow.Brief", Location);
		Assert.Contains("_titleText: First Cut", brief);
		Assert.Contains("_goalBars1/_goalLabel: Mow the grass", brief);
		_scene.Run("tap Screen_Brief.OnBackPressed");
	}

	[Fact]
	public void PausingStopsTheSessionClockAndResumingRestartsItAfterTheCountdown()
	{
		PlayFirstMission();
		_scene.Run("wait 1");
		_scene.PageStory();
		_scene.Run("wait 5");
		Assert.True(Session._pIsPlaying);

		_scene.Run("tap Screen_HUD.OnPausePressed");
		// The clock is read at the pause and must not change during two paused seconds, nor during
		// the two seconds of countdown after Continue; after that it must fall.
		float paused = Session._pTimeRemaining;
		_scene.Run("wait 2");
		Assert.Equal("FrontEndFlow.InGame.PauseMenu", Location);
		Assert.Equal(paused, Session._pTimeRemaining);

		_scene.Run("tap Screen_PauseMenu.OnContinuePressed");
		_scene.Run("wait 2");
		Assert.Equal(paused, Session._pTimeRemaining);
		_scene.Run("wait 2");
		Assert.Equal("FrontEndFlow.InGame.Play", Location);
		Assert.True(Session._pTimeRemaining < paused);
		ExitToMap();
	}

	[Fact]
	public void PlayedToItsTimeLimitTheMissionEndsShowsItsResultsAndAWinUnlocksTheNext()
	{
		PlayFirstMission();
		_scene.Run("wait 1");
		_scene.PageStory();
		// After one second plus paging, the 29-second wait takes the mission past its time limit
		// to a won result.
		_scene.Run("wait 29");
		Assert.Equal("FrontEndFlow.InGame.Results", Location);
		Assert.True(Session._pIsFinished && Session._pHasWon);
		string results = _scene.Run("show");
		Assert.Contains("goalUIInfo0/label: You kept mowing to the end", results);
		Assert.Contains("goalUIInfo0/_tickRef: tick", results);
		Assert.Contains("goalUIInfo1/_crossRef: cross", results);
		Assert.Contains("_labelMainGoalProgress: 1/1", results);
		// The win is saved in PlayerPrefs under "mission1" as JSON with "_unlocked":true.
		Assert.Contains("\"_unlocked\":true", PlayerPrefs.GetString("mission1"));

		_scene.Run("tap Screen_GameOver.OnContinuePressed");
		Assert.Equal("FrontEndFlow.Map", Location);
		Assert.DoesNotContain("MissionButton2/_lock", _scene.Run("show"));
	}

	[Fact]
	public void TheIntroStoryPagesToItsEndAndTheIntroStatesFollowTheFlowToPlay()
	{
		// The wait after the loading tap prints the switch to IntroCamera by its Continue link.
		string intro = PlayFirstMission() + _scene.Run("wait 1");
		Assert.Contains("Loading -> FrontEndFlow.InGame.IntroCamera by 'Continue'", intro);
		Assert.Equal("FrontEndFlow.InGame.IntroStory", Location);
		string page = _scene.Run("show");
		Assert.Contains("_leftNameLabel: Gramps", page);
		Assert.Contains("_leftDialogueLabel: Welcome to the garden!", page);
		_scene.Run("tap Screen_DialogueOverlay.OnNextPressed");
		Assert.Contains("_leftDialogueLabel: Steer the mower", _scene.Run("show"));
		// PageStory returns the output of paging, which includes the switch to Countdown; the
		// session is not playing until the 3-second countdown ends.
		Assert.Contains("IntroStory -> FrontEndFlow.InGame.Countdown by 'Continue'", _scene.PageStory());
		Assert.Equal("FrontEndFlow.InGame.Countdown", Location);
		Assert.True(Screen_HUD.Instance._pIsCountingDown);
		Assert.False(Session._pIsPlaying);

		_scene.Run("wait 3");
		Assert.Equal("FrontEndFlow.InGame.Play", Location);
		Assert.True(Session._pIsPlaying);
		ExitToMap();
	}
}
