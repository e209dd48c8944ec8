/*
 * Shows queued HUD messages one at a time through a state machine: waiting, tweening in, held on
 * screen for _onScreenTime, tweening out, then waiting again. Messages are pulled from an
 * IMessageProvider. OnNewMessage starts a message only when idle, and finishing the out tween
 * pulls the next, so messages that arrive during a display wait their turn.
 */
using UnityEngine;

public class Screen_HUDMessage : MonoBehaviour
{
    public UILabel _messageTextLabel;
    public UIWidget _messageWidget;

    public int _tweenInGroup;
    public int _tweenOutGroup;

	public float _onScreenTime;

	private EMessageState _currentState = EMessageState.WAITING_FOR_MESSAGE;
    private float _stateTimer;
    private IMessageProvider _messageProvider;

	// Tidyness
	public IMessageProvider _pMessageProvider
	{
		set { _messageProvider = value; }
	}

	private void Update()
	{
		if (_stateTimer > 0f)
		{
			// Counts down with RealTime.deltaTime rather than Time.deltaTime.
			_stateTimer -= RealTime.deltaTime;
		}
		
		switch (_currentState)
		{
		case EMessageState.IN:
		{
			// Only the IN state is timed; the moving states advance when their tween finishes.
			if (_stateTimer <= 0f)
			{
                _currentState = EMessageState.MOVING_OUT;
                Screen_HUD.TriggerTween(_messageWidget, _tweenOutGroup, OnTweenFinished);
            }
		} break;
		}
	}

	public void OnShowScreen(IMessageProvider messageProvider)
	{
		_messageProvider = messageProvider;

        if (_messageTextLabel != null)
        {
            _messageTextLabel.text = string.Empty;
        }

        // Resets to waiting without tweening out whatever was showing.
        _currentState = EMessageState.WAITING_FOR_MESSAGE;
    }


	public void OnNewMessage()
	{
		if (_currentState == EMessageState.WAITING_FOR_MESSAGE)
		{
			ShowMessage();
		}
	}


    void ShowMessage()
    {
		if (_messageProvider == null)
		{
			return;
		}

        string message = _messageProvider._pNextMessage;
		// A null message leaves the state at waiting until the next OnNewMessage.
		if (message == null)
		{
			return;
		}

        if (_messageTextLabel != null)
        {
            _messageTextLabel.text = message;
        }

        _currentState = EMessageState.MOVING_IN;
        Screen_HUD.TriggerTween(_messageWidget, _tweenInGroup, OnTweenFinished);

        if (_messageProvider != null)
        {
            // The provider is told after the in tween starts, so it can move past this message.
            _messageProvider.OnMessageShown();
        }
    }


    void OnMessageTweenedIn()
    {
        _currentState = EMessageState.IN;
        _stateTimer = _onScreenTime;
    }


    void OnMessageTweenedOut()
    {
        _currentState = EMessageState.WAITING_FOR_MESSAGE;
        // Pulls the next message at once, which chains queued messages.
        ShowMessage();
    }


    private void OnTweenFinished()
    {
        // The current state tells which tween has just finished.
        switch (_currentState)
        {
            case EMessageState.MOVING_IN:
                {
                    OnMessageTweenedIn();
                }
                break;

            case EMessageState.MOVING_OUT:
                {
                    OnMessageTweenedOut();
                }
                break;
        }
    }


	public interface IMessageProvider
	{
		string _pNextMessage { get; }
		void OnMessageShown();
	}
}
