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
		Host = new GameHost(Output);
		Host.BuildScene();
		Host.RunFrames(1f);
		StartShown = Run("show");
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
