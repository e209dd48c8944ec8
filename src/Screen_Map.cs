using System.Collections.Generic;
using UnityEngine;
using GameDefines;

/// <summary>
/// The level select map: one MissionButton per mission, selecting, scrolling to and playing a
/// mission, and its leaderboard.
/// </summary>
public class Screen_Map : ProjectScreenBase
{
	private static Screen_Map _instance;
	public static Screen_Map Instance { get { return _instance; } }

	// Editor
	/// <summary>
	/// Copied once per mission on the first show; the template itself stays hidden.
	/// </summary>
	public MissionButton _missionButtonTemplate;
	public UIGrid _buttonGrid;
	/// <summary>
	/// The selected mission's leaderboard, shown by the leaderboard button.
	/// </summary>
	public Leaderboard _leaderboardRef;

	/// <summary>
	/// The buttons by progression index, named MissionButton1, MissionButton2...
	/// </summary>
	private List<MissionButton> _missionButtons = new List<MissionButton>();
	private MissionButton _currentButton;

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;

		_missionButtonTemplate.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills every button from the saved stats, then selects the current mission, or the latest
	/// unlocked one when no mission has been chosen yet. Logged in, each friend's picture shows on
	/// the furthest mission they have unlocked.
	/// </summary>
	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		if (_missionButtons.Count == 0)
		{
			CreateMissionButtons();
		}

		int latestUnlocked = 0;
		for (int i = 0; i < _missionButtons.Count; i++)
		{
			_missionButtons[i].OnShow(i);
			if (!_missionButtons[i]._lock.enabled)
			{
				latestUnlocked = i;
			}
		}

		int selected = GlobalDefines._pCurrentMission != null ? GlobalDefines._pCurrentMissionIndex : latestUnlocked;
		SelectMission(selected, false);
		ScrollToButton(selected);

		// In the tutorial its map steps choose the mission and lock the map.
		int tutorialLevel = playerProgressionFacade.Instance._pTutorialLevel;
		if (tutorialLevel == 1)
		{
			TutorialManager.Instance.tutorial2MapScreen_Start();
		}
		else if (tutorialLevel == 2)
		{
			TutorialManager.Instance.tutorial3MapScreen_Start();
		}
		else if (tutorialLevel == 3)
		{
			int scrollToButtonIndex;
			TutorialManager.Instance.tutorial3MapScreen3_Start(out scrollToButtonIndex);
		}

		if (DatabaseManager.Instance != null && DatabaseManager.Instance._pIsLoggedInAndReady)
		{
			DatabaseManager.Instance.makeFriendsProgressRequest(OnFriendsProgress, null);
		}
	}

	private void OnFriendsProgress(List<FormDataEntry[]> response)
	{
		foreach (FormDataEntry[] row in response)
		{
			List<FormDataEntry[]> rowOnly = new List<FormDataEntry[]> { row };
			int progression = int.Parse(DatabaseManager.findIdIn(rowOnly, DatabaseManager.PROGRESSION_KEY));
			if (progression < _missionButtons.Count)
			{
				_missionButtons[progression].ShowFacebookProfile(DatabaseManager.findIdIn(rowOnly, "facebookID"));
			}
		}
	}

	/// <summary>
	/// One button per mission in progression order (every zone's missions, zone by zone), laid
	/// out by the grid.
	/// </summary>
	private void CreateMissionButtons()
	{
		int numMissions = 0;
		for (int zone = 0; GlobalDefines.GetZoneData(zone) != null; zone++)
		{
			numMissions += GlobalDefines.GetZoneData(zone)._numMissions;
		}

		for (int i = 0; i < numMissions; i++)
		{
			MissionButton button = Instantiate(_missionButtonTemplate);
			button.name = "MissionButton" + (i + 1);
			button.transform.parent = _buttonGrid.transform;
			button._map = this;
			button.gameObject.SetActive(true);
			_missionButtons.Add(button);
		}

		_buttonGrid.repositionNow = true;
	}

	/// <summary>
	/// Selects the mission at this progression index (button = its button, when known) and makes
	/// it the current mission; the other buttons are deselected. A locked mission can be selected
	/// but not played.
	/// </summary>
	public void SelectMission(int progressionIndex, bool playSound, MissionButton button = null)
	{
		if (button == null)
		{
			button = _missionButtons[progressionIndex];
		}

		for (int i = 0; i < _missionButtons.Count; i++)
		{
			if (_missionButtons[i] != button)
			{
				_missionButtons[i]._pSelected = false;
			}
		}
		button._pSelected = true;
		_currentButton = button;

		GlobalDefines.SetCurrentMission(progressionIndex);

		if (playSound)
		{
			PlaySoundGUINext();
		}
	}

	/// <summary>
	/// The selected mission's button.
	/// </summary>
	public MissionButton getCurrentButton()
	{
		return _currentButton;
	}

	/// <summary>
	/// Moves the grid so that this mission's button sits at the middle of the map.
	/// </summary>
	public void ScrollToButton(int progressionIndex)
	{
		Vector3 gridPosition = _buttonGrid.transform.localPosition;
		gridPosition.x = -progressionIndex * _buttonGrid.cellWidth;
		_buttonGrid.transform.localPosition = gridPosition;
	}

	/// <summary>
	/// Lets the play button of this mission be pressed under the given input context.
	/// </summary>
	public void enablePlay(int progressionIndex, object context)
	{
		_missionButtons[progressionIndex]._pPlayButton.RequestDisableInput(false, context);
	}

	public void HideButtonTutorialArrows()
	{
		for (int i = 0; i < _missionButtons.Count; i++)
		{
			_missionButtons[i]._tutorialArrow.enabled = false;
		}
	}

	/// <summary>
	/// Goes on to the brief of the selected mission; nothing happens while a locked one is
	/// selected.
	/// </summary>
	public void OnNextPressed()
	{
		if (_currentButton == null || _currentButton._lock.enabled)
		{
			return;
		}

		PlaySoundGUINext();
		Navigate("Next", false);
	}

	/// <summary>
	/// Shows the selected mission's leaderboard.
	/// </summary>
	public void OnLeaderBoardPressed()
	{
		PlaySoundGUINext();
		_leaderboardRef.OnShow();
	}
}
