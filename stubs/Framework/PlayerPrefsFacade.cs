// Stand-in for the studio framework: PlayerPrefsFacade (saved values through UnityEngine.PlayerPrefs).
using UnityEngine;

public static class PlayerPrefsFacade
{
	/// <summary>The saved string, or "" when the key is missing.</summary>
	public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
}
