/*
 * Simulates a garden item as a 3D rigid body that falls under gravity and rests on the ground, and
 * mirrors it into a 2D collision world as a circle for wall hits. Each managed fixed update
 * applies gravity, resolves ground contact at one of three quality levels, applies ground drag,
 * integrates the body and pushes position and velocity into the 2D collider. The 2D world's
 * end-of-detection callback then feeds wall corrections back into the body. Each late update
 * copies the body pose onto the transform, tracks upright stability and counts motionless time
 * towards the item's death. Initialize must run first; until then the body is null and the fixed
 * update does nothing.
 */
using UnityEngine;


using UniExtensions;

using MirevexPhysics;
using MirevexEngine.ManagedUpdate;

using static DebugDraw;

// Very similar to FairyDynamics - could factor out common code to a base class.
public class GardenItemDynamics : MonoBehaviour, Collider2d.IOwner
{
	/// <summary>
	/// Ground friction used when no ground material is available, for example when
	/// GardenMaterialManager does not exist.
	/// </summary>
	private const float DEFAULT_FRICTION = 1f;
	
	/// <summary>
	/// Global switch read by every instance's fixed update; false stops gravity, ground handling
	/// and integration, but late updates still run.
	/// </summary>
	public static bool IsEnabled = true;
	
	/// <summary>
	/// When 0 or more, this replaces every instance's _groundCollisionQuality; -1 leaves each
	/// item's own setting in use.
	/// </summary>
	public static int GroundCollisionQualityOverride = -1;
	
	/// <summary>
	/// When true, quality 1 and 2 skip the ground query just as quality 0 always does.
	/// </summary>
	public static bool IsForceFastFindGroundMaterial = false;
	
	
	
	GardenItem _item;
	
	RigidBody3d _body;
	
	/// <summary>
	/// Passed to the shape-specific mass setter, which also derives inertia from the ground
	/// collider extents.
	/// </summary>
	public float _mass = 1f;
	
	public float _linearLambda = 1f;
	
	public float _angularLambda = 1f;
	
	public bool _isSmall;
	
	Collider2d _wallCollider;
	
	public float _wallFriction = 0.1f;
	
	/// <summary>
	/// Sets the body's collision shape, and its transform is the pose the body simulates; the
	/// item's own transform is placed relative to it.
	/// </summary>
	public GardenCollider3d _groundCollider;
	
	/// <summary>
	/// Cached once in InitGroundCollider, so later changes to the collider's sphere radius do not
	/// reach quality 0 ground tests.
	/// </summary>
	float _groundColliderLowQualityRadius;
	
	public float _bounce = 0.1f;
	
	public float _gravityMag = 10f;
	
	/// <summary>
	/// 0 tests a sphere point below the centre with an impulse only, 1 tests the single lowest
	/// point, and any other value uses up to four contact points.
	/// </summary>
	public int _groundCollisionQuality = 2;
	
	public bool _isStartEnabled;
	
	/// <summary>
	/// True only after the same nonzero upright axis is seen in two consecutive late updates.
	/// </summary>
	bool _isStable = false;
	
	public bool _isCheckStability = true;
	
	/// <summary>
	/// Compared with the world y component of each local axis; 0.9999 means within about 0.8
	/// degrees of vertical.
	/// </summary>
	public float _uprightAxisTol = 0.9999f;
	
	/// <summary>
	/// Upright axis from the previous stability check, signed as described on _GetUprightAxis.
	/// </summary>
	int _uprightAxisId = 0;
	
	/// <summary>
	/// Set when the pose moved less than both tolerances since the previous late update.
	/// </summary>
	bool _isStatic = false;
	
	public bool _isCheckStaticDeath = true;
	
	public float _staticDeathTime = 2f;
	
	/// <summary>
	/// Seconds of consecutive static late updates; reset to zero by any movement.
	/// </summary>
	float _staticTimer;
	
	public float _deltaPositionZeroTol = 0.01f;
	
	/// <summary>
	/// In degrees, because it is compared with Quaternion.Angle.
	/// </summary>
	public float _deltaRotationZeroTol = 1f;
	
	/// <summary>
	/// Pose recorded at the previous late update, used by _CheckStatic to measure motion per frame.
	/// </summary>
	Vector3 _oldPos = new Vector3();
	
	Quaternion _oldRot = new Quaternion();
	
	/// <summary>
	/// Written only by a non-fast ground query, so it keeps its last value otherwise.
	/// </summary>
	float _groundHeight;
	
	GardenMaterial _groundMaterial;
	
	/// <summary>
	/// Point where ground drag is applied; it is updated only while the body is touching the
	/// ground.
	/// </summary>
	Vector3 _groundContactPos;
	
	/// <summary>
	/// Filled by GetLowestPoints; ground test 2 flattens all four entries to ground height.
	/// </summary>
	Vector3[] _groundContactPoints;
	
	bool _isOnGround;
	
	#region Collider2d.IOwner implementation
	Transform2d _transform2d;
	Transform2d Collider2d.IOwner.Transform
	{
		get { return _transform2d; }
	}
	
	Vector2 _velocity2d;
	Vector2 Collider2d.IOwner.Velocity
	{
		get { return _velocity2d; }
	}
	
	bool Collider2d.IOwner.IsStatic
	{
		get { return false; }
	}
	
	bool Collider2d.IOwner.IsSmall
	{
		get { return _isSmall; }
	}
	
	bool Collider2d.IOwner.IsEnabled
	{
		// The 2D world sees this collider as enabled only while the component is enabled and the
		// object is active in the hierarchy.
		get { return enabled && gameObject.activeInHierarchy; }
	}
	
	int Collider2d.IOwner.Layer
	{
		get { return gameObject.layer; }
	}
	
	/// <summary>
	/// Subscriptions are paired with add and remove, so the wall response runs once per world step
	/// while added, after all 2D collisions for that step have been detected.
	/// </summary>
	void Collider2d.IOwner.OnAddRemove(CollisionWorld2d world, bool isAdd)
	{
		if(isAdd)
		{
			world._pOnEndCollisionDetection += _DoWallCollisionResponse;
			_item._pOnCollisionEvent += OnCollisionEvent;
		}
		else
		{
			world._pOnEndCollisionDetection -= _DoWallCollisionResponse;
			_item._pOnCollisionEvent -= OnCollisionEvent;
		}
	}
	
	bool Collider2d.IOwner.OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result)
	{
		// We can be called too early, in the level designer scene.
		return _item == null || _item.OnCollisionDetected(_wallCollider, otherCollider, result);
	}
	
	void Collider2d.IOwner.OnBeginContact(Collider2d otherCollider)
	{
		// Not used.
		;
	}
	
	void Collider2d.IOwner.OnEndContact(Collider2d otherCollider)
	{
		// Not used.
		;
	}
	#endregion
	
	public Vector3 Position
	{
		// Falls back to the origin before Initialize has created the body.
		get { return _body != null ? _body.Position : Vector3.zero; }
	}
	
	public Quaternion Rotation
	{
		get { return _body != null ? _body.Rotation : Quaternion.identity; }
	}
	
	public Vector3 Velocity
	{
		get { return _body != null ? _body.Velocity : Vector3.zero; }
		// The setter also refreshes the 2D velocity, so the collision world sees the change
		// without waiting for the next fixed update.
		set { _SetVelocity(value); }
	}
	
	public Vector3 AngularVelocity
	{
		get { return _body != null ? _body.AngularVelocity : Vector3.zero; }
		set { _SetAngularVelocity(value); }
	}
	
	public float Mass
	{
		get { return _mass; }
	}
	
	public bool IsStartEnabled
	{
		get { return _isStartEnabled; }
	}
	
	public bool IsStatic
	{
		get { return _isStatic; }
	}
	
	
	
	ITarget _fixedUpdateTarget;
	
	ITarget _lateUpdateTarget;
	
	
	
	/// <summary>
	/// The managed update targets are created here but registered only in OnEnable, so a disabled
	/// item receives no updates.
	/// </summary>
	void Awake()
	{
		_fixedUpdateTarget = Target.Create(_FixedUpdate);
		_lateUpdateTarget = Target.Create(_LateUpdate);
		
		if(_groundCollider == null)
		{
			Debug.LogError("[GardenItemDynamics] Must set ground collider!", gameObject);
		}
	}
	
	/// <summary>
	/// Reseeds the body pose from the transforms, so moving the object while it was disabled takes
	/// effect, and clears stability and static state.
	/// </summary>
	void OnEnable()
	{
		_InitBodyTransform();
		
		_Sync2d();
		RefreshWallColliderAdded();
		
		_isStable = false;
		_isStatic = false;
		
		if(_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
		{
			GardenInfo._pManagedFixedUpdates.AddTarget(_fixedUpdateTarget);
		}
		
		if(_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
		{
			GardenInfo._pManagedLateUpdates.AddTarget(_lateUpdateTarget);
		}
	}
	
	/// <summary>
	/// Unregisters both updates; RefreshWallColliderAdded then sees enabled as false and removes
	/// the wall collider.
	/// </summary>
	void OnDisable()
	{
		if(_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
		{
			GardenInfo._pManagedFixedUpdates.RemoveTarget(_fixedUpdateTarget);
		}
		
		if(_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
		{
			GardenInfo._pManagedLateUpdates.RemoveTarget(_lateUpdateTarget);
		}
		
		RefreshWallColliderAdded();
	}
	
	/// <summary>
	/// The order matters: ground response changes velocity before _body.Update integrates it, and
	/// _Sync2d runs last so 2D wall detection uses the new pose.
	/// </summary>
	void _FixedUpdate(float dt)
	{
		if(_body != null && IsEnabled)
		{
			// Abs keeps gravity pointing down even if _gravityMag is set negative.
			Vector3 gravityAccel = -Mathf.Abs(_gravityMag) * Vector3.up;
			_body.ApplyAccel(gravityAccel, dt);
			
			int collQuality = _groundCollisionQuality;
			if(GroundCollisionQualityOverride >= 0)
			{
				collQuality = GroundCollisionQualityOverride;
			}
			
			if(collQuality == 0)
			{
				_DoGroundCollision0();
			}
			else if(collQuality == 1)
			{
				_DoGroundCollision1();
			}
			else
			{
				_DoGroundCollision2();
			}
			
			_DoGroundDrag(dt);
			
			_body.Update(dt);
			
			_Sync2d();
		}
	}
	
	void _LateUpdate(float dt)
	{
		_SyncTransform();
		
		if(_isCheckStability)
		{
			_CheckStability();
		}
		else
		{
			_isStable = false;
		}
		
		_UpdateStatic(dt);
		
		// In the editor, mass and lambdas are reapplied every frame so inspector changes take
		// effect during play.
		if(Application.isEditor)
		{
			_InitBodyProperties();
		}
	}
	
	void OnDrawGizmosSelected()
	{
		if(_groundCollider != null)
		{
			// 3d.
			_groundCollider.DebugRender(EDrawLineFunc.Gizmos,
				_isStatic ? Color.blue : (_isStable ? Color.green : Color.red));
		}
	}
	
	
	
	void Compose()
	{
		_item = GetComponent<GardenItem>();
		
		
		_body = new RigidBody3d();
		_wallCollider = new Collider2d(this);
		
		_groundContactPoints = new Vector3[4];
	}
	
	/// <summary>
	/// Compose must run first because every later step skips its work on a null body or collider;
	/// setting enabled may fire OnEnable, and the final refresh adds the wall collider if the item
	/// is enabled.
	/// </summary>
	public void Initialize()
	{
		Compose();
		
		_InitBodyTransform();
		_InitBodyProperties();
		InitGroundCollider();
		_InitWallCollider();
		
		_Sync2d();
		
		this.enabled = _isStartEnabled;
		
		RefreshWallColliderAdded();
	}
	
	/// <summary>
	/// Resets pose, enabled state, flags and static timer, but leaves body velocity and angular
	/// velocity unchanged.
	/// </summary>
	public void OnRestoreState()
	{
		_InitBodyTransform();
		
		_Sync2d();
		
		base.enabled = _isStartEnabled;
		
		RefreshWallColliderAdded();
		
		_isStable = false;
		_isStatic = false;
		
		_staticTimer = 0f;
	}
	
	void _InitBodyTransform()
	{
		if(_body != null)
		{
			if(_groundCollider != null)
			{
				// Item is parented to something.
				_body.Position = _groundCollider.transform.position;
				_body.Rotation = _groundCollider.transform.rotation;
			}
			else
			{
				// Not parented.
				_body.Position = transform.position;
				_body.Rotation = transform.rotation;
			}
		}
	}
	
	void _InitBodyProperties()
	{
		if(_body != null && _groundCollider != null)
		{
			// Extents are half-sizes: a box with extents (1, 0.5, 1) gets full dimensions 2 x 1 x
			// 2, and a cylinder uses x as radius and 2y as height; other shapes keep the previous
			// mass.
			if(_groundCollider.Shape == ColliderShape.Sphere)
			{
				_body.SetSphereMass(_mass, _groundCollider.Extents.x);
			}
			else if(_groundCollider.Shape == ColliderShape.Box)
			{
				_body.SetBoxMass(_mass, 2f*_groundCollider.Extents.x, 2f*_groundCollider.Extents.y, 2f*_groundCollider.Extents.z);
			}
			else if(_groundCollider.Shape == ColliderShape.Cylinder)
			{
				_body.SetCylinderMass(_mass, _groundCollider.Extents.x, 2f*_groundCollider.Extents.y);
			}
			
			_body.LinearLambda = _linearLambda;
			_body.AngularLambda = _angularLambda;
		}
	}
	
	void InitGroundCollider()
	{
		if(_groundCollider == null)
		{
			return;
		}

		_groundColliderLowQualityRadius = _groundCollider.SphereRadius;
	}
	
	void _InitWallCollider()
	{
		if(_wallCollider != null)
		{
			Vector3 offsetS = Vector3.zero;
			float radiusS = 0f;
			
			if(_groundCollider != null)
			{
				if(GardenInfo.Instance != null)
				{
					// The collider's local offset is converted into collision space and truncated
					// to 2D, so the wall circle follows the ground collider rather than the item
					// root.
					offsetS = GardenInfo.Instance.SceneToCollisionDirection(_groundCollider.transform.localPosition);
				}
				
				radiusS = _groundCollider.SphereRadius;
			}
			
			Vector2 offsetC = (Vector2)offsetS;
			Vector2 radiusC = new Vector2(radiusS, radiusS);
				
			_wallCollider.Initialise(ColliderShape.Sphere, offsetC, radiusC, false);
		}
	}
	
	void RefreshWallColliderAdded()
	{
		if(_wallCollider == null)
		{
			return;
		}
		
		if(!GardenInfo.Exists)
		{
			return;
		}
		
		// The collider is added or removed only when validity and world membership disagree, so
		// repeated calls change nothing.
		bool isColliderValid = (this.enabled && this.gameObject.activeInHierarchy && _wallCollider.IsValid);
		
		bool wasColliderAdded = GardenInfo.Instance.IsColliderAdded(_wallCollider);
		
		if(isColliderValid && !wasColliderAdded)
		{
			// Syncing first means the world sees the current position at the moment the collider
			// is added.
			_Sync2d();
			GardenInfo.Instance.AddCollider(_wallCollider);
		}
		else if(wasColliderAdded && !isColliderValid)
		{
			GardenInfo.Instance.RemoveCollider(_wallCollider);
		}
	}
	
	// Uses body translation and rotation to set the item transform.
	// The item will appear to have its actual dynamic transform.
	void _SyncTransform()
	{
		if(_body != null)
		{
			if(_groundCollider != null)
			{
				// Item is parented to something.
				// Compute my position as result of body translation, relative to world, since 
				// my transform is relative to body ground collider.
				Vector3 localBodyPos;
				Quaternion localBodyRot;
				// The inverse of the ground collider's local offset is combined with the body pose
				// to place the item root that parents it.
				MathHelper.InvertTransform(_groundCollider.transform.localPosition,
					_groundCollider.transform.localRotation, out localBodyPos, out localBodyRot);
				
				Vector3 myPos;
				Quaternion myRot;
				MathHelper.CombineTransforms(_body.Position, _body.Rotation, localBodyPos, localBodyRot, out myPos, out myRot);
				
				transform.position = myPos;
				transform.rotation = myRot;
			}
			else
			{
				// Not parented.
				transform.position = _body.Position;
				transform.rotation = _body.Rotation;
			}
		}
	}
	
	void _Sync2d()
	{
		if(_body != null && GardenInfo.Exists)
		{
			_transform2d.Position = GardenInfo.Instance.SceneToCollisionPoint(_body.Position);
			// Rotation is forced to zero because the wall collider is a circle, so orientation has
			// no effect on it.
			_transform2d.Rotation = 0f;
			
			_wallCollider.OnOwnerPositionChanged(false);
		}
		
		_SyncVelocity2d();
	}
	
	// Just sync if only velocity has changed.
	void _SyncVelocity2d()
	{
		if(_body != null && GardenInfo.Exists)
		{
			_velocity2d = GardenInfo.Instance.SceneToCollisionDirection(_body.Velocity);
		}
	}
	
	void _SetVelocity(Vector3 vel)
	{
		if(_body != null)
		{
			_body.Velocity = vel;
		}
		
		_SyncVelocity2d();
	}
	
	void _SetAngularVelocity(Vector3 vel)
	{
		if(_body != null)
		{
			_body.AngularVelocity = vel;
		}
	}
	
	void _CheckStability()
	{
		// Stability needs two matching readings, so the first upright frame only records the axis.
		int orient = _GetUprightAxis();
		
		if(_uprightAxisId != 0 && _uprightAxisId == orient)
		{
			_isStable = true;
			
			if(_body != null)
			{
				// As we're upright, kill torque on my x and z axes.
				Vector3 angVel = _body.AngularVelocity;
				// Zeroing the x and z components leaves only spin about y, so a box resting on a
				// face is not tipped by residual rotation.
				angVel.x = angVel.z = 0f;
				_body.AngularVelocity = angVel;
			}
		}
		else
		{
			_isStable = false;
		}
		
		_uprightAxisId = orient;
	}
	
	/// <summary>
    /// Returns 0 if not a principal axis, otherwise 1=x, 2=y, 3=z, negative if we are inverted along this axis.
    /// </summary>
	int _GetUprightAxis()
	{
		int orient = 0;
		
		// Axes are checked in x, y, z order; with a tolerance near 1 at most one axis can pass.
		if(transform.right.y >= _uprightAxisTol)
		{
			orient = 1;
		}
		else if(transform.right.y <= -_uprightAxisTol)
		{
			orient = -1;
		}
		else if(transform.up.y >= _uprightAxisTol)
		{
			orient = 2;
		}
		else if(transform.up.y <= -_uprightAxisTol)
		{
			orient = -2;
		}
		else if(transform.forward.y >= _uprightAxisTol)
		{
			orient = 3;
		}
		else if(transform.forward.y <= -_uprightAxisTol)
		{
			orient = -3;
		}
		
		return orient;
	}
	
	void _UpdateStatic(float dt)
	{
		_CheckStatic();
		
		if(_isStatic)
		{
			_staticTimer += dt;
			
			if(_isCheckStaticDeath)
			{
				// With a 2 s death time and 0.02 s frames this fires after about 101 static
				// frames; the _pIsDying check stops StartDeath from being repeated each frame
				// after that.
				if(_staticTimer > _staticDeathTime)
				{
					if(_item != null)
					{
						// Only start death if not already dying.
						if(!_item._pIsDying)
						{
							_item.StartDeath();
						}
					}
					else
					{
						// If no item just deactivate.
						gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			_staticTimer = 0f;
		}
	}
	
	void _CheckStatic()
	{
		float deltaPos = (Position - _oldPos).magnitude;
		// Comparing against the previous late update makes both tolerances per frame, not per
		// second.
		float deltaRot = Quaternion.Angle(Rotation, _oldRot);
		
		if(deltaPos <= _deltaPositionZeroTol && deltaRot <= _deltaRotationZeroTol)
		{
			_isStatic = true;
		}
		else
		{
			_isStatic = false;
		}
		
		_oldPos = Position;
		_oldRot = Rotation;
	}
	
	void FindGroundMaterial(bool isFast)
	{
		GardenMaterialId matId;
		
		// The fast path, or having no body, uses the grass material without querying the ground
		// height.
		if(isFast || _body == null)
		{
			matId = GardenMaterialId.Grass;
		}
		else
		{
			GardenInfo.Instance.GetGroundInfo(_body.Position, out _groundHeight, out matId, false);
		}
		
		if(GardenMaterialManager.Exists)
		{
			_groundMaterial = GardenMaterialManager.Instance.GetMaterial(matId);
		}
		else
		{
			_groundMaterial = null;
		}
	}
	
	Vector3 _GetLowestPoint()
	{
		Vector3 lowestPoint = Vector3.zero;
		
		// When stable on a box, the lowest point is the centre of the downward face: upright axis
		// 2 with extents (1, 0.5, 1) gives Position + Rotation * (0, -0.5, 0).
		if(_groundCollider.Shape == ColliderShape.Box && _isStable)
		{
			// If stable, we only need to check against one axis
			// corner, rather than all four. But GetLowestPoint() can't do this, only
			// the user can know that we don't need proper GetLowestPoint().
			
			switch(_uprightAxisId)
			{
			case 1:
				lowestPoint = Vector3.left;
				break;
			case 2:
				lowestPoint = Vector3.down;
				break;
			case 3:
				lowestPoint = Vector3.back;
				break;
			case -1:
				lowestPoint = Vector3.right;
				break;
			case -2:
				lowestPoint = Vector3.up;
				break;
			case -3:
				lowestPoint = Vector3.forward;
				break;
			}
		
			lowestPoint = _body.Position + _body.Rotation * Vector3.Scale(lowestPoint, _groundCollider.Extents);
		}
		else
		{
			// Full check.
			lowestPoint = _groundCollider.GetLowestPoint(_body.Position, _body.Rotation);
		}
		
		return lowestPoint;
	}
	
	void _DoGroundCollision0()
	{
		FindGroundMaterial(true);
		
		// Quality 0 treats the item as a sphere of the cached radius.
		Vector3 lowestPoint = _body.Position + _groundColliderLowQualityRadius * Vector3.down;
		float penetration = _groundHeight - lowestPoint.y;
		// Zero penetration, meaning exact touching, counts as contact.
		if(penetration >= 0f && GardenInfo.Instance != null)
		{
			_groundContactPos = lowestPoint;
			_groundContactPos.y = _groundHeight;
			
			if(_body.Velocity.y < 0f)
			{
				// Bounce - not friction !!!
				float impulseMag = PhysicsHelper.ComputeCollisionImpulse(_body.Mass, float.MaxValue, _body.Velocity.y, 0f, 0f);
				_body.ApplyImpulse(impulseMag * Vector3.up);
			}
			
			_isOnGround = true;
		}
		else
		{
			_isOnGround = false;
		}
	}
	
	void _DoGroundCollision1()
	{
		FindGroundMaterial(IsForceFastFindGroundMaterial);
		
		Vector3 lowestPoint = _GetLowestPoint();
		
		float penetration = _groundHeight - lowestPoint.y;
		if(penetration >= 0f && GardenInfo.Instance != null)
		{
			_groundContactPos = lowestPoint;
			_groundContactPos.y = _groundHeight;
			
			float friction = (_groundMaterial != null) ? _groundMaterial.Friction : DEFAULT_FRICTION;
			RigidBody3d.DoCollisionResponse(_body, GardenInfo.Instance.GroundBody3d, Vector3.up,
				_groundContactPos, penetration, _bounce, friction);
			
			_isOnGround = true;
		}
		else
		{
			_isOnGround = false;
		}
	}
	
	// Only four contact points, so be careful.
	void _DoGroundCollision2()
	{
		FindGroundMaterial(IsForceFastFindGroundMaterial);
		
		int numberUsed = _groundCollider.GetLowestPoints(_body.Position, _body.Rotation, _groundContactPoints);
		
		// Penetration is measured at the first returned point only, and all four entries,
		// including those past numberUsed, are set to ground height.
		float penetration = _groundHeight - _groundContactPoints[0].y;
		if(penetration >= 0f && GardenInfo.Instance != null)
		{
			_groundContactPoints[0].y = _groundContactPoints[1].y = _groundContactPoints[2].y = _groundContactPoints[3].y = _groundHeight;
			_groundContactPos = _groundContactPoints[0];
			
			float friction = (_groundMaterial != null) ? _groundMaterial.Friction : DEFAULT_FRICTION;
			RigidBody3d.DoCollisionResponse2(_body, GardenInfo.Instance.GroundBody3d, Vector3.up,
				_groundContactPoints, numberUsed, penetration, _bounce, friction);
			
			_isOnGround = true;
		}
		else
		{
			_isOnGround = false;
		}
	}
	
	void _DoGroundDrag(float dt)
	{
		if(_isOnGround && _groundMaterial != null && _body != null)
		{
			Vector3 velXZ = _body.Velocity;
			velXZ.y = 0f;
			
			// The drag is quadratic in horizontal speed: Drag 0.5 at speed 2 gives force 2 against
			// the motion, and zero speed gives no force because normalized returns zero.
			float dragMag = _groundMaterial.Drag * velXZ.sqrMagnitude;
			Vector3 dragForce = -dragMag * velXZ.normalized;
			
			// Applying the force at the contact point rather than the centre can also add torque.
			_body.ApplyForceAtPosition(dragForce, _groundContactPos, dt);
		}
	}
	
	void _DoWallCollisionResponse(float dt)
	{
		Vector2 dpos;
		Vector2 dvel;
		// The 2D correction is converted to scene directions; position is shifted directly instead
		// of going through the integrator.
		_wallCollider.DoSimpleCollisionResponse(_bounce, _wallFriction, out dpos, out dvel);
		if(_body != null && GardenInfo.Instance != null)
		{
			Vector3 dpos3 = GardenInfo.Instance.CollisionToSceneDirection(dpos);
			Vector3 dvel3 = GardenInfo.Instance.CollisionToSceneDirection(dvel);
			
			// Position is just moved.
			_body.Position += dpos3;
			
			_body.Velocity += dvel3;
		}
	}
	
	/// <summary>
	/// Shared by every instance to avoid an allocation per hit, and fully overwritten on each call.
	/// </summary>
	static RigidBody3d _otherBody = new RigidBody3d();
	
	void OnCollision(float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos, Collider2d otherCollider)
	{
		if(_body == null)
		{
			return;
		}
		
		if(!GardenInfo.Exists)
		{
			return;
		}
		
		Vector3 hitPos3 = GardenInfo.Instance.CollisionToScenePoint(hitPos);
		Vector3 hitDir3 = GardenInfo.Instance.CollisionToSceneDirection(hitDir);
		
		// Create a temp body - only needs mass and position, velocity, angular velocity at the moment.
		_otherBody.SetSphereMass(hitMass, otherCollider.Bounds.Extents.magnitude);
		_otherBody.Position = hitPos3;
		_otherBody.Rotation = Quaternion.identity;
		_otherBody.Velocity = hitSpeed * hitDir3;
		_otherBody.AngularVelocity = Vector3.zero;
		
		// The hit direction serves as contact normal, with zero penetration, bounce and friction.
		RigidBody3d.DoCollisionResponse(_body, _otherBody, hitDir3, hitPos3, 0f, 0f, 0f);
	}
	
	void OnCollisionEvent(GardenItem item, float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos, Collider2d otherCollider)
	{
		OnCollision(hitMass, hitSpeed, hitDir, hitPos, otherCollider);
	}
}
