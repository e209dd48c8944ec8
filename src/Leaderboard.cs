/*
 * Fills a fixed set of leaderboard rows with scores and hides the rows left unused. OnShow calls
 * RefreshRows. When logged in, RefreshRows takes friends' scores from DatabaseManager; otherwise
 * it takes them from WebDemo. It activates and populates one row per received entry and counts
 * them in scoreCount. Rows from scoreCount onward are then deactivated, the display index returns
 * to zero and both buttons are re-evaluated. Up and down presses shift _currentDisplayIndex by one
 * page of _rows.Length, and moveOnCurrent never lets it go below zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalrarix;

public class Leaderboard : MonoBehaviour
{
	public LeaderboardRow[] _rows;
	public ScreenButton _upButton;
	public ScreenButton _downButton;

	private int _currentDisplayIndex = 0;

    public void OnShow()
    {
        RefreshRows();
    }

	public void OnUpPressed()
	{
		if (_currentDisplayIndex <= 0) {
			return;
		}

		// Moves back one page; e.g. with 5 rows and index 10 the index becomes 5.
		moveOnCurrent(-_rows.Length);
	}

	public void OnDownPressed()
	{
		moveOnCurrent(_rows.Length);
	}

	private void moveOnCurrent(int indexChange)
	{
		// Clamped at zero, so a step back from any index below one page lands on 0.
		_currentDisplayIndex = Mathf.Max(0, _currentDisplayIndex + indexChange);

		refreshButtons();
	}

	private void refreshButtons()
	{
		_upButton._pWantInputEnabledSelf = _currentDisplayIndex > 0;

		// Down stays enabled only when the last row is in use, that is when the page was
		// completely filled.
		_downButton._pWantInputEnabledSelf = _rows[_rows.Length-1] != null
			&& _rows[_rows.Length-1].gameObject.activeInHierarchy;
	}

	private void disableAll()
	{
		_upButton._pWantInputEnabledSelf = false;
		_downButton._pWantInputEnabledSelf = false;
	}

	public void clearRows()
	{
		if (_rows == null ||
			_rows.Length == 0) {
			return;
		}

		for (int i = 0; i < _rows.Length; i++) {
			_rows[i].gameObject.SetActive(false);
		}
	}

	private void RefreshRows()
	{
		int scoreCount = 0;

		// Logged in to the game server, the rows are the friends' scores on the current mission,
		// the player's own in the middle; otherwise the web demo's high scores.
		if (DatabaseManager.Instance != null && DatabaseManager.Instance._pIsLoggedIn)
		{
			DatabaseManager.Instance.makeFriendsScoresRequest(DatabaseManager.EMyScorePosition.MIDDLE, _rows.Length,
			delegate(List<FormDataEntry[]> response)
			{
				for (; scoreCount < response.Count && scoreCount < _rows.Length; scoreCount++)
				{
					_rows[scoreCount].gameObject.SetActive(true);
					_rows[scoreCount].populateBar(response[scoreCount]);
				}
			}, null);
		}
		else
        WebDemo.GetHighScores(
        _rows.Length,
        delegate(int i, int pos, int score, string name, string fbid) 
		{
		    if (i < 0 || i >= _rows.Length) {
                return;
            }
            if (_rows[i] == null) {
                return;
            }
            _rows[i].gameObject.SetActive(true);
			_rows[i].populateBar(pos, score, name, fbid);
			scoreCount++;
		});

		// Every row slot past the counted entries is hidden, and unassigned slots are skipped.
		for (int i = scoreCount; i < _rows.Length; i++) {
			if (_rows[i] == null) {
				continue;
			}
			_rows[i].gameObject.SetActive(false);
		}
		_currentDisplayIndex = 0;

		refreshButtons();
	}


}
