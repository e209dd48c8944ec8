/*
 * Drives a pickup that is launched when spawned, falls onto the ground and can be pulled in by the
 * mower until it is collected. Each fixed update counts down a short no-collect window, spins the
 * model and steps two point-mass bodies, one for the ground plane and one for height. Each late
 * update writes those bodies back to the transform. Near the mower the item may enter a vortex,
 * where its ground position is tracked as a radius and angle around the mower instead of by the
 * horizontal body. Collection raises events and deactivates the object.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour, MirevexEngine.ObjectSpawner.ISpawnObject
{
	private const string LOG_TAG = "[CollectableItem] ";

	public string collectSFX = "Hud_Pickup";

	public GameDefines.EPickupType _pickupType;

	public float _radius;

	public float _spinPeriod;
	
	public bool _isIgnoreMagnet;
	
	public bool _isIgnoreVortex;

	private MirevexEngine.ManagedInitTarget _managedInitTarget;

	private MirevexPhysics.RigidBody2d _horizontalBody;

	private MirevexPhysics.RigidBody1d _verticalBody;

	private MirevexEngine.GameObjectState _restoreState;
	
	private bool _isCollected;

	private bool _isWantDespawn;
	
	private bool _hasLineOfSight;

	private float _noCollectTimer;

	private bool _isInVortex;

	private float _inVortexTimer;
	
	private float _inVortexRadius;
	
	private float _inVortexAngle;

	private float _inVortexSpeedRadial;

	private float _inVortexSpeedTangent;

	private MirevexEngine.ManagedUpdate.ITarget _fixedUpdateTarget;

	private MirevexEngine.ManagedUpdate.ITarget _lateUpdateTarget;
	
	private GardenItem _gardenItem;

	public event System.Action _pOnCollected;

	/// <summary>
	/// Hands Initialize and Reset to the managed init target as callbacks; the physics bodies only
	/// exist once Initialize has run.
	/// </summary>
	public CollectableItem()
	{
		_managedInitTarget = new MirevexEngine.ManagedInitTarget(this, null, Initialize, Reset, null);
	}

	/// <summary>
	/// Initialize must run first because it creates the bodies the next two calls write to, and it
	/// captures the spawn pose as the restore state. The 0.5 s no-collect window stops the item
	/// being collected or attracted before its launch arc has started.
	/// </summary>
	void MirevexEngine.ObjectSpawner.ISpawnObject.OnSpawned()
	{
		Initialize();
		SyncDynamicsTransform();
		SetSpawnVelocity();
		_isCollected = false;
		_isWantDespawn = false;
		_isInVortex = false;
		_noCollectTimer = 0.5f;
	}

	void MirevexEngine.ObjectSpawner.ISpawnObject.OnDespawn()
	{
	}

	/// <summary>
	/// Turns true once the item is collected, so the spawner can reclaim it after Collect.
	/// </summary>
	bool MirevexEngine.ObjectSpawner.ISpawnObject._pIsWantDespawn
	{
		get { return _pIsCollected || _isWantDespawn; }
	}

	/// <summary>
	/// Shared by every instance; it gates only the fixed update, so transforms are still synced
	/// while it is off.
	/// </summary>
	private static bool _doUpdates = true;
	public static bool _pDoUpdates
	{
		get { return _doUpdates; }
		set { _doUpdates = value; }
	}

	public GameDefines.EPickupType _pPickupType
	{
		get { return _pickupType; }
	}

	public bool _pIsCollected
	{
		get { return _isCollected; }
	}

	/// <summary>
	/// Speeds at or below 0.1 count as stopped; UpdateDynamics watches for the change from moving
	/// to stopped.
	/// </summary>
	private bool _pIsMovingHorizontal
	{
		get
		{
			float speed = _horizontalBody._pVelocity.magnitude;
			
			return (speed > 0.1f);
		}
	}

	private void Awake()
	{
		_fixedUpdateTarget = MirevexEngine.ManagedUpdate.Target.Create(_FixedUpdate);
		_lateUpdateTarget = MirevexEngine.ManagedUpdate.Target.Create(_LateUpdate);
	}

	/// <summary>
	/// Registration is skipped if the garden's update lists are missing at enable time, and in that
	/// case the item never updates. Deactivating the object in Collect reaches OnDisable and
	/// removes both targets.
	/// </summary>
	private void OnEnable()
	{
		if (_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
		{
			GardenInfo._pManagedFixedUpdates.AddTarget(_fixedUpdateTarget);
		}
		if (_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
		{
			GardenInfo._pManagedLateUpdates.AddTarget(_lateUpdateTarget);
		}
	}

	private void OnDisable()
	{
		if (_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
		{
			GardenInfo._pManagedFixedUpdates.RemoveTarget(_fixedUpdateTarget);
		}
		if (_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
		{
			GardenInfo._pManagedLateUpdates.RemoveTarget(_lateUpdateTarget);
		}
	}

	private void OnDestroy()
	{
		_managedInitTarget.OnDestroy();
	}

	private void _FixedUpdate(float dt)
	{
		if (!_doUpdates)
			return;

		if (!_managedInitTarget._pIsInitialized)
			return;

		if (_noCollectTimer > 0.0f)
		{
			_noCollectTimer -= dt;
		}

		UpdateSpin(dt);
		UpdateDynamics(dt);
	}
	
	private void _LateUpdate(float dt)
	{
		if (!_managedInitTarget._pIsInitialized)
			return;
		
		SyncUnityTransform();
		UpdateLineOfSight();
	}

	/// <summary>
	/// Restores the captured object state, then zeroes velocities and clears the collected and
	/// vortex flags. The no-collect timer goes to zero, so a reset item can be taken at once.
	/// </summary>
	public void Reset()
	{
		if (!_managedInitTarget._pIsInitialized)
			return;
		gameObject.SetState(_restoreState);
		
		if (_gardenItem != null)
		{
			_gardenItem.Reset();
		}

		SyncDynamicsTransform();
		if (_horizontalBody != null)
		{
			_horizontalBody._pVelocity = Vector2.zero;
			_horizontalBody._pAngularVelocity = 0.0f;
		}
		if (_verticalBody != null)
		{
			_verticalBody._pVelocity = 0.0f;
		}
		_isCollected = false;
		_isInVortex = false;
		_noCollectTimer = 0.0f;
	}

	private void Initialize()
	{
		_restoreState = gameObject.GetState();

		_gardenItem = gameObject.GetComponent<GardenItem>();

		// A linear lambda of 1 is set on the horizontal body and 0 on the vertical body.
		_horizontalBody = new MirevexPhysics.RigidBody2d();
		_horizontalBody.SetPointMass(1.0f);
		_horizontalBody._pLinearLambda = 1.0f;

		_verticalBody = new MirevexPhysics.RigidBody1d();
		_verticalBody._pMass = 1.0f;
		_verticalBody._pLambda = 0.0f;

		SyncDynamicsTransform();

		_managedInitTarget._pIsInitialized = true;
	}

	/// <summary>
	/// Unlike Reset, this only moves the item back to its restore position and stops it; the
	/// collected state and the GardenItem are left as they are.
	/// </summary>
	private void ResetPlacement()
	{
		if (!_managedInitTarget._pIsInitialized)
			return;
		
		gameObject.transform.position = _restoreState._pPosition;
		gameObject.transform.rotation = _restoreState._pRotation;
		SyncDynamicsTransform();
		if (_horizontalBody != null)
		{
			_horizontalBody._pVelocity = Vector2.zero;
			_horizontalBody._pAngularVelocity = 0.0f;
		}
		if (_verticalBody != null)
		{
			_verticalBody._pVelocity = 0.0f;
		}	
	}

	private void UpdateSpin(float dt)
	{
		if(_spinPeriod <= 0.0f)
			return;
		
		// Degrees per second for one full turn per period: a 2 s period gives 180 deg/s, which is
		// 3.6 degrees at a dt of 0.02.
		float deltaAngle = 360f / _spinPeriod;
		transform.Rotate(0.0f, deltaAngle*dt, 0.0f);
	}

	private void SyncUnityTransform()
	{
		Vector3 position = new Vector3(_horizontalBody._pPosition.x,
			_verticalBody._pPosition,
			_horizontalBody._pPosition.y);
		// While in the vortex the horizontal body is not stepped, so the ground position comes
		// from the polar radius and angle around the mower's current position. The height still
		// comes from the vertical body.
		if (_isInVortex)
		{
			Vector3 mowerPosition = Facades<MowerFacade>.Instance._pMowerPosition;
			position.x = mowerPosition.x + _inVortexRadius * Mathf.Sin(_inVortexAngle);
			position.z = mowerPosition.z + _inVortexRadius * Mathf.Cos(_inVortexAngle);
		}
		transform.position = position;
	}

	private void SyncDynamicsTransform()
	{
		_horizontalBody._pPosition = new Vector2(transform.position.x, transform.position.z);
		_verticalBody._pPosition = transform.position.y;
	}

	private Vector3 SyncVortexDynamicsPosition()
	{
		Vector3 mowerOffset = transform.position - Facades<MowerFacade>.Instance._pMowerPosition;
		mowerOffset.y = 0.0f;
		_inVortexRadius = mowerOffset.magnitude;
		// Atan2(x, z) pairs with the Sin for x and Cos for z in SyncUnityTransform, so converting
		// back gives the same offset.
		_inVortexAngle = Mathf.Atan2(mowerOffset.x, mowerOffset.z);
		return mowerOffset;
	}

	private void UpdateDynamics(float dt)
	{
		MowerFacade mowerFacade = Facades<MowerFacade>.Instance;

		if (mowerFacade == null)
			return;

		bool isCollecting = mowerFacade._pIsCollecting;
		bool isAttracting = mowerFacade._pIsAttracting;
		Vector3 mowerPosition = mowerFacade._pMowerPosition;
		float collectionRadius = mowerFacade._pCollectionRadius;
		Vector3 mowerOffset = transform.position - mowerPosition;
		mowerOffset.y = 0.0f;
		float mowerRadius = mowerOffset.magnitude;
		// The test uses the mower's collection radius plus the item's own radius. An item in the
		// vortex also needs more than 1 s spent there before it can be collected.
		if (mowerRadius <= (collectionRadius + _radius) && _noCollectTimer <= 0.0f)
		{
			bool doCollect = isCollecting && (!_isInVortex || _inVortexTimer > 1f);
			if (doCollect)
			{
				Collect();
				return;
			}
		}

		// Entering and staying in the vortex needs the item within the vortex radius, the
		// no-collect window over and the mower attracting. If any of these fails, the item is
		// released with its vortex velocity.
		if(!_isIgnoreVortex)
		{		
			float vortexRadius = mowerFacade._pVortexRadius;
			if (mowerRadius <= vortexRadius && _noCollectTimer <= 0.0f && isAttracting)
			{
				if (!_isInVortex)
				{
					BeginVortexDynamics();
				}
				UpdateVortexDynamics(dt);
			}
			else if (_isInVortex)
			{
				EndVortexDynamics();
			}
		}
		bool wasMovingHorizontal = _pIsMovingHorizontal;
		bool hasMagnetForce = false;
		float attractionRadius = mowerFacade._pAttractionRadius;
		if (!_isInVortex)
		{
			if (!_isIgnoreMagnet && mowerRadius <= attractionRadius && _noCollectTimer <= 0f && _hasLineOfSight && isAttracting)
			{
				// The force falls with the square of distance and is scaled so it equals the
				// mower's attraction force at the attraction radius. It is capped at its value at
				// the collection radius. For example, with force 2, attraction radius 5 and
				// collection radius 1, the scaled value is 50. That gives 2 at distance 5, and at
				// distance 0.5 it gives 200, which is capped to 50.
				float attractionForce = mowerFacade._pAttractionForce * attractionRadius * attractionRadius;
				float collectableToMagnetForce = attractionForce / (mowerRadius * mowerRadius);
				float attractionPullOff = attractionForce / (collectionRadius * collectionRadius);
				if (collectableToMagnetForce > attractionPullOff)
				{
					collectableToMagnetForce = attractionPullOff;
				}

				Vector2 force = Vector2.zero;
				force.x = collectableToMagnetForce * (-mowerOffset.x / mowerRadius);
				force.y = collectableToMagnetForce * (-mowerOffset.z / mowerRadius);

				_horizontalBody.ApplyForce(force, dt);
				hasMagnetForce = true;
			}
			_horizontalBody.Update(dt);
		}

		// Constant downward acceleration of 10 is applied every step, in or out of the vortex.
		_verticalBody.ApplyAccel(-10.0f, dt);
		_verticalBody.Update(dt);

		DoGroundCollision();

		// OnStopMoving only runs on the frame the item drops below the speed threshold.
		if (wasMovingHorizontal && !_pIsMovingHorizontal)
		{
			OnStopMoving(hasMagnetForce || _isInVortex);
		}
	}

	private void BeginVortexDynamics()
	{
		if (_isInVortex)
			return;
		
		if (_isIgnoreVortex)
		{
			Debug.LogWarning(LOG_TAG + "Ignoring vortex!", gameObject);
			return;
		}
		
		// Syncs the transform to the bodies first so the polar radius and angle are taken from the
		// item's current simulated position. A zero radius leaves the item out of the vortex, and
		// the next update tries again.
		SyncUnityTransform();

		Vector3 mowerOffsetNormalized = SyncVortexDynamicsPosition();
		if (_inVortexRadius == 0.0f)
			return;
		mowerOffsetNormalized /= _inVortexRadius;
		
		// The horizontal perpendicular of the offset, (z, 0, -x). Projecting the current velocity
		// onto the offset and this vector gives starting radial and tangential speeds, so the item
		// enters the vortex without a jump in speed.
		Vector3 mowerOffsetRight = new Vector3(mowerOffsetNormalized.z, 0.0f, -mowerOffsetNormalized.x);

		Vector3 velocity = new Vector3(_horizontalBody._pVelocity.x, _verticalBody._pVelocity, _horizontalBody._pVelocity.y);
		_inVortexSpeedRadial = Vector3.Dot(velocity, mowerOffsetNormalized);
		_inVortexSpeedTangent = Vector3.Dot(velocity, mowerOffsetRight);
		_isInVortex = true;
		_inVortexTimer = 0f;

		GameplayEvents._pPickupEnteredVortex.OnEvent(this);
	}

	private void EndVortexDynamics()
	{
		if (!_isInVortex)
			return;
		
		// Copies the vortex-driven position into the bodies before the polar speeds are turned
		// back into a horizontal velocity along the current offset and its perpendicular.
		SyncUnityTransform();
		SyncDynamicsTransform();

		Vector3 mowerPosition = Facades<MowerFacade>.Instance._pMowerPosition;
		Vector3 mowerOffset = transform.position - mowerPosition;
		mowerOffset.y = 0.0f;
		float mowerRadius = mowerOffset.magnitude;
		if (mowerRadius == 0.0f)
			return;
		mowerOffset /= mowerRadius;
		Vector3 mowerOffsetRight = new Vector3(mowerOffset.z, 0.0f, -mowerOffset.x);
		
		mowerOffset *= _inVortexSpeedRadial;
		mowerOffsetRight *= _inVortexSpeedTangent;

		_horizontalBody._pVelocity = new Vector2(mowerOffset.x + mowerOffsetRight.x, mowerOffset.z + mowerOffsetRight.z);
		_isInVortex = false;
	}

	private void UpdateVortexDynamics(float dt)
	{
		if (!_isInVortex)
			return;

		if (_isIgnoreVortex)
			return;
		
		_inVortexTimer += dt;

		float maxVortexSpeedRadial = Facades<MowerFacade>.Instance._pVortexSpeedRadial;
		// The mower's tangential speed is negated so the perpendicular used here spins the item in
		// the mower's direction. LambdaDecay with lambda 1 moves both speeds toward the mower's
		// targets over time.
		float maxVortexSpeedTangent = -Facades<MowerFacade>.Instance._pVortexSpeedTangent;
		
		float lambda = 1f;
		_inVortexSpeedRadial += MathHelper.LambdaDecay((maxVortexSpeedRadial - _inVortexSpeedRadial), lambda, dt);
		_inVortexSpeedTangent += MathHelper.LambdaDecay((maxVortexSpeedTangent - _inVortexSpeedTangent), lambda, dt);

		_inVortexRadius += _inVortexSpeedRadial * dt;
		float collectRadius = Facades<MowerFacade>.Instance._pCollectionRadius;
		// The radius is clamped at the collection radius, so the item never spirals inside it and
		// the division below stays off zero while that radius is positive.
		if (_inVortexRadius < collectRadius)
		{
			_inVortexRadius = collectRadius;
		}
		
		// Linear tangential speed becomes angular speed in radians per second: a tangential speed
		// of -3 at radius 1.5 turns the angle by -2 rad/s.
		float vortexAngularSpeed = _inVortexSpeedTangent/_inVortexRadius;

		_inVortexAngle += vortexAngularSpeed * dt;
	}

	private void DoGroundCollision()
	{
		if (!GardenInfo.Exists)
			return;
		
		float groundHeight = GardenInfo.Instance.GroundHeight;
		// Measures how far the bottom of the item's radius is below the ground: with ground 0,
		// height 0.3 and radius 0.5 the depth is 0.2, so a response against the static world body
		// is applied.
		float penetrationDepth = groundHeight - (_verticalBody._pPosition - _radius);
		if (penetrationDepth >= 0.0f)
		{
			MirevexPhysics.RigidBody1d.DoCollisionResponse(_verticalBody, MirevexPhysics.RigidBody1d._staticWorldBody, 1.0f, penetrationDepth, 0.5f);
		}
	}

	private void UpdateLineOfSight()
	{
		_hasLineOfSight = true;
	}

	private void Collect()
	{
		if (SFXTriggerManager.Instance != null && collectSFX != null && collectSFX != string.Empty)
		{
			SFXTriggerManager.Instance.Fire(collectSFX, null);
		}

		_isCollected = true;

		if (_pOnCollected != null)
		{
			_pOnCollected();
		}

		GameplayEvents._pPickupCollected.OnEvent(this);

		// Deactivating the object also unregisters its managed updates through OnDisable.
		gameObject.SetActive(false);
	}

	private void SetSpawnVelocity()
	{
		if (Facades<MowerFacade>.Instance == null)
			return;
		
		//Average time it takes in the air
		const float flightDuration = 0.5f;
		const float prefireMower = 0f;

		Vector3 mowerPosition;
		if (!Facades<MowerFacade>.Instance.PredictMowerPosition(flightDuration + prefireMower, out mowerPosition))
			return;
		
		Vector3 horizontalOffset = mowerPosition - Facades<MowerFacade>.Instance._pMowerPosition;
		horizontalOffset.y = 0.0f;

		// The horizontal offset is the ground distance the mower is predicted to cover during the
		// flight time. It is then turned by a random angle of up to 45 degrees either way.
		horizontalOffset *= UnityEngine.Random.Range(1f, 1f);
		
		horizontalOffset = MathHelper.RotateVector3(horizontalOffset,
			Vector3.up, UnityEngine.Random.Range(-45f * Mathf.Deg2Rad, 45f * Mathf.Deg2Rad));
		
		//Do fake semi-ballistic physics for the particle
		const float fakeFlightDuration = (flightDuration / 2f);

		Vector3 velocity = Vector3.zero;
		// Dividing by half the flight time doubles the speed needed to cover the offset, so a 1
		// unit offset gives 4 units/s. The upward speed is a fixed 5 × 0.25 = 1.25.
		velocity.x = horizontalOffset.x / fakeFlightDuration;
		velocity.y = 5f * fakeFlightDuration;
		velocity.z = horizontalOffset.z / fakeFlightDuration;
		_horizontalBody._pVelocity = new Vector2( velocity.x, velocity.z );
		_verticalBody._pVelocity = velocity.y;
	}

	private void OnStopMoving(bool isAttracting)
	{
		// An item that stops outside the current game area, with no magnet or vortex acting on it,
		// is sent back to its restore position.
		if (!isAttracting &&
			GardenInfo.Exists &&
			GardenInfo.Instance._pCurrGameArea != null && 
			!GardenInfo.Instance._pCurrGameArea.DoesContainScenePoint(transform.position))
		{
			ResetPlacement();
		}
	}
}
