/*
 * Each frame, after all Update calls, reads the mower's steering and forward speed from the shared
 * MowerFacade and turns them into three animator booleans: steer left, steer right and moving
 * forward. Thresholds come from the inspector fields.
 */
using UnityEngine;

/* 
 * A class to drive the mower's animator from its steering and forward speed
 */
public class MowerDriver : MonoBehaviour
{
    private const string LOG_TAG = "[MowerDriver] "; // Log tag for debugging

    public Animator _animator;
    public string _steerLeftAnimParam;
    public string _steerRightAnimParam;
    /// <summary>
    /// Steering strictly between minus and plus this value leaves both steer flags false.
    /// </summary>
    public float _minSteerAnimValue;

    public string _forwardAnimParam;
    public float _minForwardAnimSpeedMph;
    private float _pMinForwardAnimSpeed
    {
        get
        {
            // Converts the mph threshold so it can be compared with the facade's velocity.
            return _minForwardAnimSpeedMph * MowerConstants.MPH_TO_METERS_PER_SEC;
        }
    }

    private float _lastMowerSpeed = 0.0f;

    private void LateUpdate()
    {
        float deltaTime = Time.deltaTime;
        UpdateAnimation(deltaTime);
    }

    private void UpdateAnimation(float dt)
    {
        if (_animator == null)
        {
            return;
        }
        float mowerSteering = 0.0f;
        float mowerSpeed = 0.0f;
        // With no facade, steering and speed stay zero, so both steer flags are false.
        if (Facades<MowerFacade>.Instance != null)
        {
            mowerSteering = Facades<MowerFacade>.Instance._pMowerSteering;
            // The dot product gives velocity along the forward direction, so reversing gives a
            // negative speed and clears the forward flag.
            mowerSpeed = Vector3.Dot(Facades<MowerFacade>.Instance._pMowerVelocity, Facades<MowerFacade>.Instance._pMowerForward);
        }
        _animator.SetBool(_steerLeftAnimParam, mowerSteering <= -_minSteerAnimValue);
        _animator.SetBool(_steerRightAnimParam, mowerSteering >= _minSteerAnimValue);
        _animator.SetBool(_forwardAnimParam, mowerSpeed >= _pMinForwardAnimSpeed);
        _lastMowerSpeed = mowerSpeed;
    }
}
