/*
 * Drives the game's scripted tutorials as one state machine that runs every frame. Update picks a
 * handler from two things: the tutorial level on the player progression facade and the name of the
 * active tutorial. Each handler moves a step counter that startTutorial resets to 1. Step 1 locks
 * screen buttons and usually starts a dialogue story, and later steps poll the dialogue page index
 * or game state to unlock the next control. Completion callbacks registered with the dialogue
 * overlay end the stages, and the public _Start methods begin the map-screen stages. Progress is
 * the tutorial level plus two tutorial-3 flags, saved to player prefs or JSON and restored through
 * CleanUp and startTutorial(null).
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Text;

public class TutorialManager : InitialisationObject
{    
    /// <summary>
    /// Persistence keys used by both storage paths: saveTutorialProgress and loadTutorialProgress
    /// add GameDefines.GlobalDefines._prePend in front of them, while the JSON methods use them as
    /// they are.
    /// </summary>
    public const string TUTORIAL_LEVEL = "tutlev";
    public const string TUTORIAL3_BOOST1 = "t3b1";
    public const string TUTORIAL3_SHOP = "t3shop";

    /// <summary>
    /// Maps each tutorial name to a number for logs and tracking metrics through IndexOf. Entry 0
    /// is an empty string, so the first real tutorial is numbered 1. Any name not in the list, such
    /// as "Tutorial3_boostScreen1" or null, gives -1.
    /// </summary>
    List<string> _tutorialOrder;

    /// <summary>
    /// Refreshed from the singleton on every Update, so methods called before the first Update
    /// depend on loadTutorialProgress having set it.
    /// </summary>
    playerProgressionFacade _ppf;
    Screen_DialogueOverlay _sdo;

    /// <summary>
    /// Name of the active tutorial. Null means none, so no branch in Update matches.
    /// </summary>
    string _tutName;
    /// <summary>
    /// Step within the active handler. startTutorial sets it to 1, and each handler only moves it
    /// forward.
    /// </summary>
    int _tutState;
    /// <summary>
    /// Used only by tutorial2InGame to notice when the RADIUS boost turns on and off.
    /// </summary>
    bool _boostUsed;
    /// <summary>
    /// Adds frame time and flips _flasher every time it passes 0.5, giving half a second on and
    /// half a second off. showTutorialMowhem gets the result so its pointer blinks.
    /// </summary>
    float _flashTimer;
    bool _flasher;

    float _tut3Timer;
    /// <summary>
    /// HideInInspector covers only the next field. The public fields after it still show in the
    /// Unity Inspector.
    /// </summary>
    [HideInInspector]
    public int _tutorial3BoostStates;
    public int _tutorial3BriefStates;
    public int _tutorial3HudStates;
    /// <summary>
    /// Tutorial-3 boost-screen progress: 0 means not reached, 1 means the upgrade page was reached,
    /// and 2 means the background page was reached. It is persisted, and tutorial3MapScreen_Start
    /// treats 2 or more as done.
    /// </summary>
    public int _tut3Boost1Done;
    /// <summary>
    /// Set to 1 once the free shop item page is reached, and persisted so tutorial3MapScreen_Start
    /// can skip the shop stage.
    /// </summary>
    public int _tut3ShopDone;
    /// <summary>
    /// Selects which tutorial-3 map stage tutorial3MapScreen_Start runs next (0 to 2), then moves
    /// one past it. CleanUp resets it to 0.
    /// </summary>
    public int _tutorial3States;
    /// <summary>
    /// Set when the in-game timer reaches its threshold in tutorial3InGameStart, read through
    /// isTutorial3InGame, and cleared by CleanUp.
    /// </summary>
    public bool _tutorial3InGameReached;

    /// <summary>
    /// Fills the order list in the sequence the stages are numbered for tracking. For example,
    /// "Tutorial3_inGame" is index 11.
    /// </summary>
    public TutorialManager()
    {
        _tutorialOrder = new List<string>();
        _tutorialOrder.Add(string.Empty);
        _tutorialOrder.Add("Tutorial1");
        _tutorialOrder.Add("Tutorial2_mapScreen");
        _tutorialOrder.Add("Tutorial2_inGame");
        _tutorialOrder.Add("Tutorial3_mapScreen");
        _tutorialOrder.Add("Tutorial3_shopScreen");
        _tutorialOrder.Add("Tutorial3_mapScreen1");
        _tutorialOrder.Add("Tutorial3_boostScreen");
        _tutorialOrder.Add("Tutorial3_mapScreen2");
        _tutorialOrder.Add("Tutorial3_briefScreen");
        _tutorialOrder.Add("Tutorial3_inGameStart");
        _tutorialOrder.Add("Tutorial3_inGame");
        _tutorialOrder.Add("Tutorial3_pauseScreen");
        _tutorialOrder.Add("Tutorial3_changer");
        _tutorialOrder.Add("Tutorial3_pauseScreen1");
        _tutorialOrder.Add("Tutorial3_inGame1");
        _tutorialOrder.Add("Tutorial3_mapScreen3");
    }

    /// <summary>
    /// Only Awake assigns this, so Instance is null until the component wakes, and the last
    /// instance to wake replaces any earlier one.
    /// </summary>
    static TutorialManager _instance = null;
    public static TutorialManager Instance
    {
        get
        {
            return _instance;
        }
    }
    protected override void Awake()
    {
        // Set before base.Awake so the singleton is already available to anything the base Awake
        // triggers.
        _instance = this;
        base.Awake();
    }

    /// <summary>
    /// Nothing needs loading, so it reports finished at once.
    /// </summary>
    public override void startInitialising()
    {
        _currentState = InitialisationState.FINISHED;
    }

    /// <summary>
    /// Runs every frame. The flash timer always advances, but no tutorial logic runs while the
    /// dialogue overlay does not exist. The level check in each branch stops a stale name from
    /// running under the wrong level. For example, "Tutorial3_mapScreen3" only runs at level 3.
    /// </summary>
    void Update()
    {
        _ppf = playerProgressionFacade.Instance;

        _flashTimer += RealTime.deltaTime;
        if (_flashTimer > 0.5f)
        {
            _flashTimer = 0;
            _flasher = !_flasher;
        }

        // Every handler uses _sdo, so the dispatch waits until the overlay instance exists.
        if (Screen_DialogueOverlay._pInstance == null)
            return;

        _sdo = Screen_DialogueOverlay._pInstance;

        if (_ppf._pTutorialLevel == 0 && _tutName == "Tutorial1") 
        {
            tutorial01();
        }
        else if (_ppf._pTutorialLevel == 1 && _tutName == "Tutorial2_mapScreen")
        {
            tutorial2MapScreen();
        }
        else if (_ppf._pTutorialLevel == 1 && _tutName == "Tutorial2_inGame")
        {
            tutorial2InGame();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_mapScreen")
        {
            tutorial3MapScreen();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_shopScreen")
        {
            tutorial3ShopScreen();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_mapScreen1")
        {
            tutorial3MapScreen1();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_boostScreen")
        {
            tutorial3BoostScreen();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_mapScreen2")
        {
            tutorial3MapScreen2();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_briefScreen")
        {
            tutorial3BriefScreen();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_boostScreen1")
        {
            tutorial3BoostScreen1();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_briefScreen1")
        {
            tutorial3BriefScreen1();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_inGameStart")
        {
            tutorial3InGameStart();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_inGame")
        {
            tutorial3InGame();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_pauseScreen")
        {
            tutorial3PauseScreen();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_changer")
        {
            tutorial3Changer();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_pauseScreen1")
        {
            tutorial3PauseScreen1();
        }
        else if (_ppf._pTutorialLevel == 2 && _tutName == "Tutorial3_inGame1")
        {
            tutorial3InGame1();
        }
        else if (_ppf._pTutorialLevel == 3 && _tutName == "Tutorial3_mapScreen3")
        {
            tutorial3MapScreen3();
        }
    }

    /// <summary>
    /// Switches the active tutorial. The same name twice does nothing, which keeps a repeated call
    /// from resetting a stage that is already running. Otherwise it stops the previous tutorial's
    /// timer metric, logs the new start, and resets the step and the boost flag. Passing null ends
    /// the current tutorial without choosing a new one.
    /// </summary>
    public void startTutorial(string tutName)
    {
        if (_tutName != null)
        {
            if (_tutName == tutName)
                return;
            if (Facades<TrackingFacade>.Instance != null)
            {
                // The metric name must match the one stopped in tutorial3MapScreen3Done, so both
                // build "Tutorial <index>: <name>".
                PersonalLogs.KayLog("TUTORIAL END: " + _tutorialOrder.IndexOf(_tutName) + " " + _tutName);
                Facades<TrackingFacade>.Instance.StopTimerMetric("Tutorial " + _tutorialOrder.IndexOf(_tutName) + ": " + _tutName);
            }
        }
        PersonalLogs.KayLog("TUTORIAL STARTING: " + _tutorialOrder.IndexOf(tutName) + " " + tutName);
        if (Facades<TrackingFacade>.Instance != null)
        {
            Facades<TrackingFacade>.Instance.LogMetric(tutName, "Tutorial " + _tutorialOrder.IndexOf(tutName), true);
        }
        _tutName = tutName;
        // Every handler treats step 1 as its one-time setup, so a restart repeats that setup.
        _tutState = 1;
        _boostUsed = false;
        if (tutName == "Tutorial3_inGameStart")
        {
            // Gives 1 * 60 = 60 when the in-game tutorial-3 stage starts.
            _tut3Timer = 1 * 60;
        }
    }

    public bool isTutorial3InGame()
    {
        return _tutorial3InGameReached;
    }

    /// <summary>
    /// Writes the level and both tutorial-3 flags under the prefixed keys. When saveOnline is true,
    /// it also asks the progression facade to push player data online. It reads _ppf, which must
    /// already be set.
    /// </summary>
    public void saveTutorialProgress(bool saveOnline = true)
    {
        PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + TUTORIAL_LEVEL, _ppf._pTutorialLevel);
        PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + TUTORIAL3_BOOST1, _tut3Boost1Done);
        PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + TUTORIAL3_SHOP, _tut3ShopDone);
        // The online save is skipped when the facade is missing, but the local writes above still
        // use _ppf.
        if (playerProgressionFacade.Instance != null && saveOnline)
            playerProgressionFacade.Instance.SavePlayerDataOnline();
    }

    /// <summary>
    /// Builds a JSON object with the same three keys, without the prefix. For example, level 2 with
    /// boost flag 1 and shop flag 1 gives {"tutlev":2,"t3b1":1,"t3shop":1}.
    /// </summary>
    public string serializeTutorialData()
    {
        StringBuilder jsonString = new StringBuilder();
        JsonWriter jsonWriter = new JsonWriter(jsonString);

        jsonWriter.WriteObjectStart();

        jsonWriter.WritePropertyName(TUTORIAL_LEVEL);
        jsonWriter.Write(_ppf._pTutorialLevel);

        jsonWriter.WritePropertyName(TUTORIAL3_BOOST1);
        jsonWriter.Write(_tut3Boost1Done);

        jsonWriter.WritePropertyName(TUTORIAL3_SHOP);
        jsonWriter.Write(_tut3ShopDone);

        jsonWriter.WriteObjectEnd();

        return jsonString.ToString();
    }

    /// <summary>
    /// The reverse of serializeTutorialData, passing 0 as the fallback for each key. It does not
    /// assign _ppf, so Update or loadTutorialProgress must have run first.
    /// </summary>
    public void parseSerializedTutorialData(JsonData jData)
    {
        _ppf._pTutorialLevel = jData.TryGetInt(TUTORIAL_LEVEL, 0);
        _tut3Boost1Done = jData.TryGetInt(TUTORIAL3_BOOST1, 0);
        _tut3ShopDone = jData.TryGetInt(TUTORIAL3_SHOP, 0);
        // Restoring progress clears all tutorial UI and any active stage, so the screens' _Start
        // entry points can begin again from the loaded values.
        CleanUp();
        startTutorial(null);
    }

    /// <summary>
    /// Reads the same three values from player prefs, defaulting to 0, so a fresh install starts at
    /// level 0 with both flags cleared. Unlike parseSerializedTutorialData, it sets _ppf itself.
    /// </summary>
    public void loadTutorialProgress()
    {
        _ppf = playerProgressionFacade.Instance;
        _ppf._pTutorialLevel = PlayerPrefsFacade.GetInt(GameDefines.GlobalDefines._prePend + TUTORIAL_LEVEL, 0);
        _tut3Boost1Done = PlayerPrefsFacade.GetInt(GameDefines.GlobalDefines._prePend + TUTORIAL3_BOOST1, 0);
        _tut3ShopDone = PlayerPrefsFacade.GetInt(GameDefines.GlobalDefines._prePend + TUTORIAL3_SHOP, 0);
        CleanUp();
        startTutorial(null);
    }

    /// <summary>
    /// Returns every screen to its normal state: it hides each tutorial pointer and re-enables
    /// buttons that stages locked. It needs every screen singleton it touches to exist. It also
    /// clears the intro story override set in tutorial2MapScreenDone.
    /// </summary>
    void CleanUp()
    {
        _tutorial3BoostStates = 0;
        _tutorial3BriefStates = 0;
        _tutorial3HudStates = 0;
        _tutorial3States = 0;
        _tutorial3InGameReached = false;
        Screen_HUD.Instance.hideTutorialGrassPointer();
        Screen_HUD.Instance.hideTutorialMowhem();
        Screen_HUD.Instance.hideTutorialBoost();
        Screen_HUD.Instance.hideTutorialPausePointer();
        // The enable calls in this method pass this, the same argument the disable calls in the
        // stages pass.
        Screen_HUD.Instance.EnableAllButtons(this);
        Screen_Title._pInstance.HideTutorialButton(this);
        Screen_Map.Instance.HideButtonTutorialArrows();
        Screen_Map.Instance.RequestDisableInput(false, this);
        Screen_NavigationOverlay.Instance.hideMapTutorialPointer();
        Screen_NavigationOverlay.Instance.showButtons(this);
        Screen_NavigationOverlay.Instance.enableButtons(this);
        Screen_ResourceBar.Instance.hideTutorialPointer();
        Screen_ResourceBar.Instance.enableButtons(this);
        Screen_ResourceBar.Instance.showBuyBtn(this);
        Screen_InGameShop.Instance.hideFreeBtn();
        Screen_BoostSelect.Instance.hideTutorialSpeedPointer();
        Screen_BoostSelect.Instance.hideTutorialSpeedBGPointer();
        Screen_BoostSelect.Instance.hideTutorialSlotPointer();
        Screen_BoostSelect.Instance.enableBackBtn(this);
        Screen_Brief._pInstance.hideTutorialPlayPointer();
        Screen_Brief._pInstance.hideTutorialBoostPointer();
        Screen_Brief._pInstance.hideTutorialGoalPointer();
        Screen_Brief._pInstance.enableBackBtn(this);
        Screen_Brief._pInstance.enableBoostSelect(this);
        Screen_PauseMenu.Instance.hideTutorialChangerPointer();
        Screen_PauseMenu.Instance.hideTutorialContinuePointer();
        Screen_PauseMenu.Instance.enableContinueBtn();
        Screen_PauseMenu.Instance.enableExitBtn();
        Screen_PauseMenu.Instance.enableGoalBtn();
        Screen_PauseMenu.Instance.enableRestartBtn();
        Screen_PauseMenu.Instance.enableAudioBtn();
        Screen_PauseMenu.Instance._pTutorialChangersShow = false;
        Screen_PauseMenu.Instance._pTutorialChangerEnable = false;
        Screen_GameChangerPopUp.Instance.enableBuyButton();
        Screen_DialogueOverlay._pInstance.HideElements();
        BackButtonHandler.EnableBackButton(this);
        MissionIntroManager._pOverrideStoryId = null;
    }

    /// <summary>
    /// Sets up title and navigation buttons by level. Level 0 shows the tutorial button and hides
    /// navigation. Levels 1 to 3 show shed and map but keep the boost button hidden. Any other
    /// level, such as 4 after tutorial 3 ends, shows all three.
    /// </summary>
    public void OnShowTitleScreen()
    {
        if (_ppf._pTutorialLevel == 0)
        {
            Screen_Title._pInstance.ShowTutorialButton(this);
            Screen_NavigationOverlay.Instance.hideButtons(this);
        }
        else if (_ppf._pTutorialLevel == 1 || _ppf._pTutorialLevel == 2 || _ppf._pTutorialLevel == 3)
        {
            Screen_Title._pInstance.HideTutorialButton(this);
            Screen_NavigationOverlay.Instance.showShedButton(this);
            Screen_NavigationOverlay.Instance.showMapButton(this);
            Screen_NavigationOverlay.Instance.hideBoostButton(this);
        }
        else
        {
            Screen_Title._pInstance.HideTutorialButton(this);
            Screen_NavigationOverlay.Instance.showShedButton(this);
            Screen_NavigationOverlay.Instance.showMapButton(this);
            Screen_NavigationOverlay.Instance.showBoostButton(this);
        }
    }

    /// <summary>
    /// First tutorial. Step 1 locks the HUD and resource bar. Step 2 follows the intro dialogue
    /// pages, then hands control back once the intro story has ended or its manager is gone.
    /// </summary>
    void tutorial01()
    {
        string storyName = _sdo.getCurrentStoryName();
        if (_tutState == 1)
        {
            Screen_HUD.Instance.DisableAllButtons(this, false);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.hideBuyBtn(this);
            _tutState = 2;
        }
        else if (_tutState == 2)
        {
            // While the story runs, page 0 points at the grass and page 1 replaces that pointer
            // with the steering hint.
            if (MissionIntroManager._pInstance != null && !MissionIntroManager._pInstance._pHasFinishedStory)
            {
                int page = _sdo.getCurrentPageIndex();
                if (page == 0)
                {
                    Screen_HUD.Instance.showTutorialGrassPointer();
                }
                if (page == 1)
                {
                    Screen_HUD.Instance.hideTutorialGrassPointer();
                    Screen_HUD.Instance.showTutorialSteering();
                }
            }
            else
            {
                // Moves past step 2 first, so tutorial1Done runs only once.
                _tutState = 3;
                tutorial1Done();
            }
        }
	}

    void tutorial1Done()
    {
        Screen_HUD.Instance.EnablePauseButton(this);
        Screen_HUD.Instance.EnableControlButtons(this);
    }

    /// <summary>
    /// Entry point for tutorial 2. It focuses mission 1 and locks map input before starting, so the
    /// player cannot pick another mission during the dialogue.
    /// </summary>
    public void tutorial2MapScreen_Start()
    {
        Screen_Map.Instance.SelectMission(1, true);
        Screen_Map.Instance.ScrollToButton(1);
        Screen_Map.Instance.RequestDisableInput(true, this);
        startTutorial("Tutorial2_mapScreen");
    }

    /// <summary>
    /// Runs its setup once: it shows only the map and shed buttons, locks them and the resource
    /// bar, and starts the dialogue. After that it waits for the completion callback.
    /// </summary>
    void tutorial2MapScreen()
    {
        if (_tutState == 1)
        {
            Screen_NavigationOverlay.Instance.showMapButton(this);
            Screen_NavigationOverlay.Instance.showShedButton(this);
            Screen_NavigationOverlay.Instance.hideBoostButton(this);
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.hideBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _sdo.BeginStory("Tutorial2_mapScreen");
            _sdo.setOnComplete(tutorial2MapScreenDone);
            _tutState = 2;
        }
    }

    /// <summary>
    /// Runs when the map dialogue ends. It allows play on mission 1 only and shows that button's
    /// arrow. The override makes the mission intro use the "Tutorial2_inGame" story, which is where
    /// tutorial2InGame takes over.
    /// </summary>
    void tutorial2MapScreenDone()
    {
        Screen_Map.Instance.enablePlay(1, this);
        Screen_Map.Instance.getCurrentButton()._tutorialArrow.enabled = true;
        Screen_Brief._pInstance.disableBackBtn(this);
        MissionIntroManager._pOverrideStoryId = "Tutorial2_inGame";
    }

    /// <summary>
    /// Its steps are separate if blocks rather than else if, so several can advance in one frame.
    /// For example, step 1 falls straight into the page checks of step 2.
    /// </summary>
    void tutorial2InGame()
    {
        if (_tutState == 1)
        {
            Screen_Brief._pInstance.enableBackBtn(this);
            Screen_HUD.Instance.DisableAllButtons(this, false);
            Screen_HUD.Instance.hideTutorialBoost();
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.hideBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
        // Page 2 blinks the pointer at the mower using _flasher, and page 3 moves the hint to the
        // boost button.
        if (_tutState == 2)
        {
            int page = _sdo.getCurrentPageIndex();
            if (page == 2)
            {
                Screen_HUD.Instance.showTutorialMowhem(_flasher);
            }
            if (page == 3)
            {
                Screen_HUD.Instance.hideTutorialMowhem();
                Screen_HUD.Instance.showTutorialBoost();
            }
            // No intro manager is treated the same as a finished story, so controls are not left
            // locked.
            if (MissionIntroManager._pInstance == null || MissionIntroManager._pInstance._pHasFinishedStory)
            {
                tutorial2_inGameDialogDone();
                _tutState = 3;
            }
        }

        // Step 3 tracks the RADIUS boost. Turning it on hides the pointer, and when it turns off
        // the pointer comes back and step 4 begins. Step 4 hides the pointer again on the next
        // activation and ends at step 5.
        if (_tutState == 3)
        {
            if (ManagerBoost._pInstance.IsBoostActive(GameDefines.EBoostType.RADIUS))
            {
                if (!_boostUsed)
                {
                    Screen_HUD.Instance.hideTutorialBoost();
                    _boostUsed = true;
                }
            }
            else
            {
                if (_boostUsed)
                {
                    Screen_HUD.Instance.showTutorialBoost();
                    _boostUsed = false;
                    _tutState = 4;
                }
            }
        }

        if (_tutState == 4 && ManagerBoost._pInstance.IsBoostActive(GameDefines.EBoostType.RADIUS))
        {
            Screen_HUD.Instance.hideTutorialBoost();
            _tutState = 5;
        }
    }

    void tutorial2_inGameDialogDone()
    {
        Screen_HUD.Instance.EnablePauseButton(this);
        Screen_HUD.Instance.EnableControlButtons(this);
        BackButtonHandler.EnableBackButton(this);
    }

    /// <summary>
    /// Chooses the tutorial-3 map stage. Persisted flags override the in-memory counter: a finished
    /// shop moves to stage 1, and boost progress of 2 moves to stage 2. For example, shop 1 and
    /// boost 2 give stage 2, which selects mission 2. A counter of 3 or more matches no case, so
    /// nothing starts.
    /// </summary>
    public void tutorial3MapScreen_Start()
    {
        Screen_Map.Instance.ScrollToButton(2);
        Screen_Map.Instance.RequestDisableInput(true, this);
        int state = _tutorial3States;
        if(_tut3ShopDone == 1)
        {
            state = 1;
            _tutorial3States = state;
        }
        // Checked after the shop flag so that finished boost progress wins when both are set.
        if(_tut3Boost1Done >= 2)
        {
            state = 2;
            _tutorial3States = state;
        }
        switch(state)
        {
            case 0:
                startTutorial("Tutorial3_mapScreen");
                _tutorial3States = 1;
                break;
            case 1:
                startTutorial("Tutorial3_mapScreen1");
                _tutorial3States = 2;
                break;
            case 2:
                Screen_Map.Instance.SelectMission(2, true);
                startTutorial("Tutorial3_mapScreen2");
                _tutorial3States = 3;
                break;
        }
    }

    /// <summary>
    /// First tutorial-3 map stage. After the dialogue's first page it hides the continue button and
    /// enables only the buy button. The player must press it to open the shop, which moves on to
    /// the shop stage.
    /// </summary>
    void tutorial3MapScreen()
    {
        if (_tutState == 1)
        {
            _sdo.BeginStory("Tutorial3_mapScreen");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3MapScreenDone);
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.hideBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
        else if (_tutState == 2)
        {
            int page = _sdo.getCurrentPageIndex();
            if (page == 1)
            {
                _sdo.hideContinueButton();
                Screen_ResourceBar.Instance.showTutorialPointer();
                Screen_ResourceBar.Instance.showBuyBtn(this);
                Screen_ResourceBar.Instance.enableBuyBtn(this);
                _tutState = 3;
            }
        }
    }

    /// <summary>
    /// Locks the buy button again when the dialogue ends.
    /// </summary>
    void tutorial3MapScreenDone()
    {
        Screen_ResourceBar.Instance.disableBuyBtn(this);
    }

    /// <summary>
    /// Shop stage: only the free item can be used. Once dialogue page 1 is reached, it records the
    /// shop as done and saves, so a reload resumes at map stage 1.
    /// </summary>
    void tutorial3ShopScreen()
    {
        if (_tutState == 1)
        {
            _sdo.setPanelYpos(150);
            _sdo.BeginStory("Tutorial3_shopScreen");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3ShopScreenDone);
            _sdo.hideContinueButton();
            Screen_ResourceBar.Instance.hideTutorialPointer();
            Screen_InGameShop.Instance.showFreeBtn();
            Screen_InGameShop.Instance.disableBuyButtons();
            Screen_InGameShop.Instance.disableOk();
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            Screen_InGameShop.Instance.enableFreeButton();
            Screen_InGameShop.Instance.showFreePointer();
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
        int page = _sdo.getCurrentPageIndex();
        if (page == 1 && _tutState == 2)
        {
            _sdo.showContinueButton();
            Screen_InGameShop.Instance.disableFreeButton();
            _tut3ShopDone = 1;
            // Saves right away, including online, so progress is not lost if the game closes while
            // in the shop.
            saveTutorialProgress();
            _tutState = 3;
        }
    }

    /// <summary>
    /// Lets the player close the shop only after the dialogue has finished.
    /// </summary>
    void tutorial3ShopScreenDone()
    {
        Screen_InGameShop.Instance.enableOk();
        Screen_InGameShop.Instance.showOkpointer();
    }

    /// <summary>
    /// Second map stage. After page 1 it shows, points at and enables the boost navigation button,
    /// which leads to the boost screen.
    /// </summary>
    void tutorial3MapScreen1()
    {
        if (_tutState == 1)
        {
            _sdo.setPanelYpos(100);
            _sdo.BeginStory("Tutorial3_mapScreen1");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3MapScreen1Done);
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
        int page = _sdo.getCurrentPageIndex();
        if (page == 1 && _tutState == 2)
        {
            _sdo.hideContinueButton();
            Screen_NavigationOverlay.Instance.showBoostButton(this);
            Screen_NavigationOverlay.Instance.showBoostTutorialPointer();
            Screen_NavigationOverlay.Instance.enableBoost(this);
            _tutState = 3;
        }
    }

    void tutorial3MapScreen1Done()
    {
    }

    /// <summary>
    /// Boost-screen stage. It unlocks and upgrades the SPEED boost step by step, each step
    /// re-enabling one named button. Steps advance on dialogue pages 2 to 5, then on the selected
    /// boost, then on the left slot holding SPEED. Progress is saved at pages 4 and 5.
    /// </summary>
    void tutorial3BoostScreen()
    {
        if (_tutState == 1)
        {
            // Tops the player up to 100 cow bells so the unlock can be afforded. For example, 30
            // bells awards 70, and 120 bells awards nothing.
            int cowBells = _ppf._pPlayerCowBells;
            if(cowBells < 100)
            {
                cowBells = 100 - cowBells;
                _ppf.awardCurrency(cowBells, Currencies.COW_BELLS);
                Screen_ResourceBar.Instance.Refresh();
            }
            _sdo.setPanelYpos(50);
            _sdo.BeginStory("Tutorial3_boostScreen");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3BoostScreenDone);
            // Puts the icon at index 5 into slot 1 and sets the left boost to RADIUS. Step 6 waits
            // until the player changes this left slot to SPEED.
            Screen_BoostSelect.Instance._slot01_icon.spriteName = Screen_BoostSelect.Instance._boostIconNames[5];
            Screen_BoostSelect.Instance._slot01_icon.enabled = true;
            GameDefines.GlobalDefines._pBoostLeft = GameDefines.EBoostType.RADIUS;
            Screen_NavigationOverlay.Instance.disableButtons(this);
            // Locks the slot buttons of all eight boost types. Later steps each unlock one SPEED
            // button by passing false with a name filter.
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.RADIUS, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.BAR_HEALTH, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.DAMAGE, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.MAGNET, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.REVERSE_TIME, true, null, this);            
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.TAIL, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.TIGHT_TURN, true, null, this);            
            Screen_BoostSelect.Instance.DisableUnlock02Button(true, this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
            // Resuming with a boost flag of 1 jumps to page 4 and step 3, with only the upgrade
            // button enabled, so the unlock is not repeated.
            if (_tut3Boost1Done == 1)
            {
                _sdo.setPanelYpos(400);
                _sdo.hideContinueButton();
                _sdo.SelectDialoguePage(4);
                Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, true, null, this);
                Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, delegate(ScreenButton b) { return b.name == "UpgradeButton"; }, this);
                Screen_BoostSelect.Instance.showTutorialSpeedPointer();
                _tutState = 3;
            }
        }
        int page = _sdo.getCurrentPageIndex();
        // Only moves the dialogue panel. The step does not change.
        if (page == 2 && _tutState == 2)
        {
            _sdo.setPanelYpos(400);
        }
        // Page 3 requires the unlock button: the continue button is hidden, so the player has to
        // act on the screen.
        if (page == 3 && _tutState == 2)
        {
            _sdo.hideContinueButton();
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, delegate(ScreenButton b) { return b.name == "UnlockButton"; }, this);
            Screen_BoostSelect.Instance.showTutorialSpeedPointer();
            _tutState = 3;
        }
        // Reaching page 4 records the unlock, so a reload enters through the resume branch above.
        if (_tutState == 3 && page == 4)
        {
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, delegate(ScreenButton b) { return b.name == "UpgradeButton"; }, this); 
            _tut3Boost1Done = 1;
            saveTutorialProgress();
            _sdo.setPanelYpos(-60);
            _tutState = 4;
        }
        // Page 5 records boost flag 2. tutorial3MapScreen_Start will then skip to map stage 2 even
        // if this screen is left early.
        if (_tutState == 4 && page == 5)
        {
            _sdo.setPanelYpos(-60);
            Screen_BoostSelect.Instance.hideTutorialSpeedPointer();
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, true, null, this);
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, delegate(ScreenButton b) { return b.name == "BoostBG"; }, this);
            Screen_BoostSelect.Instance.showTutorialSpeedBGPointer();            
            _tut3Boost1Done = 2;
            saveTutorialProgress();
            _tutState = 5;
        }
        // Waits for the player to select SPEED, then locks its buttons and points at the slot.
        if (_tutState == 5 && Screen_BoostSelect.Instance.getSelectedBoost() == GameDefines.EBoostType.SPEED)
        {
            Screen_BoostSelect.Instance.hideTutorialSpeedBGPointer();
            Screen_BoostSelect.Instance.showTutorialSlotPointer();
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, true, null, this); 
            _sdo.setPanelYpos(150);
            _tutState = 6;
        }
        // Once the left slot holds SPEED, it opens the map button and moves the dialogue on by
        // itself.
        if (_tutState == 6 && GameDefines.GlobalDefines._pBoostLeft == GameDefines.EBoostType.SPEED)
        {
            Screen_BoostSelect.Instance.hideTutorialSlotPointer();
            Screen_NavigationOverlay.Instance.enableMap(this);
            Screen_NavigationOverlay.Instance.showMapTutorialPointer();
            _sdo.OnNextPressed();
            _tutState = 7;
        }        
    }

    /// <summary>
    /// Unlocks the slot buttons of all eight boost types and saves progress.
    /// </summary>
    void tutorial3BoostScreenDone()
    {
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.BAR_HEALTH, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.DAMAGE, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.MAGNET, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.RADIUS, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.REVERSE_TIME, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.TAIL, false, null, this);
        Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.TIGHT_TURN, false, null, this);
        saveTutorialProgress();
    }

    /// <summary>
    /// Second boost-screen pass. From page 1 it shows the speed pointer and enables the unlock
    /// button. At page 3 it enables the back button and points at it so the player leaves the
    /// screen.
    /// </summary>
    void tutorial3BoostScreen1()
    {
        if (_tutState == 1)
        {
            _sdo.BeginStory("Tutorial3_boostScreen1");
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_BoostSelect.Instance.disableBackBtn(this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
            _sdo.setPanelYpos(200);
        }
        int page = _sdo.getCurrentPageIndex();
        if (page == 1 && _tutState == 2)
        {
            Screen_BoostSelect.Instance.showTutorialSpeedPointer();
            Screen_BoostSelect.Instance.DisableBoostSlotButtons(GameDefines.EBoostType.SPEED, false, delegate(ScreenButton b) { return b.name == "UnlockButton"; }, this); 
            _tutState = 3;
        }
        if (page == 3 && _tutState == 3)
        {
            _sdo.hideContinueButton();
            Screen_BoostSelect.Instance.enableBackBtn(this);
            Screen_BoostSelect.Instance.showTutorialBackPointer();
            _tutState = 4;
        }
    }

    /// <summary>
    /// Third map stage. It shows the boost button but keeps all navigation locked. The completion
    /// callback then opens play on mission 2.
    /// </summary>
    void tutorial3MapScreen2()
    {
        if (_tutState == 1)
        {
            _sdo.setPanelYpos(300);
            _sdo.BeginStory("Tutorial3_mapScreen2");
            Screen_NavigationOverlay.Instance.hideMapTutorialPointer();
            Screen_NavigationOverlay.Instance.showBoostButton(this);
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3MapScreen2Done);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
    }

    /// <summary>
    /// Allows play on mission 2 only and shows that button's arrow. The navigation buttons stay
    /// locked.
    /// </summary>
    void tutorial3MapScreen2Done()
    {
        Screen_NavigationOverlay.Instance.disableButtons(this);
        Screen_Map.Instance.enablePlay(2, this);
        Screen_Map.Instance.getCurrentButton()._tutorialArrow.enabled = true;
    }

    /// <summary>
    /// Brief-screen stage. It locks back and boost select and points at play, so starting the
    /// mission is the only choice.
    /// </summary>
    void tutorial3BriefScreen()
    {
        if (_tutState == 1)
        {
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3BriefScreenDone);
            Screen_Brief._pInstance.disableBackBtn(this);
            Screen_Brief._pInstance.disableBoostSelect(this);
            Screen_Brief._pInstance.showTutorialPlayPointer();
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
        int page = _sdo.getCurrentPageIndex();
        if (page == 1 && _tutState == 2)
        {
        }
    }

    void tutorial3BriefScreenDone()
    {
    }

    /// <summary>
    /// Repeats the brief lock without registering a completion callback, and hides the boost and
    /// goal pointers first.
    /// </summary>
    void tutorial3BriefScreen1()
    {
        if (_tutState == 1)
        {
            Screen_Brief._pInstance.disableBackBtn(this);
            Screen_Brief._pInstance.disableBoostSelect(this);
            Screen_Brief._pInstance.hideTutorialBoostPointer();
            Screen_Brief._pInstance.hideTutorialGoalPointer();
            Screen_Brief._pInstance.showTutorialPlayPointer();
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
    }

    /// <summary>
    /// Mission start. Step 1 gives back the brief and back-button controls but keeps the HUD
    /// purchase button locked. Step 2 polls the session's remaining time.
    /// </summary>
    void tutorial3InGameStart()
    {
        if (_tutState == 1)
        {
            Screen_Brief._pInstance.enableBackBtn(this);
            Screen_Brief._pInstance.enableBoostSelect(this);
            Screen_HUD.Instance.DisablePurchaseButton(this);
            BackButtonHandler.EnableBackButton(this);
            _tutState = 2;
        }
        if (_tutState == 2)
        {
            float timer = _ppf._pSession._pTimeRemaining;
            // At 10 or less it switches to the in-game stage. startTutorial resets the step to 1,
            // so this check stops running.
            if (timer <= 10)
            {
                startTutorial("Tutorial3_inGame");
                _tutorial3InGameReached = true;
            }
        }
    }

    /// <summary>
    /// In-game stage. Step 1 follows the "TutorialPause" flow link and locks the HUD. Step 2 starts
    /// the dialogue. Page 1 enables only the pause button and hands off to the pause-screen stage.
    /// </summary>
    void tutorial3InGame()
    {
        if (_tutState == 1)
        {
            Facades<FlowFacade>.Instance.FollowLink("TutorialPause");
            _tutState = 2;
            Screen_HUD.Instance.DisableAllButtons(this, false);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
        }
        if(_tutState == 2)
        {
            _sdo.BeginStory("Tutorial3_inGame");
            _tutName = "Tutorial3_inGame";
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3InGameDone);
            _tutState = 3;
        }
        int page = _sdo.getCurrentPageIndex();
        if(page == 1 && _tutState == 3)
        {
            _sdo.hideContinueButton();
            Screen_HUD.Instance.showTutorialPausePointer();
            _tutState = 4;
            Screen_HUD.Instance.EnablePauseButton(this);
            // Starting the next stage resets the step to 1, so the pause-screen stage begins with
            // its wait for the pause menu.
            startTutorial("Tutorial3_pauseScreen");
        }
    }

    void tutorial3InGameDone()
    {
    }

    /// <summary>
    /// Pause-screen stage. Step 1 waits until the flow is at the pause menu, then locks every pause
    /// button and shows the changers without enabling them. The dialogue starts on the next frame,
    /// and page 1 enables the changers and points at them.
    /// </summary>
    void tutorial3PauseScreen()
    {
        if (_tutState == 1)
        {
            // The location string must match the flow's path exactly, or this step waits forever.
            if (Facades<FlowFacade>.Instance.CurrentLocation == "FrontEndFlow.InGame.PauseMenu")
            {
                _tutState = 2;
                Screen_HUD.Instance.hideTutorialPausePointer();
                Screen_PauseMenu.Instance.disableExitBtn();
                Screen_PauseMenu.Instance.disableRestartBtn();
                Screen_PauseMenu.Instance.disableGoalBtn();
                Screen_PauseMenu.Instance.disableContinueBtn();
                Screen_PauseMenu.Instance.disableAudioBtn();
                Screen_PauseMenu.Instance._pTutorialChangersShow = true;
                Screen_PauseMenu.Instance._pTutorialChangerEnable = false;
                Screen_ResourceBar.Instance.disableButtons(this);
                Screen_ResourceBar.Instance.showBuyBtn(this);
                BackButtonHandler.DisableBackButton(this);
            }
        }
        else if (_tutState == 2)
        {
            _sdo.setPanelYpos(0);
            _sdo.BeginStory("Tutorial3_pauseScreen");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3PauseScreenDone);
            _tutState = 3;
        }
        int page = _sdo.getCurrentPageIndex();
        if (page == 1 && _tutState == 3)
        {
            _sdo.hideContinueButton();
            Screen_PauseMenu.Instance._pTutorialChangerEnable = true;
            Screen_PauseMenu.Instance.showTutorialChangerPointer();
            _tutState = 4;
        }
    }

    /// <summary>
    /// Disables the changers again once the dialogue ends.
    /// </summary>
    void tutorial3PauseScreenDone()
    {
        Screen_PauseMenu.Instance._pTutorialChangerEnable = false;
    }

    /// <summary>
    /// Changer stage. It hides the continue button and enables the pop-up's buy button, so buying
    /// is how the dialogue moves on.
    /// </summary>
    void tutorial3Changer()
    {
        if (_tutState == 1)
        {
            _sdo.setPanelYpos(450);
            _sdo.BeginStory("Tutorial3_changer");
            _sdo.hideContinueButton();
            Screen_GameChangerPopUp.Instance.enableBuyButton();
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3ChangerDone);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
    }

    void tutorial3ChangerDone()
    {
    }

    /// <summary>
    /// Second pause-screen stage. It enables only the continue button and points at it, with the
    /// continue button of the dialogue hidden.
    /// </summary>
    void tutorial3PauseScreen1()
    {
        if (_tutState == 1)
        {
            _sdo.BeginStory("Tutorial3_pauseScreen1");
            _sdo.hideContinueButton();
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3PauseScreen1Done);
            Screen_PauseMenu.Instance.showTutorialContinuePointer();
            Screen_PauseMenu.Instance.enableContinueBtn();
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
    }

    void tutorial3PauseScreen1Done()
    {
    }

    /// <summary>
    /// Final in-game stage. It locks the HUD but enables the device back button while its dialogue
    /// runs.
    /// </summary>
    void tutorial3InGame1()
    {
        if (_tutState == 1)
        {
            Screen_HUD.Instance.DisableAllButtons(this, false);
            _sdo.BeginStory("Tutorial3_inGame1");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3InGame1Done);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.EnableBackButton(this);
            _tutState = 2;
        }
    }

    /// <summary>
    /// Gives back the pause menu and HUD controls the earlier stages locked, then resumes the game.
    /// </summary>
    void tutorial3InGame1Done()
    {
        Screen_PauseMenu.Instance.enableExitBtn();
        Screen_PauseMenu.Instance.enableGoalBtn();
        Screen_PauseMenu.Instance.enableRestartBtn();
        Screen_PauseMenu.Instance.enableAudioBtn();
        Screen_HUD.Instance.EnablePauseButton(this);
        Screen_HUD.Instance.EnableControlButtons(this);
        Screen_HUD.Instance.continueGame();
    }

    /// <summary>
    /// Entry point for the last map stage. It selects mission 3 and returns 3 through the out
    /// parameter, the same index it scrolls to, so the caller knows which button is in focus.
    /// </summary>
    public void tutorial3MapScreen3_Start(out int scrollToButtonIndex)
    {
        Screen_Map.Instance.SelectMission(3, true);
        scrollToButtonIndex = 3;
        Screen_Map.Instance.ScrollToButton(scrollToButtonIndex);
        Screen_Map.Instance.RequestDisableInput(true, this);
        startTutorial("Tutorial3_mapScreen3");
    }

    void tutorial3MapScreen3()
    {
        if (_tutState == 1)
        {
            _sdo.setPanelYpos(50);
            _sdo.BeginStory("Tutorial3_mapScreen3");
            Screen_DialogueOverlay._pInstance.setOnComplete(tutorial3MapScreen3Done);
            Screen_NavigationOverlay.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.disableButtons(this);
            Screen_ResourceBar.Instance.showBuyBtn(this);
            BackButtonHandler.DisableBackButton(this);
            _tutState = 2;
        }
    }

    /// <summary>
    /// Ends the tutorial sequence. It unlocks map input, navigation, the resource bar, the second
    /// boost unlock and the HUD. It records the end metric for the current name, raises the level
    /// from 3 to 4 so Update no longer dispatches, and saves.
    /// </summary>
    void tutorial3MapScreen3Done()
    {
        Screen_Map.Instance.RequestDisableInput(false, this);
        Screen_ResourceBar.Instance.enableButtons(this);
        Screen_NavigationOverlay.Instance.enableButtons(this);
        Screen_BoostSelect.Instance.DisableUnlock02Button(false, this);
        Screen_HUD.Instance.EnableAllButtons(this);
        BackButtonHandler.EnableBackButton(this);
        if (Facades<TrackingFacade>.Instance != null)
        {
            PersonalLogs.KayLog("TUTORIAL END: " + _tutorialOrder.IndexOf(_tutName) + " " + _tutName);
            Facades<TrackingFacade>.Instance.StopTimerMetric("Tutorial " + _tutorialOrder.IndexOf(_tutName) + ": " + _tutName);
        }
        // Raised only here, so a level above 3 means every tutorial is complete.
        _ppf._pTutorialLevel++;
        saveTutorialProgress();
    }
}
