using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start's scene, built once as `dotnet run --project host` builds it, with its output kept.</summary>
public class SceneFixture
{
	public readonly StringWriter Output = new StringWriter();
	public readonly GameHost Host;
	/// <summary>What `show` printed once the start reached its first screens.</summary>
	public readonly string StartShown;

	public SceneFixture()
	{
		// A player who has been through the tutorial, which locks much of the game; TutorialTests starts one anew.
		PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + TutorialManager.TUTORIAL_LEVEL, 4);
		Host = new GameHost(Output);
		Host.BuildScene();
		Host.RunFrames(1f);
		StartShown = Run("show");
	}

	/// <summary>From play, the results (and the share offer that follows a win while logged in), the brief or the title back to the map, as a player taps it.</summary>
	public void ToMap()
	{
		string location = Facades<FlowFacade>.Instance.CurrentLocation;
		if (location == "FrontEndFlow.InGame.Play")
		{
			Run("tap Screen_HUD.OnPausePressed");
			Run("wait 1");
			Run("tap Screen_PauseMenu.OnExitPressed");
		}
		if (location == "FrontEndFlow.InGame.Results") Run("tap Screen_GameOver.OnContinuePressed");
		if (Facades<FlowFacade>.Instance.CurrentLocation == "FrontEndFlow.InGame.Results.Share") Run("tap Screen_ShareResultsFacebook.OnCancelPressed");
		if (location == "FrontEndFlow.Brief") Run("tap Screen_Brief.OnBackPressed");
		if (location == "FrontEndFlow.Title") Run("tap Screen_Title.OnStartPressed");
		Assert.Equal("FrontEndFlow.Map", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	/// <summary>From wherever the flow stands to the title, as the player gets there.</summary>
	public void ToTitle()
	{
		string location = Facades<FlowFacade>.Instance.CurrentLocation;
		if (location != "FrontEndFlow.Title")
		{
			if (location.StartsWith("FrontEndFlow.InGame")) ToMap();
			Run("link ResetTitle");
		}
		Run("wait 0.5");
		Assert.Equal("FrontEndFlow.Title", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	/// <summary>Turns the pages of the story that the dialogue overlay shows, as the player taps next, until it has ended; returns what that printed.</summary>
	public string PageStory()
	{
		string printed = "";
		for (int i = 0; i < 20 && !Screen_DialogueOverlay._pInstance._pDialogueFinished; i++) printed += Run("tap Screen_DialogueOverlay.OnNextPressed");
		return printed;
	}

	/// <summary>Runs one command and returns what it printed.</summary>
	public string Run(string command)
	{
		int start = Output.GetStringBuilder().Length;
		Host.Execute(command);
		return Output.ToString().Substring(start);
	}
}

[CollectionDefinition("Scene")]
public class SceneCollection : ICollectionFixture<SceneFixture> { }
