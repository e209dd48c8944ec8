/*
 * Plays a story as a series of dialogue pages in a panel that slides in and out, one page at a
 * time. BeginStory gets the chain from DialogueManager, sets the page index to -1 and shows the
 * first page. SetDialogue fills in the speaker image, the name and the localised text, then starts
 * the page's in-slide, and Update moves each slide forward by a timer every frame. A press of next
 * starts the out-slide, and when it ends OnDialogueMovedOut either shows the next page or finishes
 * the story. Finishing clears the chain, hides the panel, re-enables HUD buttons and fires the
 * page-changed and completion callbacks before any navigation.
 */
#region using

using UnityEngine;

#endregion

public class Screen_DialogueOverlay : ProjectScreenBase
{
	#region const string data

	#endregion

	#region const float data

	#endregion

	#region static data

	/// <summary>
	/// Set in OnRegisterScreen; the public property also lets other code replace it.
	/// </summary>
	private static Screen_DialogueOverlay _instance;
    public static Screen_DialogueOverlay _pInstance { get { return _instance; } set { _instance = value; } }

	#endregion

	#region readonly data

	#endregion

	#region events and delegates

	#endregion

	#region public data

    public DialogueManagerAtlasList[] atlasList;
	public UIWidget _panelWiget;
	/// <summary>
	/// When set true, for example from the inspector, the next Update begins testDialogue once and
	/// clears the flag.
	/// </summary>
	public bool doTestDialogue;
	public string fallbackDialogue = "Story1";
	public string testDialogue = "Story1";

    public UISprite _panelBackground;
    public UITexture[] _panelBackgroundTextures;

	public UILabel _leftDialogueLabel;
	public UILabel _rightDialogueLabel;

	public UILabel _leftNameLabel;
	public UILabel _rightNameLabel;

    public UISprite _leftImageLabel;
    public UISprite _rightImageLabel;

	public UIButton _nextButton;
	public GameObject _nextButtonRef;

	#endregion

	#region private data
    /// <summary>
    /// One-shot callback, cleared in OnDialogueComplete before it is invoked.
    /// </summary>
    private System.Action _onStoryComplete;
    /// <summary>
    /// Receives each entry as it is shown and null once the story ends, after which it is cleared.
    /// </summary>
    private System.Action<DialogueEntry> _onStoryPageChanged;

    public Transform panelMovableElement; // takes in the panel that needs to be added
	public Transform leftSideAnchor; // Left side anchor to transition out to
	public Transform rightSideAnchor; // Right Side anchor to transition out to
	public Transform bottomAnchor; // Bottom anchor to transition out to

    private string _localisedStringToDisplay;
	/// <summary>
	/// Index into _currentChain._chain; BeginStory sets it to -1 because ShowNextDialogue
	/// increments before it reads.
	/// </summary>
	private int _currentChainIndex = 0;

    private float _inXPos = 0; // the x pos
    private float _inYPos = 16; // the setup is the y pos where they start transitioning from
    /// <summary>
    /// Recomputed for every slide in SetDialogue and MoveCurrentDialogueOut, so these hold the
    /// off-screen point of whichever slide ran last, for both arrival and departure.
    /// </summary>
    private float _outXPos = 0; // the x pos of the side we are transitioning to
    private float _outYPos = 0; // the y pos when we are out
    
    /// <summary>
    /// Seconds left in the running slide; Update counts it down and changes state when it reaches
    /// zero.
    /// </summary>
    private float _transitionTimer = 0;
    private bool _elementsEnabled = false;

	private DialogueChain _currentChain;
	private DialogueEntry _currentEntry;
    private string _navigateOnComplete;
    private string _currentDialogue = "Story1";
    /// <summary>
    /// IN and OUT are resting states; only MOVING_IN and MOVING_OUT are animated by Update.
    /// </summary>
    private DialogueState _currentState = DialogueState.OUT;
    private bool _dialogueFinished = true;
    public bool _pDialogueFinished {get { return _dialogueFinished; }}

	/// <summary>
	/// When true, the background sprite is mirrored horizontally for right-side speakers.
	/// </summary>
	public bool _flipBackgroundOnDirection = false;

    /// <summary>
    /// Bottom anchor offset written to the panel widget when a story begins and when each page is
    /// set, so a value from setPanelYpos takes effect at the next page.
    /// </summary>
    private int _adjustedY = 50;
	#endregion

	#region MonoBehaviour functions
	protected override void Update()
	{
		base.Update ();
		if(doTestDialogue)
		{
			BeginStory(testDialogue);
			doTestDialogue = false;
		}


		if(_currentState == DialogueState.MOVING_IN)
		{
			this._transitionTimer -= RealTime.deltaTime;

			// Converts the remaining time to 0..1 progress, e.g. _inTransitionTime 0.5 with 0.125
			// s left gives 1 - 0.25 = 0.75 before easing.
			float progress = 1 - Mathf.Clamp01(this._transitionTimer / this._currentEntry._inTransitionTime);
			progress = Easing.Ease(Easing.EaseType.QuartIn, progress, 1, 0, 1);

			movePanelHorizontally(Mathf.Lerp(_outXPos, _inXPos, progress));
			movePanelVertically(Mathf.Lerp(_outYPos, _inYPos, progress));

            
            // On the frame the timer reaches zero the clamped progress is already 1 before easing,
            // and the state then rests at IN.
            if ( this._transitionTimer <= 0 )
            {
                _currentState = DialogueState.IN;
            }
		}
		else if(_currentState == DialogueState.MOVING_OUT)
		{
			this._transitionTimer -= RealTime.deltaTime;

			// Mirror of the in-slide: it moves from the resting point to the out point with
			// QuartOut easing over the entry's out time.
			float progress = 1 - Mathf.Clamp01(this._transitionTimer / this._currentEntry._outTransitionTime);
			progress = Easing.Ease(Easing.EaseType.QuartOut, progress, 1, 0, 1);

			movePanelHorizontally(Mathf.Lerp(_inXPos, _outXPos, progress));
			movePanelVertically(Mathf.Lerp(_inYPos, _outYPos, progress));

            // The end of an out-slide chains straight into the next page or into completion.
            if ( this._transitionTimer <= 0 )
            {
                _currentState = DialogueState.OUT;
                OnDialogueMovedOut();
            }
		}
	}
	#endregion

	#region inherited functions

    protected override void OnShowScreen()
    {
        base.OnShowScreen();
        // Parks the panel at the stored out x and hides its elements until a story begins.
        movePanelHorizontally(_outXPos);
        SetElementsEnabled(false);
    }

    protected override void OnRegisterScreen()
    {
        base.OnRegisterScreen();

        _instance = this; // static refernce to help with events
        
        SetElementsEnabled(false);
    }
	#endregion

	#region public functions
    public void setPanelYpos(int ypos)
    {
        _adjustedY = ypos;
    }

    public void showContinueButton()
    {
        _nextButtonRef.SetActive(true);
    }
    public void hideContinueButton()
    {
        _nextButtonRef.SetActive(false);
    }

    /// <summary>
    /// With shouldHide the whole button GameObject is toggled; otherwise only the UIButton
    /// component is, and the button stays visible.
    /// </summary>
    public void SetNextButtonEnabled(bool enabled, bool shouldHide)
    {
        if (shouldHide)
        {
            _nextButton.gameObject.SetActive(enabled);
        }
        else
        {
            _nextButton.enabled = enabled;
        }
    }

    public void setOnComplete(System.Action cb)
    { 
        _onStoryComplete = cb;
    }

    public void setOnPageChanged(System.Action<DialogueEntry> onPageChanged)
    {
        _onStoryPageChanged = onPageChanged;
    }

    /// <summary>
    /// isDisableHud turns the HUD buttons off for the story. OnDialogueComplete re-enables them in
    /// every case, and navigateOnComplete is followed after the callbacks.
    /// </summary>
    public void BeginStory( string story, string navigateOnComplete = null, bool isDisableHud = false)
    {
        if (Screen_HUD.Instance != null && isDisableHud)
        {
            Screen_HUD.Instance.DisableAllButtons(this, false);
        }

        _dialogueFinished = false;

        _currentDialogue = story;
        _currentChain = DialogueManager.Instance.GetDialogueChain(_currentDialogue);
        _navigateOnComplete = navigateOnComplete;
        // A missing or empty chain completes at once, so callbacks, HUD re-enabling and navigation
        // still happen.
        if(_currentChain == null || _currentChain._chain == null || _currentChain._chain.Length == 0)
        {
            OnDialogueComplete();
            return;
        }
        _panelWiget.bottomAnchor.absolute = _adjustedY;

        // The panel's current local position becomes the resting point only while _inYPos holds
        // -1; otherwise the stored values are kept.
        if (_inYPos == -1)
        {
            _inYPos = panelMovableElement.localPosition.y;
            _inXPos = panelMovableElement.localPosition.x;
        }

        // Starts at -1 so the increment in ShowNextDialogue lands on page 0.
        _currentChainIndex = -1;
        SetElementsEnabled(true);
        SetNextButtonEnabled(true, true);

        ShowNextDialogue();
    }

	public string getCurrentStoryName()
	{
		return _currentDialogue;
	}
	public int getCurrentPageIndex()
	{
		return _currentChainIndex;
	}

	public void OnNextPressed()
	{
		// No story is running, since OnDialogueComplete clears the chain.
		if(_currentChain == null) return;

        // Presses during a slide are dropped, so a page cannot be skipped partway through its
        // animation.
        if (_currentState == DialogueState.MOVING_IN || _currentState == DialogueState.MOVING_OUT) 
		{
			return;
		}
        
        PlaySoundGUINext();

		// The state can still be OUT if SetDialogue skipped a null entry; the press then advances
		// without an out-slide.
		if(_currentState == DialogueState.OUT)
		{
			OnDialogueMovedOut();
		}
		else
		{
			MoveCurrentDialogueOut();
		}
	}
	void OnDialogueComplete ()
	{
		// Clearing the chain makes later next presses no-ops.
		_currentChain = null;
        _dialogueFinished = true;
        SetElementsEnabled(false);

        _leftImageLabel.enabled = false;
        _rightImageLabel.enabled = false;


        if (Screen_HUD.Instance != null)
        {
            Screen_HUD.Instance.EnableAllButtons(this);
        }

        // Null tells the listener that no page is shown anymore.
        if (_onStoryPageChanged != null)
        {
            _onStoryPageChanged(null);
            _onStoryPageChanged = null;
        }

        // Dialogue Completed, call on complete if avalible
        if (_onStoryComplete != null)
        {
            // Cleared before calling, so each callback runs for at most one story and one that it
            // sets for a story it begins is kept.
            System.Action onStoryComplete = _onStoryComplete;
            _onStoryComplete = null;
            onStoryComplete();
        }

		// Navigation comes last, after both callbacks have run.
		if(_navigateOnComplete != null)
		{
			Navigate(_navigateOnComplete, false);
		}
	}

	/// <summary>
	/// Unlike SetElementsEnabled, this also hides the speaker images.
	/// </summary>
	public void HideElements()
	{
		SetElementsEnabled(false);
        _leftImageLabel.enabled = false;
        _rightImageLabel.enabled = false;
	}

	/// <summary>
	/// Must be called while a story is running, because it reads _currentChain. Out-of-range
	/// indices are ignored, and a valid one runs that page's in-slide.
	/// </summary>
	public void SelectDialoguePage(int index)
	{
		if(index >= 0 && index < _currentChain._chain.Length)
		{
			_currentChainIndex = index;
			SetDialogue(_currentChain._chain[_currentChainIndex]);
		}
	}

    /// <summary>
    /// Turns on both left and right labels together; SetDialogue then enables only the speaking
    /// side.
    /// </summary>
    public void SetElementsEnabled(bool enable)
	{
		_elementsEnabled = enable;
		if(_panelBackground != null)
		{
			_panelBackground.enabled = enable;
		}

		if(_panelBackgroundTextures != null)
		{
			for (int i = 0; i < _panelBackgroundTextures.Length; i++)
			{
				if(_panelBackgroundTextures[i] == null) continue;
				_panelBackgroundTextures[i].enabled = enable;
			}
		}

		_leftNameLabel.enabled = enable;
		_rightNameLabel.enabled = enable;

		_leftDialogueLabel.enabled = enable;
		_rightDialogueLabel.enabled = enable;

		if(!enable)
		{
			hideContinueButton();
		}
		else
		{
			showContinueButton();
		}

    }
	#endregion

	#region private functions

	// Starts out transition
	void MoveCurrentDialogueOut()
	{
		// LEFT and RIGHT leave toward the matching anchor's x; any other direction keeps the
		// resting x.
		_outXPos = _currentEntry._outTransition == TransitionDirection.LEFT ? leftSideAnchor.localPosition.x : _currentEntry._outTransition == TransitionDirection.RIGHT ? rightSideAnchor.localPosition.x : _inXPos;

		// BOTTOM drops the panel by its own height, e.g. a height of 200 gives y -200; other
		// directions keep the resting y, so a side exit is purely horizontal.
		_outYPos = _currentEntry._outTransition == TransitionDirection.BOTTOM ? -_panelBackground.height : _inYPos;

		// The out-slide uses the settings of the entry being left, not of the next one.
		_transitionTimer = _currentEntry._outTransitionTime;

		_currentState = DialogueState.MOVING_OUT;
	}


	void OnDialogueMovedOut ()
	{
		// Dialogue has been hidden, move on
		if(_currentChain._chain.Length - 1 == _currentChainIndex)
		{
			// This is the last dialogue section, finish
			OnDialogueComplete();
		}
		else
		{
			ShowNextDialogue();
		}
	}

	void ShowNextDialogue ()
	{
		_currentChainIndex++;
		// No bounds check here; OnDialogueMovedOut only calls this when another page exists.
		SetDialogue(_currentChain._chain[_currentChainIndex]);
	}

	void SetDialogue(DialogueEntry nextEntry)
	{
		// A null entry changes nothing, not even the state or _currentEntry, though the index has
		// already advanced.
		if(nextEntry == null)
		{
			return;
		}

		if(_onStoryPageChanged != null)
		{
			_onStoryPageChanged(nextEntry);
		}

		_currentEntry = nextEntry;
		// A left image means left mode; otherwise the right side is used even when the right image
		// is also null.
		bool isLeftMode = (nextEntry._leftDialogueImage != null);
		_leftImageLabel.enabled = isLeftMode;
		_rightImageLabel.enabled = !isLeftMode;

		_leftNameLabel.enabled = isLeftMode;
		_rightNameLabel.enabled = !isLeftMode;

		_leftDialogueLabel.enabled = isLeftMode;
		_rightDialogueLabel.enabled = !isLeftMode;
            
		if(_flipBackgroundOnDirection && _panelBackground != null)
		{
			_panelBackground.flip = (isLeftMode) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
		}

		// Set Image
		if(nextEntry._leftDialogueImage != null)
		{
            DialogueManager.Instance.SetDialogueImage(ref _leftImageLabel, nextEntry._leftDialogueImage, atlasList);

            string leftName = DialogueManager.Instance.GetDialogueName(nextEntry._leftDialogueImage);
            _leftNameLabel.text = leftName;
		}
		if(nextEntry._rightDialogueImage != null)
		{

            DialogueManager.Instance.SetDialogueImage(ref _rightImageLabel, nextEntry._rightDialogueImage, atlasList);

            string rightName = DialogueManager.Instance.GetDialogueName(nextEntry._rightDialogueImage);
            _rightNameLabel.text = rightName;
		}

		// Set text on both labels, so no matter the side it displays
		string localisedString = LocalisationFacade.Instance.GetString(nextEntry._localisationId);
		// A missing or empty translation shows the raw localisation id instead.
		if(localisedString == null || localisedString == string.Empty)
		{
			_localisedStringToDisplay = nextEntry._localisationId;
		}
		else
		{
			_localisedStringToDisplay = localisedString;
		}

		// Both sides get the text; only the side enabled above is visible.
		_leftDialogueLabel.text = _localisedStringToDisplay;
		_rightDialogueLabel.text = _localisedStringToDisplay;

        // Setup where the dialogue will come in from and how fast it will move in
        _panelWiget.bottomAnchor.absolute = _adjustedY; 

		// NONE snaps to the resting point and goes straight to IN, with no animation in Update.
		if(nextEntry._inTransition == TransitionDirection.NONE)
		{
			movePanelHorizontally(_inXPos);
			movePanelVertically(_inYPos);
			_currentState = DialogueState.IN;
		}
		else
		{
			// Uses the same direction rules as the out-slide, but places the panel at the
			// off-screen point now, so it slides in from there on the next Update.
			_outXPos = nextEntry._inTransition == TransitionDirection.LEFT ? leftSideAnchor.localPosition.x : nextEntry._inTransition == TransitionDirection.RIGHT ? rightSideAnchor.localPosition.x : _inXPos;
			_outYPos = nextEntry._inTransition == TransitionDirection.BOTTOM ? -_panelBackground.height : _inYPos;
			_transitionTimer = nextEntry._inTransitionTime;
			movePanelHorizontally(_outXPos);
			movePanelVertically(_outYPos);
			_currentState = DialogueState.MOVING_IN;
		}
        
            
	}

	/// <summary>
	/// Only x changes; y and z are kept. movePanelVertically does the same for y.
	/// </summary>
	void movePanelHorizontally(float newXPos)
	{
		Vector3 cachedPos = panelMovableElement.transform.localPosition;
		cachedPos.x = newXPos;
		panelMovableElement.localPosition = cachedPos;
	}

	void movePanelVertically(float newYPos)
	{
		Vector3 cachedPos = panelMovableElement.transform.localPosition;
		cachedPos.y = newYPos;
		panelMovableElement.localPosition = cachedPos;
	}

	#endregion

	#region event handler functions

    
	#endregion

	#region utility and managing functions

	#endregion

}
