// The console start: builds the scene, runs frames until the flow has settled, then reads commands from standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		GameHost host = new GameHost(Console.Out);
		host.BuildScene();
		host.RunFrames(1f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!host.Execute(line)) break;
		}
		return 0;
	}
}
