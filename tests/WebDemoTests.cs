/*
 * Runs the web demo in a host process of its own in a new folder, feeding it a command list and
 * searching the combined output. The test plays the demo mission and submits first an empty name,
 * then a name. It then checks the ranking and the store and continue buttons.
 */
using Xunit;

/// <summary>The web demo's build, started as README starts it (the host with the argument webdemo), in a process of its own.</summary>
public class WebDemoTests
{
	static string RunWebDemo(params string[] commands)
	{
		return HostProcess.Run(HostProcess.NewFolder(), "webdemo", commands);
	}

	[Fact]
	public void AScoreSavedUnderANameRanksAmongTheNpcScoresAndAnEmptyNameIsRefused()
	{
		string next = "tap Screen_DialogueOverlay.OnNextPressed";
		// Three dialogue pages and a 29-second wait end the mission. A type command with no text
		// leaves the name empty.
		string output = RunWebDemo("tap Screen_BriefWebDemo.OnPressedPlay", "wait 1", "tap Screen_GameLoading.OnPressedPlay", "wait 1", next, next, next, "wait 29",
			"type _nameInput", "tap Screen_SaveScorePopUp.OnSubmitPressed", "show", "type _nameInput Robin", "tap Screen_SaveScorePopUp.OnSubmitPressed", "wait 3", "show",
			"tap AppStoreButton.OnPressed", "tap Screen_GameOverWebDemo.OnContinuePressed", "quit");

		// The output is split at location: lines. The results print after the empty submit must
		// still show the save popup, and the next print must show the ranking.
		int refused = output.IndexOf("location: FrontEndFlow.InGame.Results");
		Assert.True(refused >= 0, output);
		string afterEmpty = output.Substring(refused);
		// Searching from index 1 skips the location: at the start of afterEmpty. If there is no
		// later one, IndexOf gives -1 and Substring throws, failing the test.
		Assert.Contains("screen Screen_SaveScorePopUp", afterEmpty.Substring(0, afterEmpty.IndexOf("location:", 1)));
		string ranked = afterEmpty.Substring(afterEmpty.IndexOf("location:", 1));
		Assert.Contains("DemoResultsRow3/_nameLabel: Pip", ranked);
		Assert.Contains("DemoResultsRow4/_nameLabel: Robin", ranked);
		// Robin's 350 must rank fourth, directly below Pip in row 3.
		Assert.Contains("DemoResultsRow4/_scoreLabel: 350", ranked);
		Assert.Contains("ExternalEval: window.open( 'https://www.mirevex.example/mower/appstore/", output);
		Assert.Contains("Location FrontEndFlow.InGame.Results -> FrontEndFlow.Brief by 'Continue'", output);
	}
}
