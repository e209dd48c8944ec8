// Stand-in for the studio framework: FlowFacade and ILocationHandler (the flow of locations, their screens and links, read from Resources "Flow").
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>Told of every location change, highest locationChangePriority first; may redirect by changing current.</summary>
public interface ILocationHandler
{
	void ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData);
	int locationChangePriority { get; }
}

/// <summary>
/// The flow: named locations, the screens each shows and the links between them, read from the
/// text asset "Flow" (src/Resources/Flow.json):
///   { "start": "Splash", "locations": { "Name": { "screens": [...], "links": {...}, "clearHistory": true,
///     "locations": { "Child": {...} } } } }
/// A child's full name is "Parent.Child"; it shows its ancestors' screens and then its own, and a link
/// missing from it is looked up in its ancestors. A screen is a screen class name, or
/// {"screen": name, "args": {...}} (the args are read with ScreenFacade.GetShowScreenFlowArg).
/// A link is a full location name, "&lt;&lt;" (go back), or {"to": name, ...} where the other members are
/// data for the location handlers ("movie" etc.). Locations may hold handler data too ("movie",
/// "missionIntro", "mower"). Following a link remembers the location left for GoBack, unless the
/// link has "remember": false or the location reached has "clearHistory". The flow starts once start-up (InitialisationFacade) is done.
/// </summary>
public class FlowFacade : MonoBehaviour
{
	public const string BACK_LINK = "<<";
	public const string FLOW_RESOURCE = "Flow";

	private static readonly List<ILocationHandler> _handlers = new List<ILocationHandler>();

	/// <summary>The flow's data file; a build with another flow (the web demo) names its own in the scene.</summary>
	[SerializeField] private string _flowName = FLOW_RESOURCE;

	private readonly Dictionary<string, JsonData> _locations = new Dictionary<string, JsonData>();
	private readonly List<string> _history = new List<string>();
	private string _startLocation;
	private string _currentLocation;
	private bool _started;
	private bool _changing;
	private readonly Queue<string> _queuedLinks = new Queue<string>();

	/// <summary>The full name of the current location, or null before the flow starts.</summary>
	public string CurrentLocation { get { return _currentLocation; } }

	public static void AddLocationHandler(ILocationHandler handler)
	{
		if (handler != null && !_handlers.Contains(handler)) _handlers.Add(handler);
	}

	public void RemoveLocationChangeTarget(ILocationHandler handler) { _handlers.Remove(handler); }

	private void Awake()
	{
		Facades<FlowFacade>.Register(this);
		TextAsset asset = Resources.Load(_flowName) as TextAsset;
		JsonData root = asset != null ? asset.text.LoadJson() : null;
		if (root == null) { Debug.LogError("[FlowFacade] No flow data '" + _flowName + "'"); return; }
		JsonData start = root.TryGet("start", JsonType.String);
		_startLocation = start != null ? (string)start : null;
		AddLocations(null, root.TryGet("locations"));
	}

	private void OnDestroy()
	{
		if (Facades<FlowFacade>.Instance == this) Facades<FlowFacade>.Register(null);
	}

	private void AddLocations(string parent, JsonData locations)
	{
		if (locations == null || !locations.IsObject) return;
		foreach (string key in locations.Keys)
		{
			string fullName = parent == null ? key : parent + "." + key;
			_locations[fullName] = locations[key];
			AddLocations(fullName, locations[key].TryGet("locations"));
		}
	}

	private void Update()
	{
		if (_started || _startLocation == null) return;
		if (InitialisationFacade._pExists && !InitialisationFacade._pIsFinished) return;
		_started = true;
		ScreenFacade screens = Facades<ScreenFacade>.Instance;
		if (screens != null) screens.InitialiseScreens();
		ChangeLocation(_startLocation, null, null, false);
	}

	/// <summary>Follows the named link from the current location (or an ancestor); "&lt;&lt;" goes back.</summary>
	public void FollowLink(string linkName)
	{
		if (_changing) { _queuedLinks.Enqueue(linkName); return; }
		if (linkName == BACK_LINK) { GoBack(); return; }
		if (_currentLocation == null) { Debug.LogWarning("[FlowFacade] Flow not started; link '" + linkName + "' ignored"); return; }
		JsonData link = FindLink(_currentLocation, linkName);
		if (link == null) { Debug.LogWarning("[FlowFacade] No link '" + linkName + "' from " + _currentLocation); return; }
		string target = link.IsString ? (string)link : (string)link.TryGet("to", JsonType.String);
		if (target == BACK_LINK) { GoBack(); return; }
		if (target == null || !_locations.ContainsKey(target)) { Debug.LogError("[FlowFacade] Link '" + linkName + "' from " + _currentLocation + " leads to unknown location '" + target + "'"); return; }
		JsonData remember = link.TryGet("remember", JsonType.Boolean);
		ChangeLocation(target, linkName, link, remember == null || (bool)remember);
	}

	/// <summary>Returns to the location left last.</summary>
	public void GoBack()
	{
		if (_changing) { _queuedLinks.Enqueue(BACK_LINK); return; }
		if (_history.Count == 0) { Debug.LogWarning("[FlowFacade] Nowhere to go back to from " + _currentLocation); return; }
		string target = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		ChangeLocation(target, BACK_LINK, null, false);
	}

	private JsonData FindLink(string location, string linkName)
	{
		for (string name = location; name != null; name = Parent(name))
		{
			JsonData link = _locations[name].TryGet("links").TryGet(linkName);
			if (link != null) return link;
		}
		return null;
	}

	private static string Parent(string name)
	{
		int dot = name.LastIndexOf('.');
		return dot < 0 ? null : name.Substring(0, dot);
	}

	private void ChangeLocation(string target, string linkName, JsonData linkData, bool remember)
	{
		string previous = _currentLocation;
		string current = target;
		_changing = true;
		try
		{
			List<ILocationHandler> handlers = new List<ILocationHandler>(_handlers);
			handlers.RemoveAll(h => h == null || (h is UnityEngine.Object o && o == null));
			handlers.Sort((a, b) => b.locationChangePriority.CompareTo(a.locationChangePriority));
			foreach (ILocationHandler handler in handlers)
			{
				string before = current;
				try { handler.ChangeLocation(previous, ref current, linkName, linkData, _locations[current]); }
				catch (Exception e) { Debug.LogException(e); current = before; }
				if (current == null || !_locations.ContainsKey(current))
				{
					Debug.LogError("[FlowFacade] A handler redirected to unknown location '" + current + "'");
					current = before;
				}
			}
			if (remember && previous != null) _history.Add(previous);
			if (_locations[current].TryGet("clearHistory") is JsonData clear && clear.IsBoolean && (bool)clear) _history.Clear();
			_currentLocation = current;
			Debug.Log("[FlowFacade] Location " + (previous ?? "(start)") + " -> " + current + (linkName != null ? " by '" + linkName + "'" : ""));
			ShowScreens(current);
		}
		finally { _changing = false; }
		while (_queuedLinks.Count > 0) FollowLink(_queuedLinks.Dequeue());
	}

	private void ShowScreens(string location)
	{
		ScreenFacade facade = Facades<ScreenFacade>.Instance;
		if (facade == null) { Debug.LogWarning("[FlowFacade] No ScreenFacade to show the screens of " + location); return; }

		List<string> chain = new List<string>();
		for (string name = location; name != null; name = Parent(name)) chain.Insert(0, name);
		List<KeyValuePair<ScreenBase, Dictionary<string, string>>> wanted = new List<KeyValuePair<ScreenBase, Dictionary<string, string>>>();
		foreach (string name in chain)
		{
			JsonData screens = _locations[name].TryGet("screens");
			if (screens == null || !screens.IsArray) continue;
			for (int i = 0; i < screens.Count; i++)
			{
				JsonData entry = screens[i];
				string screenName = entry.IsString ? (string)entry : (string)entry.TryGet("screen", JsonType.String);
				ScreenBase screen = screenName != null ? facade.FindScreen(screenName) : null;
				if (screen == null) { Debug.LogWarning("[FlowFacade] " + location + ": no screen '" + screenName + "'"); continue; }
				Dictionary<string, string> args = null;
				JsonData argData = entry.TryGet("args");
				if (argData != null && argData.IsObject)
				{
					args = new Dictionary<string, string>();
					foreach (string key in argData.Keys)
						args[key] = argData[key] == null ? null : argData[key].IsString ? (string)argData[key] : argData[key].ToJson();
				}
				wanted.RemoveAll(w => w.Key == screen);
				wanted.Add(new KeyValuePair<ScreenBase, Dictionary<string, string>>(screen, args));
			}
		}

		foreach (ScreenBase screen in facade._pShowingScreens)
			if (!screen._pIsManualShow && !wanted.Exists(w => w.Key == screen)) facade.ExitScreen(screen);
		foreach (KeyValuePair<ScreenBase, Dictionary<string, string>> w in wanted)
			facade.ShowScreen(w.Key, w.Value, false);
	}
}
