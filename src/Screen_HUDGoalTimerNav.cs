/*
 * Shows a HUD strip for the current mission goal: an icon, a countdown timer and an arrow pointing
 * toward the goal on screen. Each LateUpdate picks a target goal from the active MissionSession
 * and derives a display mode from it, or from _forceMode. It then formats the timer. FixedUpdate
 * separately springs the arrow's rotation toward the goal's screen bearing. _mode and _targetGoal
 * are shared by both paths, and only a mode change, or a forced reset, re-runs visibility and
 * layout.
 */
using System;
using UnityEngine;

/// <summary>
/// Display goal timer and arrow nav UI.
/// </summary>
public class Screen_HUDGoalTimerNav : MonoBehaviour 
{
	private const string LOG_TAG = "[Screen_HUDGoalTimerNav] ";
	
	// Widgets.
	public UIWidget _background;
	public UISprite _icon;
	public UILabel _timer;
	public UISprite _arrow;
	
	public float _arrowOffsetAngle;
	/// <summary>
	/// Stiffness and damping for the arrow rotation, passed to MathHelper.StepSpring;
	/// _arrowAngleSpeed carries its velocity between fixed steps.
	/// </summary>
	public float _arrowSpring;
	public float _arrowDamping;
	
	public UIWidget _iconBox;
	public UIWidget _timerBox;
	public UIWidget _arrowBox;
	public UIWidget _boxParent;
	
	public float _boxSpacing; // Space between boxes.
	public float _boxBorder;  // Space between end of boxes and edge of background.
	
	public enum EMode
	{
		OFF,
		TIMER_ONLY,
		ARROW_ONLY,
		TIMER_ARROW,
	}
	
	// State.
	private EMode _mode = EMode.OFF;
	private MissionGoal _targetGoal;
	
	// Numbers.
	private float _arrowAngleSpeed;
	
	// Design testing:
	public bool _isForceMode;
	/// <summary>
	/// When _isForceMode is set, this mode replaces the one derived from the goal.
	/// </summary>
	public EMode _forceMode;
	
	
	void Start()
	{
		Reset();
	}
	
	
	void FixedUpdate()
	{
		// The arrow animation steps at the fixed rate using Time.fixedDeltaTime.
		UpdateArrow(Time.fixedDeltaTime);
	}
	
	
	void LateUpdate()
	{
		// Order matters: the mode is derived from the goal just chosen, and the timer checks that
		// mode.
		RefreshTargetGoal();
		RefreshMode();
		UpdateTimer();
	}
	
	
	public void OnMissionFinalized()
	{
		Reset();
	}
	
	
	private void Reset()
	{
		_targetGoal = null;
		// Forced so the layout is applied even though _mode already starts as OFF.
		SetMode(EMode.OFF, true);
		// Clears the spring velocity so a new goal's arrow doesn't inherit old motion.
		_arrowAngleSpeed = 0f;
	}
	
	
	private void RefreshTargetGoal()
	{
		// Pick the first goal that wants navigation or has an active timer.
		
		// Bail if nothing to do.
		if (MissionManager._pInstance == null)
		{
			return;
		}
		
		// Find a goal...
		MissionSession activeSession = MissionManager._pInstance._pCurrentSession;
		if (activeSession == null)
		{
			return;
		}
		
		MissionGoal firstGoal = null;
		// Visits goals and keeps the first eligible one; later matches are ignored. If none is
		// eligible, null is set, which turns the strip off.
		activeSession.ForEachGoal((MissionGoal goal)=>
		{
			// Retired & unattemptable goals are ineligable.
			if (goal._pIsAchieved)
			{
				return;
			}
			else if (!goal._pIsAchievable)
			{
				return;
			}
			else if (!goal._pIsAttemptable)
			{
				return;
			}
			
			if (goal._pIsWantNavigation || (goal._pIsTimedGoal && goal._pIsActive))
			{
				if (firstGoal == null)
				{
					firstGoal = goal;
				}
			}
		}, false);

		SetTargetGoal(firstGoal);
	}
	
	
	private void SetTargetGoal(MissionGoal newTargetGoal)
	{
		// Returning for the same goal means the icon sprite is reassigned only when the goal
		// changes.
		if (_targetGoal == newTargetGoal)
		{
			return;
		}
		
		_targetGoal = newTargetGoal;
		
		// Update the icon.
		if (_icon != null)
		{
			_icon.spriteName = _targetGoal != null ? _targetGoal._pGuiIconName : string.Empty;
		}
	}
	
	
	private EMode GetTargetGoalMode()
	{
		if (_targetGoal == null)
		{
			return EMode.OFF;
		}
		
		// A timed goal shows its timer only while active; an inactive timed goal that doesn't want
		// navigation gives OFF.
		bool timerWanted = _targetGoal._pIsActive && _targetGoal._pIsTimedGoal;
		bool navigationWanted = _targetGoal._pIsWantNavigation;
		
		if (timerWanted && navigationWanted)
		{
			return EMode.TIMER_ARROW;
		}
		
		if (timerWanted)
		{
			return EMode.TIMER_ONLY;
		}
		
		if (navigationWanted)
		{
			return EMode.ARROW_ONLY;
		}
		
		return EMode.OFF;
	}
	
	
	private void RefreshMode()
	{
		// Mode arbitration.
		EMode wantedMode = _isForceMode ? _forceMode : GetTargetGoalMode();
		
		// Apply.
		SetMode(wantedMode, false);
	}
	
	
	private void SetMode(EMode newMode, bool isForce)
	{
		// Only a real mode change re-runs the layout, unless the call is forced.
		if (_mode == newMode && !isForce)
		{
			return;
		}
		
		_mode = newMode;
		
		RefreshLayout();
	}
	
	
	private void RefreshLayout()
	{
		// All visibility & anchoring.
		switch (_mode)
		{
		case EMode.OFF:
		{
			SetElementsEnabled(false, false, false, false);
		} break;
		
		case EMode.TIMER_ONLY:
		{
			SetElementsEnabled(true, true, true, false);
		} break;
		
		case EMode.ARROW_ONLY:
		{
			SetElementsEnabled(false, false, false, true);
		} break;
		
		case EMode.TIMER_ARROW:
		{
			SetElementsEnabled(true, true, true, true);
		} break;
		}

		// RefreshLayout2 reads activeSelf, so it must run after SetElementsEnabled has toggled the
		// widgets.
		RefreshLayout2();
	}
	
	
	private void SetElementsEnabled(bool enableBg, bool enableIcon, bool enableTimer, bool enableArrow)
	{
		Action<UIWidget, bool> setEnabled = (w, v)=>
		{
			if (w == null)
			{
				return;
			}
			w.gameObject.SetActive(v);
		};
		
		setEnabled(_background, enableBg);
		setEnabled(_icon, enableIcon);
		setEnabled(_timer, enableTimer);
		setEnabled(_arrow, enableArrow);
	}
	
	
	private void UpdateTimer()
	{
		// If we're showing the timer...
		if (_mode != EMode.TIMER_ARROW && _mode != EMode.TIMER_ONLY)
		{
			return;
		}
		
		if (_targetGoal == null)
		{
			return;
		}
		
		if (_timer == null)
		{
			return;
		}

		// Format the time properly.
		// Will be ticking while just paused, which is a bit confusing.
		int minutes = (int)(_targetGoal._pGoalTimer / 60);
		int seconds = (int)(_targetGoal._pGoalTimer % 60);

		_timer.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
	}
	
	
	private void UpdateArrow(float dt)
	{
		// If we're showing the arrow...
		if (_mode != EMode.TIMER_ARROW && _mode != EMode.ARROW_ONLY)
		{
			return;
		}
		
		if (_targetGoal == null)
		{
			return;
		}
		
		if (_arrow == null)
		{
			return;
		}
			
			// Where is the goal?
			Vector3 targetPos = Vector3.zero;
			// A goal with no navigation position leaves the arrow at its last angle.
			if (!_targetGoal.GetNavigationPos(out targetPos))
			{
				return;
			}
			if (Facades.Instance.Get<MowerFacade>() == null)
			{
				return;
			}
			if (Facades.Instance.Get<MowerFacade>()._pUnityCamera == null)
			{
				return;
			}
			targetPos = Facades.Instance.Get<MowerFacade>()._pUnityCamera.WorldToScreenPoint(targetPos);

			// If behind camera, project onto edge of screen, pointing towards it.
			Vector3 screenTopLeft = Vector3.zero;
			Vector3 screenBotRight = Vector3.zero;
			screenBotRight.x = Screen.width;
			screenBotRight.y = Screen.height;
			// WorldToScreenPoint gives a negative z for points behind the camera, with x and y
			// mirrored. Each coordinate is moved to the screen edge opposite its side of centre,
			// so on 1920x1080 the point (300, 800) becomes (1920, 0). A coordinate exactly at
			// centre stays as it is.
			if (targetPos.z < 0f)
			{
				Vector3 centre = 0.5f * (screenTopLeft + screenBotRight);
				
				if (targetPos.x < centre.x) 
					targetPos.x = screenBotRight.x;
				else if (targetPos.x > centre.x) 
					targetPos.x = screenTopLeft.x;
				
				if (targetPos.y < centre.y) 
					targetPos.y = screenBotRight.y;
				else if (targetPos.y > centre.y) 
					targetPos.y = screenTopLeft.y;

				targetPos.z = 0f;
			}
			
			// Get position of mower to determine distance and bearing.
			Vector3 srcPos = Facades.Instance.Get<MowerFacade>()._pUnityCamera.WorldToScreenPoint(Facades.Instance.Get<MowerFacade>()._pMowerPosition);
			
			// Calculate target angle.
			Vector3 delta = targetPos - srcPos;
			Vector3 oldEulers = _arrow.transform.eulerAngles;

			// Atan2(x, y) is 0 for a target straight above the mower and 90 for one to its right.
			// Negating it gives the z rotation toward the target, and _arrowOffsetAngle is added
			// on top.
			float targetAngle = _arrowOffsetAngle - Mathf.Atan2(delta.x, delta.y) * Mathf.Rad2Deg;
			float angle = oldEulers.z - targetAngle;
			// Wraps the current-minus-target difference into the range -180 to 180 so the arrow
			// turns the short way; a current 350 and a target 10 give 340, which wraps to -20.
			for (; angle < -180f; angle += 360f) {}
			for (; angle >  180f; angle -= 360f) {}
			
			// Animate towards it.
			MathHelper.StepSpring(ref angle, ref _arrowAngleSpeed, _arrowSpring, _arrowDamping, 0f, 1f, dt);
			
			// Apply.
			Vector3 newEulers = oldEulers;
			newEulers.z = targetAngle + angle;
			_arrow.transform.eulerAngles = newEulers;
	}
	
	
	private void RefreshLayout2()
	{
		// Sort out local positions to keep all elements in a nice row.

		// First determine total length.
		float boxesWidth = 0f;
		
		float iconW  = 0f;
		float timerW = 0f;
		float arrowW = 0f;
		
		if (_iconBox != null && _icon != null &&  _icon.gameObject.activeSelf)
		{
			iconW = _iconBox.width;
			
			boxesWidth += iconW + _boxSpacing;
		}
		
		if (_timerBox != null && _timer != null &&  _timer.gameObject.activeSelf)
		{
			timerW = _timerBox.width;
			
			boxesWidth += timerW + _boxSpacing;
		}
		
		if (_arrowBox != null && _arrow != null && _arrow.gameObject.activeSelf)
		{
			arrowW = _arrowBox.width;
			
			boxesWidth += arrowW + _boxSpacing;
		}
		
		// Removes the spacing added after the last visible box.
		if (boxesWidth > 0f)
		{
			boxesWidth -= _boxSpacing;
		}
		
		// Set box positions.
		float x = -0.5f * boxesWidth;
		
		if (iconW > 0f)
		{
			Vector3 oldPos = _iconBox.transform.localPosition;
			oldPos.x = x;
			_iconBox.transform.localPosition = oldPos;
			
			x += iconW + _boxSpacing;
		}
		
		if (timerW > 0f)
		{
			Vector3 oldPos = _timerBox.transform.localPosition;
			oldPos.x = x;
			_timerBox.transform.localPosition = oldPos;
			
			x += timerW + _boxSpacing;
		}
		
		if (arrowW > 0f)
		{
			Vector3 oldPos = _arrowBox.transform.localPosition;
			oldPos.x = x;
			_arrowBox.transform.localPosition = oldPos;
			
			x += arrowW + _boxSpacing;
		}

		
		// Keep the background the right shape.
		if (_background != null)
		{
			// The background spans the row plus _boxBorder on each side, truncated to an int.
			_background.width = (int)(boxesWidth + 2f*_boxBorder);
		}
	}
}
