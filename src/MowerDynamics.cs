using MirevexPhysics;
using UnityEngine;

/// <summary>
/// The mower vehicle physics (on the base prefab): drive, steering, slip, ground and walls, tuned
/// by the dynamics group of MowerConfig. Its body collider is owned by this component.
/// </summary>
public class MowerDynamics : MonoBehaviour, Collider2d.IOwner
{
	private const float MPH = MowerConstants.MPH_TO_METERS_PER_SEC;
	// Share of a contact's overlap taken out per pass: the sliver left keeps a resting contact going.
	private const float PUSH_OUT_FRACTION = 0.8f;

	private static bool _isFlickEnabled;

	/// <summary>
	/// Static, so it holds for every mower and persists while no mower exists.
	/// </summary>
	public static bool _pIsFlickEnabled
	{
		get { return _isFlickEnabled; }
		set { _isFlickEnabled = value; }
	}

	// Prefab values (the config has no keys for them; WriteConfig hands them to it).
	public float _mass;
	public float _wheelBase;
	public float _steerFullLockTime;
	public float _colliderRadius;

	// Tuning values that callers change in place (level scaling, boosts); they must stay fields.
	public float _maxSpeedMph;
	/// <summary>
	/// [0] speed (mph), [1] time (s).
	/// </summary>
	public Vector2 _accelFromStopSpeedTimeSample;
	/// <summary>
	/// [0] speed (mph), [1] turn radius (m).
	/// </summary>
	public Vector2 _turnSpeedRadiusSample;

	// The rest of the dynamics config group: speeds in mph, samples [0] speed (mph), [1] time (s).
	private float _maxReverseSpeedMph;
	private Vector2 _brakeToStopSpeedTimeSample;
	private Vector2 _coastToStopSpeedTimeSample;
	private float _forwardReverseDelayTime;
	private float _minTurnRadius;
	private Vector2 _turnAccelSpeedTimeSample;
	private Vector2 _turnDecelSpeedTimeSample;
	private float _brakeTurnExtra;
	private float _frictionScale;
	private float _startSlipSpeed;
	private float _stopSlipSpeed;
	private float _tailBumpImpulseScale;
	private readonly RollingParticle.WallCollisionParams _wallCollisionParams = new RollingParticle.WallCollisionParams();

	private bool _isAutoDriveEnabled;
	private bool _isForceHandbrake;
	private bool _isInputEnabled;

	private RigidBody3d _body;
	private Collider2d _collider;
	private MowerActor _actor;
	private MowerTail _tail;
	private Vector3 _initPos;
	private Quaternion _initRot;
	private float _yaw;
	private float _yawSpeed;
	private float _throttle;
	private float _steering;
	private float _wheelSpeed;
	private float _driveDirection;
	private float _reverseDelayTimer;
	private bool _isBraking;
	private bool _isSlipping;
	private float _groundHeight;
	private GardenMaterialId _groundMaterial;

	public bool IsAutoDriveEnabled
	{
		get { return _isAutoDriveEnabled; }
		set { _isAutoDriveEnabled = value; }
	}

	public bool _pIsForceHandbrake
	{
		get { return _isForceHandbrake; }
		set { _isForceHandbrake = value; }
	}

	/// <summary>
	/// The player's input drives the mower only while gameplay is active (set by MowerActor).
	/// </summary>
	public bool _pIsInputEnabled
	{
		set { _isInputEnabled = value; }
	}

	public RigidBody3d _pRigidBody3d { get { return _body; } }
	public Vector3 _pPosition { get { return _body.Position; } }
	public Vector3 _pVelocity { get { return _body.Velocity; } }
	public Vector3 _pForward { get { return transform.forward; } }
	public Vector3 _pUpAxis { get { return transform.up; } }
	public float _pFlatSpeed { get { return new Vector3(_body.Velocity.x, 0f, _body.Velocity.z).magnitude; } }
	/// <summary>
	/// Signed speed of the wheels along the mower (m/s).
	/// </summary>
	public float _pWheelSpeed { get { return _wheelSpeed; } }
	public bool _pIsSlipping { get { return _isSlipping; } }
	public float _pGroundHeight { get { return _groundHeight; } }
	public Plane _pGroundPlane { get { return new Plane(Vector3.up, new Vector3(0f, _groundHeight, 0f)); } }
	public GardenMaterialId _pGroundMaterial { get { return _groundMaterial; } }
	public float Mass { get { return _mass; } }
	/// <summary>
	/// The body's length: its collision circle's diameter.
	/// </summary>
	public float Length { get { return 2f * _colliderRadius; } }
	/// <summary>
	/// Top speed in m/s, following _maxSpeedMph.
	/// </summary>
	public float MaxSpeed { get { return _maxSpeedMph * MPH; } }
	public bool _pIsTryingToGoForward { get { return _throttle > 0f; } }
	public bool _pIsTryingToReverse { get { return _throttle < 0f; } }
	public float _pSteeringValue { get { return _steering; } }
	/// <summary>
	/// Steering angle of the wheels, in radians.
	/// </summary>
	public float _pSteeringAngle { get { return _steering * Mathf.Atan2(_wheelBase, TurnRadius(Mathf.Abs(_wheelSpeed))); } }
	public float _pColliderRadius { get { return _colliderRadius; } }

	private void Awake()
	{
		_body = new RigidBody3d();
		_body.SetSphereMass(_mass, _colliderRadius);
		_collider = new Collider2d(this);
		_collider.Initialise(ColliderShape.Sphere, Vector2.zero, new Vector2(_colliderRadius, _colliderRadius), false);
		_actor = GetComponent<MowerActor>();
		_tail = GetComponent<MowerTail>();
		_initPos = transform.position;
		_initRot = transform.rotation;
		Reset();
	}

	private void Start()
	{
		GardenInfo.Instance.AddCollider(_collider);
	}

	private void OnDestroy()
	{
		if (GardenInfo.Exists)
		{
			GardenInfo.Instance.RemoveCollider(_collider);
		}
	}

	private void FixedUpdate()
	{
		// Once the level has unloaded (before the facade destroys the mower) there is no ground, and
		// reading GardenInfo.Instance would make an empty garden.
		if (!GardenInfo.Exists)
		{
			return;
		}

		float dt = Time.fixedDeltaTime;
		float steer = 0f;
		_throttle = 0f;
		if (_isInputEnabled)
		{
			_throttle = _isAutoDriveEnabled ? 1f : Input.GetAxis("Vertical");
			steer = Input.GetAxis("Horizontal");
		}
		_steering = Mathf.MoveTowards(_steering, steer, dt / _steerFullLockTime);

		Vector3 forward = transform.forward;
		Vector3 right = transform.right;
		float speed = Vector3.Dot(_body.Velocity, forward);
		float sideSpeed = Vector3.Dot(_body.Velocity, right);

		speed = UpdateDriveSpeed(speed, dt);
		sideSpeed = UpdateSideSpeed(sideSpeed, dt);
		UpdateYawSpeed(speed, dt);

		_wheelSpeed = speed;
		_body.Velocity = speed * forward + sideSpeed * right;
		_body.AngularVelocity = _yawSpeed * Vector3.up;
		_yaw += _yawSpeed * Mathf.Rad2Deg * dt;
		SetPose(_body.Position + _body.Velocity * dt, _yaw);
	}

	/// <summary>
	/// Speed along the mower: braking against the motion (or with the handbrake), coasting without
	/// throttle, else towards the throttle's share of the top (or reverse) speed. Driving off the
	/// other way from a stop waits the forward/reverse delay.
	/// </summary>
	private float UpdateDriveSpeed(float speed, float dt)
	{
		_isBraking = _isForceHandbrake || _throttle * speed < 0f;
		if (_isBraking)
		{
			return Mathf.MoveTowards(speed, 0f, SampleAccel(_brakeToStopSpeedTimeSample) * dt);
		}
		if (_throttle == 0f)
		{
			return Mathf.MoveTowards(speed, 0f, SampleAccel(_coastToStopSpeedTimeSample) * dt);
		}

		float direction = Mathf.Sign(_throttle);
		if (direction != _driveDirection)
		{
			_reverseDelayTimer += dt;
			if (_reverseDelayTimer < _forwardReverseDelayTime)
			{
				return speed;
			}
			_driveDirection = direction;
		}
		_reverseDelayTimer = 0f;

		float wantSpeed = _throttle * (_throttle > 0f ? MaxSpeed : _maxReverseSpeedMph * MPH);
		float accel = Mathf.Abs(speed) < Mathf.Abs(wantSpeed) ? SampleAccel(_accelFromStopSpeedTimeSample) : SampleAccel(_coastToStopSpeedTimeSample);
		return Mathf.MoveTowards(speed, wantSpeed, accel * dt);
	}

	/// <summary>
	/// Grip takes sideways speed away at the turn sample's sideways acceleration (times the friction
	/// scale). The mower slips from startSlipSpeed of sideways speed until it is below stopSlipSpeed.
	/// </summary>
	private float UpdateSideSpeed(float sideSpeed, float dt)
	{
		float absSideSpeed = Mathf.Abs(sideSpeed);
		if (absSideSpeed > _startSlipSpeed * MPH)
		{
			_isSlipping = true;
		}
		else if (absSideSpeed < _stopSlipSpeed * MPH)
		{
			_isSlipping = false;
		}
		float sampleSpeed = _turnSpeedRadiusSample[0] * MPH;
		float grip = _frictionScale * sampleSpeed * sampleSpeed / _turnSpeedRadiusSample[1];
		return Mathf.MoveTowards(sideSpeed, 0f, grip * dt);
	}

	/// <summary>
	/// Turns towards speed / turn radius times the steering (wider still when braking), at the rate
	/// that reaches a full turn at the turn accel (or decel) sample's speed in its time.
	/// </summary>
	private void UpdateYawSpeed(float speed, float dt)
	{
		float wantYawSpeed = _steering * speed / TurnRadius(Mathf.Abs(speed));
		if (_isBraking)
		{
			wantYawSpeed *= 1f + _brakeTurnExtra;
		}
		Vector2 sample = Mathf.Abs(wantYawSpeed) > Mathf.Abs(_yawSpeed) ? _turnAccelSpeedTimeSample : _turnDecelSpeedTimeSample;
		float sampleSpeed = sample[0] * MPH;
		float yawAccel = sampleSpeed / TurnRadius(sampleSpeed) / sample[1];
		_yawSpeed = Mathf.MoveTowards(_yawSpeed, wantYawSpeed, yawAccel * dt);
	}

	/// <summary>
	/// Full-lock turn radius at speed (m/s): the turn sample's radius, growing with the square of the
	/// speed (a steady sideways acceleration), and never below the minimum radius.
	/// </summary>
	private float TurnRadius(float speed)
	{
		float speedRatio = speed / (_turnSpeedRadiusSample[0] * MPH);
		return Mathf.Max(_turnSpeedRadiusSample[1] * speedRatio * speedRatio, _minTurnRadius);
	}

	/// <summary>
	/// Acceleration (m/s²) of a speed (mph) reached in a time (s).
	/// </summary>
	private static float SampleAccel(Vector2 speedTimeSample)
	{
		return speedTimeSample[0] * MPH / speedTimeSample[1];
	}

	/// <summary>
	/// Puts the mower at position on the ground below or above it, heading yaw degrees.
	/// </summary>
	private void SetPose(Vector3 position, float yaw)
	{
		GardenInfo.Instance.GetGroundInfo(position, out _groundHeight, out _groundMaterial, false);
		position.y = _groundHeight;
		_yaw = yaw;
		_body.Position = position;
		_body.Rotation = Quaternion.Euler(0f, yaw, 0f);
		transform.position = position;
		transform.rotation = _body.Rotation;
		_collider.OnOwnerPositionChanged();
	}

	public void SetPosition(Vector3 position)
	{
		SetPose(position, _yaw);
	}

	public void SetRotation(Quaternion rotation)
	{
		SetPose(_body.Position, rotation.eulerAngles.y);
	}

	public void SetTransform(Transform transformToCopy)
	{
		SetPose(transformToCopy.position, transformToCopy.eulerAngles.y);
	}

	/// <summary>
	/// Back at the pose it was made at, standing still.
	/// </summary>
	public void Reset()
	{
		_body.Velocity = Vector3.zero;
		_body.AngularVelocity = Vector3.zero;
		_yawSpeed = 0f;
		_throttle = 0f;
		_steering = 0f;
		_wheelSpeed = 0f;
		_driveDirection = 1f;
		_reverseDelayTimer = 0f;
		_isBraking = false;
		_isSlipping = false;
		SetPose(_initPos, _initRot.eulerAngles.y);
	}

	/// <summary>
	/// Whether the body may collide with other now (hit cooldowns, invulnerability).
	/// </summary>
	public bool IsCollisionEnabled(Collider2d other)
	{
		// The mower's own parts never collide with each other.
		return !Facades<MowerFacade>.Instance.IsMowerCollider(other);
	}

	/// <summary>
	/// The mower's position timeOffset seconds ahead.
	/// </summary>
	public Vector3 PredictPosition(float timeOffset)
	{
		return _body.Position + _body.Velocity * timeOffset;
	}

	public Vector3 GetVelocityAtPosition(Vector3 scenePos)
	{
		return _body.Velocity + Vector3.Cross(_body.AngularVelocity, scenePos - _body.Position);
	}

	public void ReadConfig(MowerConfig config)
	{
		MowerConfig.Dynamics dynamics = config._dynamics;
		_maxSpeedMph = dynamics._maxSpeedMph;
		_maxReverseSpeedMph = dynamics._maxReverseSpeedMph;
		_accelFromStopSpeedTimeSample = dynamics._accelFromStopSpeedTimeSample;
		_brakeToStopSpeedTimeSample = dynamics._brakeToStopSpeedTimeSample;
		_coastToStopSpeedTimeSample = dynamics._coastToStopSpeedTimeSample;
		_forwardReverseDelayTime = dynamics._forwardReverseDelayTime;
		_turnSpeedRadiusSample = dynamics._turnSpeedRadiusSample;
		_minTurnRadius = dynamics._minTurnRadius;
		_turnAccelSpeedTimeSample = dynamics._turnAccelSpeedTimeSample;
		_turnDecelSpeedTimeSample = dynamics._turnDecelSpeedTimeSample;
		_brakeTurnExtra = dynamics._brakeTurnExtra;
		_frictionScale = dynamics._frictionScale;
		_startSlipSpeed = dynamics._startSlipSpeed;
		_stopSlipSpeed = dynamics._stopSlipSpeed;
		_tailBumpImpulseScale = dynamics._tailBumpImpulseScale;
		_wallCollisionParams.Copy(dynamics._wallCollisionParams);
	}

	public void WriteConfig(MowerConfig config)
	{
		MowerConfig.Dynamics dynamics = config._dynamics;
		dynamics._mass = _mass;
		dynamics._wheelBase = _wheelBase;
		dynamics._steerFullLockTime = _steerFullLockTime;
		dynamics._maxSpeedMph = _maxSpeedMph;
		dynamics._maxReverseSpeedMph = _maxReverseSpeedMph;
		dynamics._accelFromStopSpeedTimeSample = _accelFromStopSpeedTimeSample;
		dynamics._brakeToStopSpeedTimeSample = _brakeToStopSpeedTimeSample;
		dynamics._coastToStopSpeedTimeSample = _coastToStopSpeedTimeSample;
		dynamics._forwardReverseDelayTime = _forwardReverseDelayTime;
		dynamics._turnSpeedRadiusSample = _turnSpeedRadiusSample;
		dynamics._minTurnRadius = _minTurnRadius;
		dynamics._turnAccelSpeedTimeSample = _turnAccelSpeedTimeSample;
		dynamics._turnDecelSpeedTimeSample = _turnDecelSpeedTimeSample;
		dynamics._brakeTurnExtra = _brakeTurnExtra;
		dynamics._frictionScale = _frictionScale;
		dynamics._startSlipSpeed = _startSlipSpeed;
		dynamics._stopSlipSpeed = _stopSlipSpeed;
		dynamics._tailBumpImpulseScale = _tailBumpImpulseScale;
		dynamics._wallCollisionParams.Copy(_wallCollisionParams);
	}

	/// <summary>
	/// After each detection pass: a new hit on something solid damages the mower by the speed it
	/// hit at (times its shield level) and bounces it; then the contacts take its approach speed and
	/// push it most of the way out, so that a contact it keeps pressing on goes on (no new hits).
	/// </summary>
	private void OnEndCollisionDetection(float dt)
	{
		bool isNewHit = false;
		foreach (Contact2d contact in _collider.ContactList)
		{
			Collider2d other = contact.GetOtherCollider(_collider);
			Vector2 normal = contact.GetNormal(_collider);
			float hitSpeed = -Vector2.Dot(_collider.Velocity - other.Velocity, normal);
			if (contact.State == ContactState.New && other.IsSolid && hitSpeed > 0f)
			{
				isNewHit = true;
				_tail.OnCollisionImpulse(hitSpeed);
				_tail.StartWave(_tailBumpImpulseScale * hitSpeed * GardenInfo.Instance.CollisionToSceneDirection(normal));
				if (_actor._pHealth > 0f)
				{
					_actor.TakeDamage(hitSpeed * _actor._pMowerShieldLevel, GardenInfo.Instance.CollisionToScenePoint(contact.GetPosition(_collider)),
						GardenInfo.Instance.CollisionToSceneDirection(normal), -1, false, GameDefines.DamageTypeUtil.GetDamageTypeFromCollider(other));
				}
			}
		}

		Vector2 dpos, dvel;
		_collider.DoSimpleCollisionResponse(isNewHit ? _wallCollisionParams._bounce : 0f, _wallCollisionParams._friction, out dpos, out dvel);
		_body.Velocity += GardenInfo.Instance.CollisionToSceneDirection(dvel);
		SetPose(_body.Position + PUSH_OUT_FRACTION * GardenInfo.Instance.CollisionToSceneDirection(dpos), _yaw);
	}

	// Collider2d.IOwner
	Transform2d Collider2d.IOwner.Transform
	{
		get
		{
			Transform2d pose;
			pose.Position = GardenInfo.Instance.SceneToCollisionPoint(_body.Position);
			pose.Rotation = GardenInfo.Instance.SceneToCollisionRotation(new Vector3(0f, _yaw, 0f));
			return pose;
		}
	}
	Vector2 Collider2d.IOwner.Velocity { get { return GardenInfo.Instance.SceneToCollisionDirection(_body.Velocity); } }
	bool Collider2d.IOwner.IsStatic { get { return false; } }
	bool Collider2d.IOwner.IsSmall { get { return false; } }
	bool Collider2d.IOwner.IsEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	int Collider2d.IOwner.Layer { get { return gameObject.layer; } }

	void Collider2d.IOwner.OnAddRemove(CollisionWorld2d world, bool isAdd)
	{
		if (isAdd)
		{
			world._pOnEndCollisionDetection += OnEndCollisionDetection;
		}
		else
		{
			world._pOnEndCollisionDetection -= OnEndCollisionDetection;
		}
	}

	bool Collider2d.IOwner.OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result)
	{
		return IsCollisionEnabled(otherCollider);
	}

	void Collider2d.IOwner.OnBeginContact(Collider2d otherCollider)
	{
	}

	void Collider2d.IOwner.OnEndContact(Collider2d otherCollider)
	{
	}
}
