// Stand-in for the studio framework: ScreenBase, ScreenTweenType and ScreenFacade (screen registry, show and exit with fixed-time tweens).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>A screen's tween: None when at rest (hidden, or fully shown), else the tween under way.</summary>
public enum ScreenTweenType
{
	None,
	TweenIn,
	TweenOut,
}

/// <summary>
/// Base of every screen. A screen registers with the ScreenFacade in Awake and is hidden (its
/// GameObject inactive) until the flow or a manual show shows it. The facade calls OnRegisterScreen
/// once, OnInitialise once start-up has finished, OnShowScreen on each show, OnExitScreen when an exit
/// starts and OnScreenExitComplete when its tween out has finished.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	/// <summary>True from the start of a show until its exit tween has finished.</summary>
	protected bool _isVisible;

	internal bool _registered;
	internal bool _initialised;
	internal bool _showing;
	internal bool _manualShow;
	internal ScreenTweenType _tweenType = ScreenTweenType.None;
	internal float _tweenTimeLeft;
	internal Dictionary<string, string> _showArgs;
	private readonly HashSet<object> _disableInputContexts = new HashSet<object>();

	/// <summary>True while shown (from the start of a show to the start of its exit).</summary>
	public bool _pIsShowing { get { return _showing; } }
	/// <summary>True when the current showing came from ManualShowScreen rather than the flow.</summary>
	public bool _pIsManualShow { get { return _manualShow; } }
	public ScreenTweenType _pCurrentTweenType { get { return _tweenType; } }
	public bool _pIsTweening { get { return _tweenType != ScreenTweenType.None; } }
	/// <summary>False while any context asks for the screen's input to be off.</summary>
	public bool _pIsInputEnabled { get { return _disableInputContexts.Count == 0; } }

	protected virtual void Awake() { ScreenFacade.AddScreen(this); }
	protected virtual void Update() { }
	protected virtual void OnRegisterScreen() { }
	protected virtual void OnInitialise() { }
	protected virtual void OnShowScreen() { }
	protected virtual void OnExitScreen() { }
	protected virtual void OnScreenExitComplete() { }

	internal void SetVisible(bool visible) { _isVisible = visible; }
	internal void CallRegister() { OnRegisterScreen(); }
	internal void CallInitialise() { OnInitialise(); }
	internal void CallShow() { OnShowScreen(); }
	internal void CallExit() { OnExitScreen(); }
	internal void CallExitComplete() { OnScreenExitComplete(); }

	/// <summary>Follows a flow link ("&lt;&lt;" goes back). With checkInput, nothing happens while this screen's input is off.</summary>
	protected void Navigate(string linkName, bool checkInput = true)
	{
		if (checkInput && !_pIsInputEnabled)
		{
			Debug.Log("[ScreenBase] " + name + ": input is off, '" + linkName + "' ignored");
			return;
		}
		FlowFacade flow = Facades<FlowFacade>.Instance;
		if (flow == null)
		{
			Debug.LogWarning("[ScreenBase] No FlowFacade to follow '" + linkName + "'");
			return;
		}
		flow.FollowLink(linkName);
	}

	/// <summary>Input stays off while any context still asks for it to be off. The context is put on
	/// each of its ScreenButtons too, so a button that the same context enables again can be pressed.</summary>
	public void RequestDisableInput(bool disable, object context)
	{
		if (disable) _disableInputContexts.Add(context ?? this);
		else _disableInputContexts.Remove(context ?? this);
		foreach (ScreenButton button in GetComponentsInChildren<ScreenButton>(true)) button.RequestDisableInput(disable, context ?? this);
	}

	/// <summary>Switches every ScreenObjectTransitionWidget under root to the named widget set.</summary>
	protected void TryChangeWidgetSets(GameObject root, string setName)
	{
		if (root == null) return;
		foreach (ScreenObjectTransitionWidget widget in root.GetComponentsInChildren<ScreenObjectTransitionWidget>(true))
			widget.TryChangeSet(setName);
	}

	/// <summary>"IsMowerAutoDrive" or "IS_MOWER" style names as words: "Is Mower Auto Drive".</summary>
	public static string formatCamelCaseForDebug(string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '_') { if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' '); continue; }
			bool wordStart = i > 0 && char.IsUpper(c) && (char.IsLower(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1]) && char.IsUpper(text[i - 1])));
			if (wordStart && sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
			sb.Append(c);
		}
		return sb.ToString().Trim();
	}
}

/// <summary>
/// Keeps every ScreenBase, shows and exits them (for the flow and by hand) and runs their tweens,
/// which last TWEEN_TIME seconds of real time.
/// </summary>
public class ScreenFacade : MonoBehaviour
{
	public const float TWEEN_TIME = 0.25f;

	private static readonly List<ScreenBase> _screens = new List<ScreenBase>();
	private bool _screensInitialised;
	private ScreenBase _showingNow;

	/// <summary>The screens being shown now, in registration order.</summary>
	public List<ScreenBase> _pShowingScreens
	{
		get
		{
			Prune();
			return _screens.FindAll(s => s._showing);
		}
	}

	public bool _pIsAnyScreenTweening
	{
		get
		{
			Prune();
			return _screens.Exists(s => s._tweenType != ScreenTweenType.None);
		}
	}

	/// <summary>A screen's message that throws is logged, as Unity logs a throwing message, and the others still run.</summary>
	private static void Guard(Action message)
	{
		try { message(); }
		catch (Exception e) { Debug.LogException(e); }
	}

	/// <summary>Called by ScreenBase.Awake: the screen is hidden until shown; OnRegisterScreen follows on the facade's next update.</summary>
	internal static void AddScreen(ScreenBase screen)
	{
		if (_screens.Contains(screen)) return;
		_screens.Add(screen);
		screen.gameObject.SetActive(false);
	}

	private static void Prune() { _screens.RemoveAll(s => s == null); }

	private void Awake()
	{
		Facades<ScreenFacade>.Register(this);
		RegisterPending();
	}

	private void OnDestroy()
	{
		if (Facades<ScreenFacade>.Instance == this) Facades<ScreenFacade>.Register(null);
	}

	private void RegisterPending()
	{
		Prune();
		foreach (ScreenBase screen in _screens.ToArray())
		{
			if (screen._registered) continue;
			screen._registered = true;
			Guard(screen.CallRegister);
			if (_screensInitialised) { screen._initialised = true; Guard(screen.CallInitialise); }
		}
	}

	/// <summary>Runs OnInitialise on every registered screen that has not had it (the flow calls this once start-up is done).</summary>
	internal void InitialiseScreens()
	{
		RegisterPending();
		_screensInitialised = true;
		foreach (ScreenBase screen in _screens.ToArray())
		{
			if (screen == null || screen._initialised) continue;
			screen._initialised = true;
			Guard(screen.CallInitialise);
		}
	}

	/// <summary>The screen of this type name (or, failing that, GameObject name), or null.</summary>
	internal ScreenBase FindScreen(string screenName)
	{
		Prune();
		ScreenBase screen = _screens.Find(s => s.GetType().Name == screenName);
		return screen != null ? screen : _screens.Find(s => s.gameObject.name == screenName);
	}

	public void ManualShowScreen(ScreenBase screen) { ShowScreen(screen, null, true); }

	public void ManualExitScreen(ScreenBase screen) { ExitScreen(screen); }

	/// <summary>During OnShowScreen: the value the flow gave the showing screen for this argument, else null.</summary>
	public string GetShowScreenFlowArg(string argName)
	{
		string value;
		if (_showingNow != null && _showingNow._showArgs != null && argName != null && _showingNow._showArgs.TryGetValue(argName, out value))
			return value;
		return null;
	}

	/// <summary>Shows the screen (again, if its arguments differ or it is leaving); a shown screen is otherwise left alone.</summary>
	internal void ShowScreen(ScreenBase screen, Dictionary<string, string> args, bool manual)
	{
		if (screen == null) return;
		if (!screen._registered) RegisterPending();
		if (screen._showing && SameArgs(screen._showArgs, args))
		{
			if (!manual) screen._manualShow = false;
			return;
		}
		screen.gameObject.SetActive(true);
		screen._showArgs = args;
		screen._showing = true;
		screen._manualShow = manual;
		screen._tweenType = ScreenTweenType.TweenIn;
		screen._tweenTimeLeft = TWEEN_TIME;
		screen.SetVisible(true);
		ScreenBase outer = _showingNow;
		_showingNow = screen;
		try { Guard(screen.CallShow); }
		finally { _showingNow = outer; }
	}

	/// <summary>Starts the screen's exit: OnExitScreen now, hidden and OnScreenExitComplete after the tween.</summary>
	internal void ExitScreen(ScreenBase screen)
	{
		if (screen == null || !screen._showing) return;
		screen._showing = false;
		screen._manualShow = false;
		screen._tweenType = ScreenTweenType.TweenOut;
		screen._tweenTimeLeft = TWEEN_TIME;
		Guard(screen.CallExit);
	}

	private static bool SameArgs(Dictionary<string, string> a, Dictionary<string, string> b)
	{
		int countA = a == null ? 0 : a.Count, countB = b == null ? 0 : b.Count;
		if (countA != countB) return false;
		if (countA == 0) return true;
		foreach (KeyValuePair<string, string> pair in a)
		{
			string other;
			if (!b.TryGetValue(pair.Key, out other) || other != pair.Value) return false;
		}
		return true;
	}


	private void Update()
	{
		RegisterPending();
		float dt = RealTime.deltaTime;
		foreach (ScreenBase screen in _screens.ToArray())
		{
			if (screen == null || screen._tweenType == ScreenTweenType.None) continue;
			screen._tweenTimeLeft -= dt;
			if (screen._tweenTimeLeft > 0f) continue;
			if (screen._tweenType == ScreenTweenType.TweenIn)
			{
				screen._tweenType = ScreenTweenType.None;
			}
			else
			{
				screen._tweenType = ScreenTweenType.None;
				screen.SetVisible(false);
				screen.gameObject.SetActive(false);
				Guard(screen.CallExitComplete);
			}
		}
	}
}
