/*
 * Checks the program's start and the guards on the tap command. StartShown is the screen printed
 * at start, while Output holds everything logged, including the splash's move to the title.
 */
using Xunit;

[Collection("Scene")]
public class StartTests
{
	readonly SceneFixture _scene;
	public StartTests(SceneFixture scene) { _scene = scene; }

	[Fact]
	public void TheStartShowsTheTitleScreenAfterTheSplash()
	{
		string shown = _scene.StartShown;

		Assert.Contains("[FlowFacade] Location Splash -> FrontEndFlow.Title by 'Continue'", _scene.Output.ToString());
		Assert.Contains("location: FrontEndFlow.Title", shown);
		Assert.Contains("screen Screen_Title", shown);
		Assert.Contains("OnStartPressed", shown);
	}

	[Fact]
	public void TapPressesOnlyTheButtonsOfAShowingScreen()
	{
		// tap refuses a screen that isn't showing, a component that isn't on a screen, and a
		// method that isn't one of the screen's buttons.
		Assert.Contains("refused: Screen_Credits is not showing", _scene.Run("tap Screen_Credits.onConnected"));
		Assert.Contains("refused: TutorialManager is not on a screen", _scene.Run("tap TutorialManager.OnShowTitleScreen"));
		Assert.Contains("no button ScrollToButton on Screen_Map", _scene.Run("tap Screen_Map.ScrollToButton 1"));
	}
}
