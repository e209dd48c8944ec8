using Xunit;

[Collection("Scene")]
public class StartTests
{
	readonly SceneFixture _scene;
	public StartTests(SceneFixture scene) { _scene = scene; }

	[Fact]
	public void TheStartShowsTheTitleScreenAfterTheSplash()
	{
		string shown = _scene.Run("show");

		Assert.Contains("[FlowFacade] Location Splash -> FrontEndFlow.Title by 'Continue'", _scene.Output.ToString());
		Assert.Contains("location: FrontEndFlow.Title", shown);
		Assert.Contains("screen Screen_Title", shown);
		Assert.Contains("OnStartPressed", shown);
	}

	[Fact]
	public void TapIsRefusedForAScreenThatIsNotShowing()
	{
		Assert.Contains("refused: Screen_Credits is not showing", _scene.Run("tap Screen_Credits.onConnected"));
	}
}
