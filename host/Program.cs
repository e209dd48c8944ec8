// The console start: builds the scene, runs one second of frames, then reads commands from standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		// The device's saved data, kept from the last start in the folder that this one is run from.
		UnityEngine.PlayerPrefs.KeepIn("PlayerPrefs.json");
		// "returning": the device's saved data says the player has been through the tutorial.
		if (Array.IndexOf(args, "returning") >= 0)
		{
			PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + TutorialManager.TUTORIAL_LEVEL, 4);
		}
		GameHost host = new GameHost(Console.Out);
		host.BuildScene(Array.IndexOf(args, "webdemo") >= 0);
		host.RunFrames(1f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!host.Execute(line)) break;
		}
		// Unity writes PlayerPrefs when the game quits.
		UnityEngine.PlayerPrefs.Save();
		return 0;
	}
}
