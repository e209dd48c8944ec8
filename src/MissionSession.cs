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

	public MissionDefinition _pMissionDef
	{
		get { throw new NotImplementedException(); }
	}

	public float _pTimeRemaining
	{
		get { throw new NotImplementedException(); }
	}

	public float _pTimeElapsed
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pIsPlaying
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pIsFinished
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pHasWon
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Grass mown so far, in percent (0 to 100) of _pTotalCollectableGrass.
	/// </summary>
	public float _pGrassCollectedPercent
	{
		get { throw new NotImplementedException(); }
	}

	public float _pTotalCollectableGrass
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Calls action for the session's goals (only the active ones when isActiveOnly).
	/// </summary>
	public void ForEachGoal(Action<MissionGoal> action, bool isActiveOnly = true)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Registers a HUD message slot; onShown is called when its message is shown. Returns its id.
	/// </summary>
	public int RegisterMessage(string message, Action onShown)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Shows text in the HUD for message slot id (-1: none). Returns false when it cannot be shown now.
	/// </summary>
	public bool ShowMessage(int id, string text, Screen_HUD.EMessageType messageType)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Registers a HUD progress counter. Returns its id.
	/// </summary>
	public int RegisterDynamicCounter(string label, string iconName, Color colour, float minValue, float maxValue, bool isPercent)
	{
		throw new NotImplementedException();
	}

	public void SetDynamicCounter(int id, float value)
	{
		throw new NotImplementedException();
	}
}
