using Xunit;

/// <summary>The device's saved data (PlayerPrefs), kept by the start in a file between one start and the next.</summary>
public class SaveTests
{
	[Fact]
	public void ASecondStartContinuesThePlayerThatTheFirstSaved()
	{
		string folder = HostProcess.NewFolder();
		HostProcess.Run(folder, "returning", "tap Screen_Title.OnTwitterPressed", "quit");

		string second = HostProcess.Run(folder, "", "show");

		Assert.Contains("TUTORIAL STARTING: -1", second);
		Assert.Contains("_poundNotesValueLabel: 30", second);
	}
}
