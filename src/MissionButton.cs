/*
 * Drives one mission entry on the map. OnShow fills it from a progression index, using zone data
 * and player stats to set the lock, gold background, secondary-goal count and number. It also
 * resets the play and leaderboard widgets so that neither counts as tweened in. Select, play and
 * leaderboard presses are forwarded to the owning Screen_Map, which must be assigned first. The
 * _pSelected setter keeps the select buttons and widget tweens in step with the selected flag. A
 * Facebook profile picture is fetched asynchronously and shown only when a texture arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefines;

public class MissionButton : MonoBehaviour
{
	[HideInInspector]
	public int _missionIndex;
	[HideInInspector]
	public Screen_Map _map;
	public UILabel		_number;
	public UILabel      _secGoals;
	public UISprite		_lock;
    public UISprite     _profile;
    public UISprite     _goalPanel;
	public GameObject	_playButton;
    public GameObject   _leaderboardButton;
	public UIButton		_selectButton;
    public UIButton     _selectButton2;
    public UISprite     _goldBackground;
    public UISprite     _tutorialArrow;

    public ScreenObjectTransitionWidget _leaderboardWidget;
    public ScreenObjectTransitionWidget _playWidget;

    private static Color _deselectedColor = new Color(0.8f, 0.8f, 0.8f);
    private bool _selected = false;
    private ScreenButton _playButtonInt = null;

    public ScreenButton _pPlayButton { get { return _playButtonInt; } }

    /// <summary>
    /// Caches the play button's ScreenButton, adding one through EnsureComponent if needed.
    /// _pPlayButton stays null when no play object is assigned.
    /// </summary>
    void Awake()
    {
        if (_playButton != null)
        {
            _playButtonInt = _playButton.EnsureComponent<ScreenButton>();
        }
    }

    public void OnSelect()
    {
        _map.SelectMission(_missionIndex, true, this);
    }

	public void OnPlay()
	{
        // call next directly from here now...
        _map.OnNextPressed();
	}

    public void OnPlayPressed()
    {
    }

    public void OnPlayReleased()
    {
    }

    public void OnLeaderboard()
    {
        _map.OnLeaderBoardPressed();
    }

    public void OnShow(int progressionIndex)
    {
        GameDefines.ZoneMissionPair zoneMission = GameDefines.GlobalDefines.GetZoneAndMissionAtProgressionOrderIndex(progressionIndex);
        int zoneIndex = zoneMission.zoneIndex;

        int mission = zoneMission.missionId;

        _missionIndex = progressionIndex;
        playerProgressionFacade.MissionStats stats;

        ZoneData zone = GlobalDefines.GetZoneData(zoneIndex);

        // On either early return, only _missionIndex has changed and the rest of the display keeps
        // its previous state.
        if (zone == null)
        {
            Debug.LogWarning("no zone found");
            return;
        }

        playerProgressionFacade progressionFacade = playerProgressionFacade.Instance;

        if (progressionFacade == null)
        {
            Debug.LogWarning("no progression facade found");
            return;
        }

        stats = progressionFacade.getMissionStats(_missionIndex);

        // Progression index 0 is never shown locked, whatever its stats say.
        _lock.enabled = progressionIndex > 0 && !stats._unlocked;
        _profile.gameObject.SetActive(false);
        // Setting this false re-enables both select buttons and tweens out any widget currently
        // considered tweened in.
        _pSelected = false;


        _goldBackground.enabled = stats._proMedal;
        // The goal panel shows only for unlocked missions without the pro medal. A medal shows the
        // gold background instead.
        _goalPanel.gameObject.SetActive(!stats._proMedal && !_lock.enabled);
        _playWidget.gameObject.SetActive(!_lock.enabled);


        // activeInHierarchy also needs every parent to be active, so the goal text is left
        // unchanged while the button's hierarchy is inactive.
        if (_goalPanel.gameObject.activeInHierarchy)
        {
            // Converts the mission id into its position in the zone's mission list before indexing
            // _missionDefs.
            int correctMissionIndex = zone.GetMissionIndex(mission);
            List<MissionGoal> missionGoals = zone._missionDefs[correctMissionIndex]._pGoalList;

            int numBriefDisplayGoals = 0;
            int numBriefDisplayGoalsAchieved = 0;

            int numRequiredGoals = 0;
            int numRequiredGoalsAchieved = 0;

            // Only goals flagged for brief display are counted. Required ones go into tallies that
            // are not displayed, and the rest feed the secondary count.
            for(int i = 0; i < missionGoals.Count; ++i)
            {
                MissionGoal goal = missionGoals[i];

                if (missionGoals[i]._pIsShowBrief)
                {
                    if (missionGoals[i]._pIsRequiredForWin)
                    {
                        numRequiredGoals++;

                        if (progressionFacade.IsAchieved(goal, _missionIndex))
                        {
                            numRequiredGoalsAchieved++;
                        }
                    }
                    else if (goal._pIsShowBrief)
                    {
                        if (progressionFacade.IsAchieved(goal, _missionIndex))
                        {
                            numBriefDisplayGoalsAchieved++;
                        }

                        numBriefDisplayGoals++;
                    }
                }
            }

            // For example, three non-required brief goals with one achieved show "1/3".
            _secGoals.text = numBriefDisplayGoalsAchieved + "/" + numBriefDisplayGoals;
        }

        // The displayed number is one-based, so index 0 reads "1".
        _number.text = (progressionIndex + 1).ToString();

        // After this reset, a later selection sees neither widget as tweened in and calls TweenIn
        // on both from their start scale.
        _playWidget.SetToTweenInStartScale();
        _leaderboardWidget.SetToTweenInStartScale();
        _playWidget.SetStateConsideredTweenedIn(false);
        _leaderboardWidget.SetStateConsideredTweenedIn(false);
    }

    public void ShowFacebookProfile(string facebookId)
    {
        // A null id leaves the profile sprite unchanged.
        if (facebookId != null)
        {
            SetProfilePic(facebookId);
        }
    }

    private bool SetProfilePic(string friendProfileId)
    {
        // The old picture stays hidden until the download callback delivers a texture.
        _profile.gameObject.SetActive(false);

        Facades<FacebookFacade>.Instance.GetProfilePic(friendProfileId, "square", OnProfilePictureDownloaded);

        return true;
    }

    private void OnProfilePictureDownloaded(Texture profilePicture)
    {
        // A null texture keeps the profile hidden. A valid one goes onto the UITexture of the
        // child named ProfilePic.
        if (profilePicture == null)
        {
            return;
        }

        _profile.gameObject.SetActive(true);
        _profile.transform.FindChild("ProfilePic").GetComponent<UITexture>().mainTexture = profilePicture;
    }

	public void OnHide()
	{
		
	}

    public bool _pSelected
    {
        get { return _selected; }
        set
        {
            _selectButton.enabled = !value;
            _selectButton2.enabled = !value;

            _selected = value;

            // Tweens start only when a widget's state differs from the requested one, so setting
            // the same value twice does not restart them.
            if (value == false)
            {
                // do hide transitions
                if (_playWidget._pConsideredTweenedIn)
                {
                    _playWidget.TweenOut();
                }

                if (_leaderboardWidget._pConsideredTweenedIn)
                {
                    _leaderboardWidget.TweenOut();
                }
            }
            else
            {
                if (!_playWidget._pConsideredTweenedIn)
                {
                    _playWidget.TweenIn();
                }

                if (!_leaderboardWidget._pConsideredTweenedIn)
                {
                    _leaderboardWidget.TweenIn();
                }
            }
        }
    }
}
