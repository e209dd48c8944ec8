using System;
using UnityEngine;

/// <summary>
/// One play of a mission: its timer, its goals, the grass mown, and the HUD messages and counters
/// that the goals register.
/// </summary>
public class MissionSession
{
	/// <summary>
	/// Raised with true when play pauses and false when it resumes.
	/// </summary>
	public static event Action<bool> _onIsPaused;

	private MissionDefinition _missionDef;
	private float _timeRemaining;
	private float _timeElapsed;
	private bool _isPlaying;
	private bool _isFinished;
	private bool _hasWon;
	private float _totalCollectableGrass;

	/// <summary>
	/// A session of missionDef (read in context), with its clock full.
	/// </summary>
	public MissionSession(MissionDefinition missionDef)
	{
		_missionDef = missionDef;
		_timeRemaining = missionDef._pTimeLimit;
		_totalCollectableGrass = GrassManager.Instance == null ? 0f : GrassManager.Instance.ComputeTotalCollectableGrass(GardenInfo.Instance._pCurrGameArea);
		if (GameChangers._pGameChangerGrass)
		{
			_totalCollectableGrass /= 1f + GameChangers.BONUS;
		}
	}

	public MissionDefinition _pMissionDef
	{
		get { return _missionDef; }
	}

	public float _pTimeRemaining
	{
		get { return _timeRemaining; }
	}

	public float _pTimeElapsed
	{
		get { return _timeElapsed; }
	}

	public bool _pIsPlaying
	{
		get { return _isPlaying; }
	}

	public bool _pIsFinished
	{
		get { return _isFinished; }
	}

	/// <summary>
	/// Decided when the session finishes: every goal required for the win was achieved.
	/// </summary>
	public bool _pHasWon
	{
		get { return _hasWon; }
	}

	/// <summary>
	/// Grass mown so far, in percent (0 to 100) of _pTotalCollectableGrass.
	/// </summary>
	public float _pGrassCollectedPercent
	{
		get { return _totalCollectableGrass > 0f ? 100f * GrassManager.Instance._pRunningTotal / _totalCollectableGrass : 0f; }
	}

	/// <summary>
	/// The grass of the play area when the session started (0 without grass); with the grass game
	/// changer the grass mown counts a quarter more, so the total it is counted against is that much less.
	/// </summary>
	public float _pTotalCollectableGrass
	{
		get { return _totalCollectableGrass; }
	}

	/// <summary>
	/// True once every goal required for ending ASAP is achieved, when the mission has such goals.
	/// </summary>
	private bool _pIsEndAsapReached
	{
		get
		{
			bool hasEndAsapGoal = false;
			foreach (MissionGoal goal in _missionDef._pGoalList)
			{
				if (!goal._pIsRequiredForEndAsap)
				{
					continue;
				}
				if (!goal._pIsAchieved)
				{
					return false;
				}
				hasEndAsapGoal = true;
			}
			return hasEndAsapGoal;
		}
	}

	/// <summary>
	/// Initialises the goals and activates those that can start before play. The goals reach the
	/// session through the MissionManager, so it must be the current session by then.
	/// </summary>
	public void PrepareGoals()
	{
		ForEachGoal(goal => goal.InitializeGoal(), false);
		ForEachGoal(goal => goal.CheckActivateGoal(false), false);
	}

	/// <summary>
	/// Plays or pauses the session (a finished one stays stopped). A change is raised with
	/// _onIsPaused and passed to the mower as gameplay active or not.
	/// </summary>
	public void SetPlaying(bool isPlaying)
	{
		if (_isFinished || _isPlaying == isPlaying)
		{
			return;
		}

		_isPlaying = isPlaying;
		if (_onIsPaused != null)
		{
			_onIsPaused(!isPlaying);
		}
		Facades<MowerFacade>.Instance.OnSetGameplayActive(isPlaying);
	}

	/// <summary>
	/// One frame of play (called only while playing): the clock runs down, the goals update and may
	/// show their messages, and the session finishes when the time is up, the goals required for
	/// ending ASAP are achieved or the mower has no health left.
	/// </summary>
	public void OnUpdate(float dt)
	{
		_timeElapsed += dt;
		_timeRemaining = Mathf.Max(0f, _timeRemaining - dt);

		ForEachGoal(goal => goal.UpdateGoal(dt), false);
		ForEachGoal(goal => goal.ShowMessage());

		if (_timeRemaining <= 0f || _pIsEndAsapReached || Facades<MowerFacade>.Instance._pMowerHealth <= 0f)
		{
			Finish();
		}
	}

	/// <summary>
	/// Adds seconds to the clock, raised with _pMissionSessionExtended.
	/// </summary>
	public void ExtendTime(float seconds)
	{
		_timeRemaining += seconds;
		GameplayEvents._pMissionSessionExtended.OnEvent(this);
	}

	/// <summary>
	/// Resets the goals' run state (trigger items, event subscriptions) once the session is over.
	/// </summary>
	public void CleanUp()
	{
		ForEachGoal(goal => goal.CleanUpGoal(), false);
	}

	/// <summary>
	/// Calls action for the session's goals (only the active ones when isActiveOnly).
	/// </summary>
	public void ForEachGoal(Action<MissionGoal> action, bool isActiveOnly = true)
	{
		foreach (MissionGoal goal in _missionDef._pGoalList)
		{
			if (!isActiveOnly || goal._pIsActive)
			{
				action(goal);
			}
		}
	}

	/// <summary>
	/// Registers a HUD message slot; onShown is called when its message is shown. Returns its id.
	/// </summary>
	public int RegisterMessage(string message, Action onShown)
	{
		return Screen_HUD.Instance.RegisterMessage(onShown);
	}

	/// <summary>
	/// Shows text in the HUD for message slot id (-1: none). Returns false when it cannot be shown now.
	/// </summary>
	public bool ShowMessage(int id, string text, Screen_HUD.EMessageType messageType)
	{
		return Screen_HUD.Instance.ShowMessage(id, text, messageType);
	}

	/// <summary>
	/// Registers a HUD progress counter. Returns its id.
	/// </summary>
	public int RegisterDynamicCounter(string label, string iconName, Color colour, float minValue, float maxValue, bool isPercent)
	{
		return Screen_HUD.Instance.RegisterDynamicCounter(label, iconName, colour, minValue, maxValue, isPercent);
	}

	public void SetDynamicCounter(int id, float value)
	{
		Screen_HUD.Instance.SetDynamicCounter(id, value);
	}

	/// <summary>
	/// Stops play and finalises the goals; the session is won when every goal required for the
	/// win is achieved.
	/// </summary>
	private void Finish()
	{
		SetPlaying(false);
		_isFinished = true;

		ForEachGoal(goal => goal.FinalizeGoal(), false);
		_hasWon = _missionDef._pGoalList.TrueForAll(goal => !goal._pIsRequiredForWin || goal._pIsAchieved);

		GameplayEvents._pMissionSessionEnded.OnEvent(this);
	}
}
