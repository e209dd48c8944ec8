// Stand-in for the studio framework: debug switches and logs (profilers, hierarchy viewer, PersonalLogs), the back-button gate, build info, boot parameters and the external-message handler's online state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MirevexEngine
{
	/// <summary>The frame profiler's on/off switch (it measures nothing here).</summary>
	public class MainProfiler
	{
		public static MainProfiler _pInstance { get; } = new MainProfiler();
		public bool _pIsEnabled { get; set; }
	}
}

public static class CollisionProfiler
{
	public static bool IsEnabled { get; set; }
}

public static class DebugHierarchyViewer
{
	public static bool IsEnabled { get; set; }
}

/// <summary>A developer's own log channel, written through Debug.Log.</summary>
public static class PersonalLogs
{
	public static void KayLog(string message) { Debug.Log("[Kay] " + message); }
}

/// <summary>Receives the platform's outside messages; here only its view of connectivity (the in-process server is always reachable).</summary>
public class ExternalMessageHandler
{
	public static ExternalMessageHandler Instance { get; } = new ExternalMessageHandler();
	public bool _pIsOnline { get; } = true;
}

/// <summary>The device back button, which the host has none of: requests to disable and enable it change nothing.</summary>
public static class BackButtonHandler
{
	public static void DisableBackButton(object context) { }
	public static void EnableBackButton(object context) { }
}

/// <summary>Build variables stamped into the app; this build defines none, so every lookup gives its default.</summary>
public static class AnvilBuildInfo
{
	static readonly Dictionary<string, string> _vars = new Dictionary<string, string>();

	public static string GetVar(string key, string defaultValue)
	{
		string value;
		return _vars.TryGetValue(key, out value) ? value : defaultValue;
	}
}

public static class Extensions
{
	/// <summary>A NAME=value argument of the program's command line, or null.</summary>
	public static string GetBootParam(string name)
	{
		foreach (string arg in Environment.GetCommandLineArgs()) {
			if (arg.StartsWith(name + "=", StringComparison.Ordinal)) return arg.Substring(name.Length + 1);
		}
		return null;
	}
}
