using System;
using UnityEngine;

/// <summary>
/// The level select map: one MissionButton per mission, selecting, scrolling to and playing a
/// mission, and its leaderboard.
/// </summary>
public class Screen_Map : ProjectScreenBase
{
	private static Screen_Map _instance;
	public static Screen_Map Instance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	/// <summary>
	/// Selects the mission at this progression index (button = its button, when known).
	/// </summary>
	public void SelectMission(int progressionIndex, bool option, MissionButton button = null)
	{
		throw new NotImplementedException();
	}

	public MissionButton getCurrentButton()
	{
		throw new NotImplementedException();
	}

	public void ScrollToButton(int progressionIndex)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Lets the play button of this mission be pressed under the given input context.
	/// </summary>
	public void enablePlay(int progressionIndex, object context)
	{
		throw new NotImplementedException();
	}

	public void HideButtonTutorialArrows()
	{
		throw new NotImplementedException();
	}

	public void OnNextPressed()
	{
		throw new NotImplementedException();
	}

	public void OnLeaderBoardPressed()
	{
		throw new NotImplementedException();
	}
}
