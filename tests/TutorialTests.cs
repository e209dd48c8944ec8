/*
 * Leads a new player through the tutorial: the strip pages, the guided first mission, and the map
 * story that follows its win. LoadTutorialLevel saves a stage and reloads it the way the start
 * does. The test sets stage 0 and restores stage 4 in finally, so the shared scene gets its stage
 * back even if an assertion fails.
 */
using GameDefines;
using UnityEngine;
using Xunit;

[Collection("Scene")]
public class TutorialTests
{
	readonly SceneFixture _scene;
	public TutorialTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }

	/// <summary>The saved tutorial stage, loaded as the start loads it.</summary>
	static void LoadTutorialLevel(int level)
	{
		// The key carries the GlobalDefines._prePend prefix, as it is saved at start;
		// loadTutorialProgress then reads it back into the manager.
		PlayerPrefsFacade.SetInt(GlobalDefines._prePend + TutorialManager.TUTORIAL_LEVEL, level);
		TutorialManager.Instance.loadTutorialProgress();
	}

	[Fact]
	public void ANewPlayerSeesTheStripPagesIsLedThroughTheFirstMissionAndItsWinStartsTheMapStory()
	{
		_scene.ToTitle();
		LoadTutorialLevel(0);
		try
		{
			_scene.Run("link Tutorial");
			Assert.Contains("_titleLabel: Mow the lawn", _scene.Run("show"));
			_scene.Run("tap Screen_TutorialStrip.OnContinuePressed");
			Assert.Contains("_titleLabel: Mind the garden", _scene.Run("show"));
			_scene.Run("tap Screen_TutorialStrip.OnContinuePressed");
			_scene.Run("tap Screen_TutorialStrip.OnContinuePressed");
			Assert.Equal("FrontEndFlow.Title", Location);

			// Mission 2 is chosen first to show that pressing Start during the tutorial resets the
			// current mission to index 0.
			GlobalDefines.SetCurrentMission(2);
			_scene.Run("tap Screen_Title.OnStartPressed");
			Assert.Equal(0, GlobalDefines._pCurrentMissionIndex);
			_scene.Run("tap MissionButton1.OnPlay");
			_scene.Run("wait 1");
			_scene.Run("tap Screen_Brief.OnPressedPlay");
			_scene.Run("wait 1");
			_scene.Run("tap Screen_GameLoading.OnPressedPlay");
			_scene.Run("wait 1");
			string story = _scene.Run("show");
			Assert.Contains("sprite TutorialGrassPointer: tutorialArrow", story);
			// Pause is off while the tutorial dialogue runs.
			Assert.Contains("refused: PauseButton is off", _scene.Run("tap Screen_HUD.OnPausePressed"));
			_scene.Run("tap Screen_DialogueOverlay.OnNextPressed");
			_scene.Run("wait 0.1");
			Assert.Contains("sprite TutorialSteeringPointer: tutorialArrow", _scene.Run("show"));
			_scene.PageStory();
			_scene.Run("wait 25");
			Assert.Equal("FrontEndFlow.InGame.Results", Location);
			// The win raises the tutorial level to 1, both in progression and in the saved prefs.
			Assert.Equal(1, playerProgressionFacade.Instance._pTutorialLevel);
			Assert.Equal(1, PlayerPrefsFacade.GetInt(GlobalDefines._prePend + TutorialManager.TUTORIAL_LEVEL, 0));

			_scene.Run("tap Screen_GameOver.OnContinuePressed");
			string map = _scene.Run("show");
			Assert.Contains("screen Screen_Map (input off)", map);
			Assert.Contains("_leftDialogueLabel: Nicely done!", map);
			Assert.Equal(1, GlobalDefines._pCurrentMissionIndex);
			// Map input is off until its story is paged, so even mission 2 is refused. Afterwards
			// an arrow marks mission 2 and mission 3's play button stays off.
			Assert.Contains("refused", _scene.Run("tap MissionButton2.OnPlay"));
			_scene.PageStory();
			Assert.Contains("sprite MissionButton2/_tutorialArrow: tutorialArrow", _scene.Run("show"));
			Assert.Contains("refused: PlayButton is off", _scene.Run("tap MissionButton3.OnPlay"));
			_scene.Run("tap MissionButton2.OnPlay");
			Assert.Equal("FrontEndFlow.Brief", Location);
		}
		finally
		{
			LoadTutorialLevel(4);
		}
		_scene.ToTitle();
	}
}
