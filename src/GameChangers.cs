using System;
using GameDefines;

/// <summary>
/// The one-mission game changers (more grass, score x1.25, more time): which are applied, and
/// buying and applying one through its pop-up.
/// </summary>
public static class GameChangers
{
	/// <summary>
	/// What ApplyGameChanger does with the game changer pop-up; values may be or-ed.
	/// </summary>
	[Flags]
	public enum EPopupAction
	{
		SETUP_SHOW = 1,
		HIDE_BACKGROUND = 2
	}

	public static bool _pGameChangerGrass { get; private set; }
	public static bool _pGameChangerScore { get; private set; }
	public static bool _pGameChangerTime { get; private set; }

	/// <summary>
	/// Input context under which buttons of applied game changers are disabled.
	/// </summary>
	public static object _pGameChangerUsedContext { get { return _usedContext; } }
	private static readonly object _usedContext = new object();

	/// <summary>
	/// Restores the applied states from the saved consumable inventory.
	/// </summary>
	public static void LoadGameChangerStates(bool grass, bool score, bool time)
	{
		_pGameChangerGrass = grass;
		_pGameChangerScore = score;
		_pGameChangerTime = time;
	}

	/// <summary>
	/// Offers the game changer through its pop-up and applies it when bought; onResult gets
	/// (wasAttempted, wasSuccessful).
	/// </summary>
	public static void ApplyGameChanger(EGameChangerType type, EPopupAction popupAction, Action<bool, bool> onResult, string source)
	{
		throw new NotImplementedException();
	}
}
