/*
 * Drives the pre-mission intro sequence as a small state machine over camera fly-through, story
 * dialogue, countdown and outro steps. The state never advances internally: when the flow changes
 * location, that location's "missionIntro" section may name a state, and OnChangeLocation switches
 * to it. Each state's begin or update callback, registered in Awake, ends by following the flow's
 * "Continue" link, so the next state comes from whatever location data the flow then supplies.
 * Mission settings come from the current session's mission definition, and the singleton lets
 * other code request an early end or set a one-off story.
 */
using System;
using UnityEngine;
using EnumUtils;
using LitJson;
using Dialogue;

public class MissionIntroManager : MonoBehaviour, ILocationHandler
{
    private const string LOG_TAG = "[MissionIntroManager] ";
    private const string INTRO_FLOW_SECTION_NAME = "missionIntro";
    /// <summary>
    /// These state names are looked up by string from location data.
    /// </summary>
    private enum EState
    {
        NULL,
        CAMERA,
        STORY,
        COUNTDOWN,
        OUTRO,
    };

    private static EnumUtils.FromStringMap<EState> _stateFromStringMap =
        new EnumUtils.FromStringMap<EState>(EState.NULL);

    private static MirevexEngine.Singleton<MissionIntroManager> _singleton;
    private MirevexEngine.SimpleStates<EState> _states;
    /// <summary>
    /// This is static so it can be set before an instance exists; the next story state uses it once
    /// and clears it.
    /// </summary>
    private static string _overrideStoryId = null;
    private bool _isRequestEndIntro;
    private string _storyToShow;
    private float _waitTime;

    void
    ILocationHandler.ChangeLocation(string previous, ref string current,
                                    string linkName, JsonData linkData,
                                    JsonData currentLocationData)
    {
        OnChangeLocation(currentLocationData);
    }

    int ILocationHandler.locationChangePriority
    {
        get { return 4; }
    }

    public static MissionIntroManager
    _pInstance
    {
        get { return _singleton._pInstance; }
    }

    public static string
    _pOverrideStoryId
    {
        set { _overrideStoryId = value; }
    }

    public bool
    _pIsRequestEndIntro
    {
        // The request latches: once true it stays true and assigning false has no effect. Only
        // entering the camera state clears it.
        set { _isRequestEndIntro = _isRequestEndIntro || value; }
    }

    // PRIVATE
    private MissionDefinition
    _pMissionDef
    {
        get
        {
            // Returns null when there is no mission manager or no current session.
            if (MissionManager._pInstance == null) {
                return null;
            }

            if (MissionManager._pInstance._pCurrentSession == null) {
                return null;
            }

            return MissionManager._pInstance._pCurrentSession._pMissionDef;
        }
    }

    public bool
    _pHasFinishedStory
    {
        // COUNTDOWN and NULL both count as finished, so this is also true before any intro has
        // started.
        get { return _states._pState == EState.COUNTDOWN || _states._pState == EState.NULL; }
    }

    // Unity API methods.

    private void
    Awake()
    {
        _states = new MirevexEngine.SimpleStates<EState>(EState.NULL);
        _states._pOnBeginState[EState.CAMERA] = OnBeginCamera;
        _states._pOnBeginState[EState.STORY] = OnBeginStory;
        _states._pOnBeginState[EState.COUNTDOWN] = OnBeginCountdown;
        _states._pOnBeginState[EState.OUTRO] = OnBeginOutro;

        _states._pOnUpdateState[EState.CAMERA] = OnUpdateCamera;
        _states._pOnUpdateState[EState.STORY] = OnUpdateStory;
        _states._pOnUpdateState[EState.COUNTDOWN] = OnUpdateCountdown;
        _states._pOnUpdateState[EState.OUTRO] = OnUpdateOutro;

        _states._pOnStateChanged += (oldState, newState) => {};
        _states.ResetState();

        _singleton.Set(this);
        // Location changes are the only path into SetState, since both overloads are private and
        // only OnChangeLocation calls them.
        FlowFacade.AddLocationHandler(this);
    }

    private void
    OnDestroy()
    {
        _singleton.Unset(this);
    }

    private void
    Update()
    {
        OnUpdate(UnityEngine.Time.deltaTime);
    }

    private void
    OnUpdate(float dt)
    {
        _states.OnUpdate(dt);
    }

    // Private methods.

    private void
    SetState(EState newState)
    {
        _states._pState = newState;
    }

    private void
    SetState(string stateString)
    {
        if (stateString == null) {
            return;
        }

        if (_stateFromStringMap == null) {
            return;
        }

        SetState(_stateFromStringMap.Lookup(stateString));
    }

    private void
    OnBeginCamera()
    {
        // Clearing any end request left from a previous intro keeps it from skipping this one.
        _isRequestEndIntro = false;
        if (_pMissionDef._pHasIntroCamera && SplineCameraFacade.Instance != null)
        {
			SplineCameraFacade.Instance.SetCurrentSpline(_pMissionDef._pIntroCameraId);
			SplineCameraFacade.Instance.PlayIntroCam();
        }
        else
        {
            Facades<FlowFacade>.Instance.FollowLink("Continue");
        }
    }

    private void
    OnUpdateCamera(float dt)
    {
        bool done = false;

        if (_pMissionDef._pHasIntroCamera)
        {
            if (SplineCameraFacade.Instance != null && SplineCameraFacade.Instance.IsFinished())
            {
                SplineCameraFacade.Instance.StopIntroCam();
                done = true;
            }
        }
        else
        {
            done = true;
        }

        // An end request stops the camera and continues whether or not the spline has finished.
        if (_isRequestEndIntro)
        {
            SplineCameraFacade.Instance.StopIntroCam();
            done = true;
        }

        if (done)
        {
            Facades<FlowFacade>.Instance.FollowLink("Continue");
        }
    }

    private void
    OnBeginStory()
    {
        // A one-off override takes priority over the mission's own intro story and is cleared so
        // it applies once; an empty string is ignored.
        if (_overrideStoryId != null && _overrideStoryId.Length > 0)
        {
            _storyToShow = _overrideStoryId;
            _overrideStoryId = null;
        }
        else if (_pMissionDef._pHasIntroStory)
        {
            _storyToShow = _pMissionDef._pIntroStoryId;
        }
        else
        {
            _storyToShow = null;
            Facades<FlowFacade>.Instance.FollowLink("Continue");
        }
    }

    private void
    OnUpdateStory(float dt)
    {
        // The story starts on the first update rather than in OnBeginStory, and clearing
        // _storyToShow stops it restarting every frame.
        if (_storyToShow != null)
        {
            // Each dialogue page change is forwarded to the HUD together with the current story
            // name.
            Screen_DialogueOverlay._pInstance.setOnPageChanged((entry) => { Screen_HUD.Instance.OnDialoguePageChanged(Screen_DialogueOverlay._pInstance.getCurrentStoryName(), entry); });
            Screen_DialogueOverlay._pInstance.BeginStory(_storyToShow, "Continue", true);
            _storyToShow = null;
        }
    }

    private void
    OnBeginOutro()
    {
        if (Facades<MowerFacade>.Instance._pMowerHealth <= 0)
        {
            //hack to autofail games
            _waitTime = 3.0f;
        }
        else
        {
            _waitTime = 0.0f;
            Facades<FlowFacade>.Instance.FollowLink("Continue");
        }
    }

    private void
    OnBeginCountdown()
    {
        // With no HUD there is nothing to count down, so the flow continues at once.
        if (Screen_HUD.Instance == null) {
            Facades<FlowFacade>.Instance.FollowLink("Continue");
            return;
        }

        Screen_HUD.Instance.StartCountdown();
    }

    private void
    OnUpdateCountdown(float dt)
    {
        // The flow continues once the HUD reports the countdown has ended, or if the HUD no longer
        // exists.
        if (Screen_HUD.Instance == null || !Screen_HUD.Instance._pIsCountingDown)
        {
            Facades<FlowFacade>.Instance.FollowLink("Continue");
            return;
        }
    }

    private void
    OnUpdateOutro(float dt)
    {
        // A won session continues at once. Otherwise the outro waits out _waitTime, e.g. the 3
        // seconds set for a mower with no health, counted down by frame time.
        if (MissionManager._pInstance._pCurrentSession._pHasWon || _waitTime <= 0.0f)
        {
            Facades<FlowFacade>.Instance.FollowLink("Continue");
        }
        _waitTime -= UnityEngine.Time.deltaTime;
    }

    private void
    OnChangeLocation(JsonData locationData)
    {
        if (locationData == null) {
            return;
        }

        if (!locationData.IsObject) {
            return;
        }

        // A location with no "missionIntro" object, or whose "state" is missing or not a string,
        // leaves the current state unchanged.
        JsonData introFlowData = locationData.TryGet(INTRO_FLOW_SECTION_NAME);
        if (introFlowData == null) {
            return;
        }

        if (!introFlowData.IsObject) {
            return;
        }

        JsonData stateData = introFlowData.TryGet("state", JsonType.String);
        if (stateData != null) {
            // The string is mapped to an EState through _stateFromStringMap.
            SetState((string)stateData);
        }
    }
}
