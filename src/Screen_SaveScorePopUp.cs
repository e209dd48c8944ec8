/*
 * Prompts the player for a name to save a score under, and is shown only through ManualShow, which
 * needs a registered instance that is not already showing. Setup fills the score label and the
 * name input and adds the caller's callback. Submitting reads the input and ignores an empty name.
 * Otherwise it sends the score through WebDemo.SaveScore, runs and clears the callbacks, and exits
 * a manual show.
 */
using UnityEngine;
using System;
using MirevexEngine;

public class Screen_SaveScorePopUp : ProjectScreenBase
{
    #region Constants
    private const string            LOG_TAG = "[Screen_SaveScorePopUp] ";
    #endregion

    // --- Static (privates) ---
    #region Static (private) members

    static private Singleton<Screen_SaveScorePopUp> _singleton = new Singleton<Screen_SaveScorePopUp>();
    #endregion

    // --- Public members ---
    #region Public members
    public UILabel  _scoreLabel;
    public UIInput  _nameInput;
    #endregion

    // --- Private members ---
    #region Private members

    private int     _score;
    private string  _name;
    private Action  _onSubmit;
    #endregion
    
    // --- Public static methods ---
    #region Public static methods

    static public void ManualShow( int score, string name, Action onSubmit )
    {
        // A call made while the popup is already showing is ignored, so its score, name and
        // callback are not applied.
        if ((_singleton._pExists) &&
            (!_singleton._pInstance._pIsShowing) &&
            (Facades<ScreenFacade>.Instance != null))
        {
            _singleton._pInstance.Setup( score, name, onSubmit );
            Facades<ScreenFacade>.Instance.ManualShowScreen( _singleton._pInstance );
        }
    }

    #endregion

    // --- Public methods ---
    #region Public methods

    public void OnSubmitPressed()
    {
        // Grab text from name input
        if (_nameInput != null)
        {
            _name = _nameInput.value;
        }

        // Validate
        if (String.IsNullOrEmpty( _name ))
        {
            // With an empty name the popup stays open and nothing is submitted.
            return;
        }

        OnSubmit();
    }
	
    #endregion

    // --- Privates methods ---
    #region Private methods

    protected override void OnRegisterScreen ()
    {
        base.OnRegisterScreen();

        _singleton.Set( this );
    }

    private void Setup( int score, string name, Action onSubmit )
    {
        _score = score;
        _name = name;
        // Callbacks accumulate with +=, so each one added since the last submit fires on the next
        // submit.
        _onSubmit += onSubmit;

        // Send to UI
        if (_scoreLabel != null)
        {
            _scoreLabel.text = score.ToString();
        }
        if (_nameInput != null)
        {
            _nameInput.value = name;
        }
    }

    private void OnSubmit()
    {
        // Submit
        WebDemo.SaveScore( _score, _name );

        // Callback if specified
        if (_onSubmit != null)
        {
            _onSubmit.Invoke();
            // Clearing after the invoke means each added callback fires at most once.
            _onSubmit = null;
        }

        // Exit screen
        if (_pIsManualShow)
        {
            Facades<ScreenFacade>.Instance.ManualExitScreen( this );
        }
    }

    #endregion
}
