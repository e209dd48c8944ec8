using UnityEngine;

public class MowerCamera : SimpleOffsetCam
{
    private const float MAX_TARGETPOS_DIFF_SQRD     = 2.25f;
    private const float MAX_TARGETPOS_DIFF_SQRD_INV = 1f / MAX_TARGETPOS_DIFF_SQRD;
    /// <summary>
    /// Squared distance of 8.5 units; the inverse turns a squared camera-to-want distance into a
    /// 0..1 fraction without a division each frame.
    /// </summary>
    private const float MAX_CAMERAPOS_DIFF_SQRD     = 8.5f * 8.5f;
    private const float MAX_CAMERAPOS_DIFF_SQRD_INV = 1f / MAX_CAMERAPOS_DIFF_SQRD;
    /// <summary>
    /// Angle in degrees between the flattened camera and mower forwards; at or above it rotation
    /// runs at full speed, and the inverse maps smaller angles onto a 0..1 multiplier.
    /// </summary>
    private const float MAX_CAM_MOWER_ANGLE         = 60f;
    private const float MAX_CAM_MOWER_ANGLE_INV     = 1f / MAX_CAM_MOWER_ANGLE;

    private int     _frameLastTargetSmoothMaths;
    /// <summary>
    /// Frame stamp and cache that let _pCameraPosSmooth do its maths at most once per frame however
    /// often it is read.
    /// </summary>
    private int     _frameLastCameraSmoothMaths;
    
    private float   _targetPosSmoothCache;
    private float   _cameraPosSmoothCache;

    /// <summary>
    /// Reusable scratch vectors holding the forwards with height removed, so only heading
    /// differences count.
    /// </summary>
    private Vector3 _dirMowerFrwrdFlat;
    private Vector3 _dirCameraFrwrdFlat;

    // ======================================
    // EVALUATED PROPERTIES
    // ======================================
    
    private float   _pMaxCamRotSpeed
    {
        // Effective turn rate in degrees per second, for example 90 * 0.5 = 45 when the mower
        // heads 30 degrees off the camera.
        get { return _maxCameraRotSpeed * _rotSpeedMultiplier; }
    }

    // If the camera is blending to a want position and we are using camera damping, scale the camera smoothing down as we approach the want position.
    protected override float _pCameraPosSmooth
    {
        get
        {
            if (Time.frameCount == _frameLastCameraSmoothMaths)
            {
                // Early out if we've already evaluated the custom damping this frame
                return _cameraPosSmoothCache;
            }

            // Update the frame so we can early out next call.
            _frameLastCameraSmoothMaths = Time.frameCount;

            if (!_isUseWantCameraPos || !_useCameraDamping)
            {
                _cameraPosSmoothCache = base._pCameraPosSmooth;
            }
            else
            {
                // Squared distance avoids a square root and is compared against the squared limit
                // directly.
                float sqrDiff = (CameraPosition - _wantCameraPos).sqrMagnitude;

                if (sqrDiff >= MAX_CAMERAPOS_DIFF_SQRD)
                {
                    // At or beyond 8.5 units the full configured smoothing is used.
                    _cameraPosSmoothCache = _cameraPosSmooth;
                }
                else
                {
                    // Closer in, smoothing falls with squared distance: at 4.25 units sqrDiff is
                    // 18.0625, and 18.0625 / 72.25 gives a quarter of the smoothing.
                    _cameraPosSmoothCache = _cameraPosSmooth * (sqrDiff * MAX_CAMERAPOS_DIFF_SQRD_INV);
                }
            }

            return _cameraPosSmoothCache;
        }
    }

    // ======================================
    // CAM PARAM PROPERTIES
    // ======================================
    
    public float _maxCameraRotSpeed = 90f;
    public bool _useCameraDamping = true;

    // ======================================
    // PRIVATE FIELDS
    // ======================================
    
    private float _rotSpeedMultiplier = 1f;

    // ======================================
    // BEHAVIOUR METHODS
    // ======================================
    
    void OnDestroy()
    {
        // The target is a separate GameObject, so it must be removed explicitly when the camera
        // goes.
        DestroyTarget();
    }

    // ======================================
    // SIMPLE OFFSET CAM METHODS
    // ======================================

    protected override void OnAwake()
    {
        base.OnAwake();

        CreateTarget();
    }

    protected override void OnUpdate(float dt)
    {
        base.OnUpdate(dt);

        // Must run before UpdateTarget, which reads the multiplier through _pMaxCamRotSpeed.
        UpdateRotationSpeedMultiplier();

        UpdateTarget(dt);
    }

    // ======================================
    // PUBLIC METHODS
    // ======================================

    public void CreateTarget()
    {
        // Removes any previous target so repeated calls leave only one.
        DestroyTarget();

        _targetObject = new GameObject("MowerCameraTarget");
    }

    // ======================================
    // PRIVATE METHODS
    // ======================================

    private void DestroyTarget()
    {
        if(_targetObject != null)
        {
            Destroy(_targetObject);
            // Clearing the field lets the null checks in UpdateTarget and OnSnapToTarget see the
            // target as gone straight away.
            _targetObject = null;
        }
    }
    
    // Automatically adapt camera target rotation speed based on how aligned mower forward is with the camera forward (to make following easier)
    private void UpdateRotationSpeedMultiplier()
    {
        // Reset first so every early return leaves full rotation speed.
        _rotSpeedMultiplier = 1f;

        // Keep full rotation speed if camera damping is not enabled
        if (!_useCameraDamping)
            return;

        if (Facades<MowerFacade>.Instance == null)
            return;

        _dirMowerFrwrdFlat  = Facades<MowerFacade>.Instance._pMowerForward;
        _dirMowerFrwrdFlat.y = 0f;
        _dirMowerFrwrdFlat.Normalize();

        _dirCameraFrwrdFlat = transform.forward;
        _dirCameraFrwrdFlat.y = 0f;
        _dirCameraFrwrdFlat.Normalize();

        float angle = Vector3.Angle(_dirCameraFrwrdFlat, _dirMowerFrwrdFlat);
        // Example: 30 degrees gives 0.5; perfectly aligned gives 0, so the target stops turning
        // when the camera already looks along the mower.
        if(angle < MAX_CAM_MOWER_ANGLE)
        {
            _rotSpeedMultiplier = angle * MAX_CAM_MOWER_ANGLE_INV;
        }
    }

    private void UpdateTarget(float dt)
    {
        if(_targetObject == null)
        {
            // Recreates the target if something else destroyed it.
            CreateTarget();
        }

        GameObject target = _targetObject;

        if (target != null && Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pIsMowerCreated)
        {
            Vector3 mowerPos    = Facades<MowerFacade>.Instance._pMowerPosition;
            // Height comes from the ground rather than the mower, keeping the target on the ground
            // surface.
            mowerPos.y          = Facades<MowerFacade>.Instance._pMowerGroundHeight;

            target.transform.position = mowerPos;

            // Using the ground normal as up tilts the target with slopes.
            Quaternion wantRot  = Quaternion.LookRotation(Facades<MowerFacade>.Instance._pMowerForward, Facades<MowerFacade>.Instance._pMowerGroundPlane.normal);
            float rotDelta      = _pMaxCamRotSpeed * dt;
            // RotateTowards caps each frame's turn at rotDelta degrees, for example 90 * 0.5 *
            // 0.02 s = 0.9 degrees.
            target.transform.rotation = Quaternion.RotateTowards(target.transform.rotation, wantRot, rotDelta);
        }
    }

    protected override void OnSnapToTarget()
    {
        if(_targetObject == null)
        {
            CreateTarget();
        }

        GameObject target = _targetObject;

        if (target != null && Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pIsMowerCreated)
        {
            Vector3 mowerPos    = Facades<MowerFacade>.Instance._pMowerPosition;
            mowerPos.y          = Facades<MowerFacade>.Instance._pMowerGroundHeight;

            target.transform.position = mowerPos;

            Quaternion wantRot  = Quaternion.LookRotation(Facades<MowerFacade>.Instance._pMowerForward, Facades<MowerFacade>.Instance._pMowerGroundPlane.normal);
            // Unlike UpdateTarget, the rotation is applied at once with no rate limit.
            target.transform.rotation = wantRot;
        }

        // The target is placed before base.OnSnapToTarget runs, so anything the base snap reads
        // from it already matches the mower.
        base.OnSnapToTarget();
    }
}
