using System;
using GameDefines;

/// <summary>
/// The one-mission game changers (more grass, score x1.25, more time). One is bought with moolah
/// through its pop-up and applied to the next mission, kept in the player's consumable inventory
/// (saved) until a mission takes it when its level starts: it is then used up, and in effect for
/// that mission, its play and its results.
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

	/// <summary>
	/// Moolah that one game changer costs.
	/// </summary>
	public const int MOOLAH_COST = 2;

	/// <summary>
	/// What a game changer adds, as ManagerPoints adds it to the score: a quarter more grass
	/// counted as mown, a quarter more time on the clock.
	/// </summary>
	public const float BONUS = 0.25f;

	/// <summary>
	/// Applied to the next mission, by EGameChangerType (the consumable inventory's slots).
	/// </summary>
	private static readonly bool[] _applied = new bool[3];
	/// <summary>
	/// Taken by the mission whose level is loaded.
	/// </summary>
	private static readonly bool[] _inEffect = new bool[3];

	/// <summary>
	/// While a mission's level is loaded (from its start to its results), whether the game changer
	/// is in effect for it; otherwise whether it is applied to the next mission.
	/// </summary>
	public static bool _pGameChangerGrass { get { return IsApplied(EGameChangerType.GRASS); } }
	public static bool _pGameChangerScore { get { return IsApplied(EGameChangerType.SCORE); } }
	public static bool _pGameChangerTime { get { return IsApplied(EGameChangerType.TIME); } }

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
		_applied[(int)EGameChangerType.GRASS] = grass;
		_applied[(int)EGameChangerType.SCORE] = score;
		_applied[(int)EGameChangerType.TIME] = time;
	}

	/// <summary>
	/// Offers the game changer through its pop-up (SETUP_SHOW, which every caller passes; without
	/// its background with HIDE_BACKGROUND) and applies it to the next mission when the player buys
	/// it with moolah; without enough moolah the quick purchase is offered. onResult (may be null)
	/// gets (wasAttempted: the player chose to buy, wasSuccessful: it is applied); one already
	/// applied gives (false, true) with no pop-up.
	/// </summary>
	public static void ApplyGameChanger(EGameChangerType type, EPopupAction popupAction, Action<bool, bool> onResult, string source)
	{
		if (_applied[(int)type])
		{
			Report(onResult, false, true);
			return;
		}

		Screen_GameChangerPopUp.Instance.setupPanel(type, MOOLAH_COST, (popupAction & EPopupAction.HIDE_BACKGROUND) != 0,
			() => Buy(type, onResult), () => Report(onResult, false, false));
	}

	/// <summary>
	/// The mission whose level has loaded takes the game changers applied to it: they are in effect
	/// until the next mission starts, and the consumables are used up.
	/// </summary>
	public static void OnMissionStarted()
	{
		bool isAnyApplied = Array.IndexOf(_applied, true) >= 0;
		for (int i = 0; i < _applied.Length; i++)
		{
			_inEffect[i] = _applied[i];
			_applied[i] = false;
		}
		if (isAnyApplied)
		{
			playerProgressionFacade.Instance._pConsumables.clearSlots();
		}
	}

	private static bool IsApplied(EGameChangerType type)
	{
		return MissionManager._pInstance != null ? _inEffect[(int)type] : _applied[(int)type];
	}

	private static void Buy(EGameChangerType type, Action<bool, bool> onResult)
	{
		playerProgressionFacade ppf = playerProgressionFacade.Instance;
		if (ppf._pPlayerPremiumCurrency < MOOLAH_COST)
		{
			Report(onResult, true, false);
			MoolahBundles.CheckQuickPurchase(MOOLAH_COST, false, false, "QuickPurchaseMoolah");
			return;
		}

		ppf.awardCurrency(-MOOLAH_COST, Currencies.POUND_NOTES);
		Screen_ResourceBar.Instance.Refresh();
		ppf.SavePlayerData();

		ppf._pConsumables.setSlot((consumableInventory.Consumable)type);
		_applied[(int)type] = true;
		GameplayEvents._pGameChangerActivated.OnEvent(type);
		Report(onResult, true, true);
	}

	private static void Report(Action<bool, bool> onResult, bool wasAttempted, bool wasSuccessful)
	{
		if (onResult != null)
		{
			onResult(wasAttempted, wasSuccessful);
		}
	}
}
