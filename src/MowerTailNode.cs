using UnityEngine;
using MirevexPhysics;

/// <summary>
/// Abstract base for one tail segment. It acts as the anchor for the next segment and owns a 2D
/// collider whose contacts become walls for its rolling particle.
/// </summary>
public abstract class MowerTailNode : MonoBehaviour, IMowerTailNodeAnchor, Collider2d.IOwner
{
	protected MowerTail _tail;

	private int _nodeId;
	private IMowerTailNodeAnchor _anchor;

	// physics objects
	protected RollingParticle _rp;
	private Plane _groundPlane;
	
	// constraints
	private float _wantLength;				// desired distance from anchor node
	private float _maxAngle;				// max angular deviation allowed from anchor
	private float _posSmoothRate;			// smoothing coefficient

	private Vector3 _constraintAccel;		// acceleration caused by the constraints

	private Bounds _nodeBounds;

	// upwards constraint
	private float _upConstraintSpring;
	private float _upConstraintDamping;
	private float _upConstraintSpeed;

	// collision
	private float _collisionRadius;
	protected Collider2d _collider;
	private Transform2d _colliderTransform;
	private Vector2 _colliderVelocity;


	//
	// Node-specific behaviour implemented by child nodes
	//

	protected abstract void OnAwake();
	protected abstract void OnUpdate(float dt);
	protected abstract void OnRefreshCollider();
	protected abstract void OnRefreshTailParams();

	//
	// IMowerTailNodeAnchor
	//

	Vector3 IMowerTailNodeAnchor.Position { get { return Position; } }
	Quaternion IMowerTailNodeAnchor.Rotation { get { return Rotation; } }
	Vector3 IMowerTailNodeAnchor.Up { get { return Up; } }
	Vector3 IMowerTailNodeAnchor.Forward { get { return Forward; } }
	Vector3 IMowerTailNodeAnchor.Velocity { get { return Velocity; } }

	//
	// Collider2d.IOwner
	//
	Transform2d Collider2d.IOwner.Transform { get { return _colliderTransform; } }
	Vector2 Collider2d.IOwner.Velocity { get { return _colliderVelocity; } }

	// Nodes are never static
	bool Collider2d.IOwner.IsStatic { get { return false; } }

	// Nodes are never small
	bool Collider2d.IOwner.IsSmall { get { return false; } }

	bool Collider2d.IOwner.IsEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	int Collider2d.IOwner.Layer { get { return gameObject.layer; } }

	void Collider2d.IOwner.OnAddRemove(CollisionWorld2d world, bool isAdd)
	{
		if(isAdd)
		{
			world._pOnBeginCollisionDetection += OnBeginCollisionDetection;
			world._pOnEndCollisionDetection += OnEndCollisionDetection;
		}
		else
		{
			world._pOnBeginCollisionDetection -= OnBeginCollisionDetection;
			world._pOnEndCollisionDetection -= OnEndCollisionDetection;
		}
	}

	bool Collider2d.IOwner.OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result)
	{
		// proper collision resolution is done in OnEndCollisionDetection
		return true;
	}

	void Collider2d.IOwner.OnBeginContact(Collider2d otherCollider)
	{
		// not used yet
	}

	void Collider2d.IOwner.OnEndContact(Collider2d otherCollider)
	{
		// not used yet
	}
	//
	// Properties
	//
	public MowerTail Tail { get { return _tail; } }
	public int _pNodeId { get { return _nodeId; } }

	private RollingParticle.WallCollisionParams _wallCollisionParams { get { return (_tail != null) ? _tail.WallCollisionParams : null; } }

	private Vector3 _bodyPosition
	{
		get { return (_rp != null) ? _rp.Position : Vector3.zero; }
		set { if(_rp != null) _rp.Position = value; }
	}

	private Quaternion _bodyRotation
	{
		get { return (_rp != null) ? _rp.Rotation : Quaternion.identity; }
		set { if(_rp != null) _rp.Rotation = value; }
	}

	private Vector3 _bodyUp
	{
		get { return (_rp != null) ? _rp.TransformUp : Vector3.zero; }
		set { if(_rp != null) _rp.TransformUp = value; }
	}
	
	private Vector3 _bodyForward
	{
		get { return (_rp != null) ? _rp.TransformForward : Vector3.zero; }
		set { if(_rp != null) _rp.TransformForward = value; }
	}

	private Vector3 _bodyVelocity
	{
		get { return (_rp != null) ? _rp.Velocity : Vector3.zero; }
		set { if(_rp != null) _rp.Velocity = value; }
	}
	private Vector3 _bodyGroundVel
	{
		get { return (_rp != null) ? _rp.GroundVelocity : Vector3.zero; }
	}
	protected float _bodyMass
	{
		get { return (_rp != null) ? _rp.Mass : 0.0f; }
		set { if(_rp != null) _rp.Mass = value; }
	}
	private Vector3 _bodyGravity
	{
		get { return (_rp != null) ? _rp.Gravity : Vector3.zero; }
		set { if(_rp != null) _rp.Gravity = value; }
	}

	// node state
	public Vector3 Position { get { return _bodyPosition; } set { _bodyPosition = value; } }
	public Quaternion Rotation { get { return _bodyRotation; } set { _bodyRotation = value; } }
	public Vector3 Up { get { return _bodyUp; } set { _bodyUp = value; } }
	public Vector3 Forward { get { return _bodyForward; } set { _bodyForward = value; } }
	public Vector3 Velocity { get { return _bodyVelocity; } set { _bodyVelocity = value; } }
	public Vector3 GroundVelocity { get { return _bodyGroundVel; } }

	// node properties
	public Vector3 Gravity { get { return _bodyGravity; } set { _bodyGravity = value; } }
	public float _pCollisionMass { get { return _bodyMass * _tail._pNodeCollisionMassMultiplier; } }
	public float StaticFriction { set { if(_rp != null) _rp._staticFriction = value; } }
	public float DynamicFriction { set { if(_rp != null) _rp._dynamicFriction = value; } }
	public Bounds NodeBounds { get { return _nodeBounds; } set { _nodeBounds = value; } }
	public float UpConstraintSpring { set { _upConstraintSpring = value; } }
	public float UpConstraintDamping { set { _upConstraintDamping = value; } }
	public float UpConstraintSpeed { set { _upConstraintSpeed = value; } }


	//
	// MonoBehaviour lifecycle
	//

	private void Awake()
	{
		// create physics stuff
		_rp = new RollingParticle();
		if(_rp != null)
		{
			_rp.IsAirAllowed = true;
			_rp.OnGroundTolerance = 0.01f;
		}

		// construct collider object
		_collider = new Collider2d(this);

		// init child node
		OnAwake();
	}

	private void Start()
	{
		InitGroundPlane();
		if(_collider != null)
			_collider.Initialise(ColliderShape.Sphere, Vector2.zero, Vector2.one, false);
	}

	//
	// Public interface
	//

	public void SetTail(MowerTail tail, int nodeId, IMowerTailNodeAnchor anchor)
	{
		_tail = tail;
		_nodeId = nodeId;
		_anchor = anchor;

		RefreshTailParams();
		InitPosition();
	}

	// Copy properties from the tail (or use default values if no tail)
	public void RefreshTailParams()
	{
		if(_tail == null)
			return;

		InitGroundPlane();

		// constraints
		_wantLength = _tail._nodeLength;
		// The first node can use its own angle limit, because it hangs directly off whatever leads
		// the tail rather than off another node.
		_maxAngle = _nodeId == 0 ? _tail._pFirstNodeMaxAngle : _tail._nodeMaxAngle;
		_posSmoothRate = _tail._nodePosSmoothRate;

		// physics
		StaticFriction = _tail._nodeStaticFriction;
		DynamicFriction = _tail._nodeDynamicFriction;

		// constraint-to-up parameters
		_upConstraintSpring = _tail._nodeUpConstraintSpring;
		_upConstraintDamping = _tail._nodeUpConstraintDamping;
		// Converts miles per hour to metres per second. For example, 10 mph gives 4.4704 m/s.
		_upConstraintSpeed = _tail._nodeUpConstraintSpeedMph * MowerConstants.MPH_TO_METERS_PER_SEC;

		_bodyGravity = _tail.Gravity;

		// The box sits on the ground and extends forward by one node length. For example, length 2
		// and height 1 give centre (0, 0.5, 1) and size (width, 1, 2).
		_nodeBounds = new Bounds(new Vector3(0.0f, 0.5f * _tail._nodeHeight, 0.5f * _tail._nodeLength),
			new Vector3(_tail._nodeWidth, _tail._nodeHeight, _tail._nodeLength));

		_collisionRadius = _tail._nodeCollisionRadius;

		OnRefreshTailParams();
	}

	private void InitGroundPlane()
	{
		if(_tail != null)
			_groundPlane = new Plane(Vector3.up, _tail.GroundHeight);
	}

	public void InitPosition()
	{
		// init ground position with anchor's position
		_bodyPosition = _anchor.Position - _anchor.Forward;
		_bodyRotation = _anchor.Rotation;

		// With dt 0, smoothing scales the correction to zero and the constraint acceleration is
		// left unchanged, so this step only realigns velocity and forward.
		ConstrainToAnchor(0.0f);
		UpdateTransform();
	}

	//
	// Property updates
	//

	// for manual update calls
	public void ManualUpdate(float dt)
	{
		InternalUpdate(dt);
	}

	/// <summary>
	/// Physics runs before the constraints so that the constraint has the final say on distance and
	/// angle each step. The transform is written after both.
	/// </summary>
	private void InternalUpdate(float dt)
	{
		// collisions and physics
		UpdatePhysics(dt);

		// positional constraints
		ConstrainToAnchor(dt);

		// update transform
		UpdateTransform();

		OnUpdate(dt);
	}

	//
	// Collisions and physics
	//

	private void UpdatePhysics(float dt)
	{
		// do collisions
		if(_rp != null)
		{
			// ground
			_rp.DoGroundCollision(_groundPlane, dt);

			// walls
			_rp.DoWallCollision(_wallCollisionParams, dt);

			// friction
			_rp.DoFriction(dt);

			// apply velocity
			_rp.IntegratePosition(dt);

			// feedback info
			if(_tail != null) _tail.OnCollisionImpulse(_rp.wallImpulse.magnitude / _rp.Mass);
		}
	}

	//
	// Positional constraints
	//

	private void ConstrainToAnchor(float dt)
	{
		ConstrainToAnchor(_anchor, dt);
	}

	private void ConstrainToAnchor(IMowerTailNodeAnchor anchor, float dt)
	{
		ConstrainToAnchor(anchor.Position, anchor.Up, anchor.Forward, anchor.Velocity, dt);
	}

	// step the constraint, using the anchor vectors and velocity as source
	private void ConstrainToAnchor(Vector3 anchorPos, Vector3 anchorUp, Vector3 anchorFwd, Vector3 anchorVel, float dt)
	{
		//
		// distance constraint
		//

		// vector from anchor to me
		Vector3 dirVec = anchorPos - _bodyPosition;
		// The distance is measured in the horizontal plane only, so height differences on slopes
		// do not stretch the tail.
		dirVec.y = 0.0f;

		// actual distance from anchor
		float actualLength = dirVec.magnitude;

		// direction from anchor to me
		dirVec.Normalize();

		// correct position
		Vector3 newPos = _bodyPosition + (actualLength - _wantLength) * dirVec;

		//
		// angle constraint
		//

		// 'sideways' direction of the anchor
		Vector3 sideVec = Vector3.Cross(anchorFwd, dirVec);

		// projection onto anchor's up vector
		// (note, this is also based on the clamped length, whereas if we based on the
		//  current length, we'd probably get more physically consistent anticipation)
		float angle = Vector3.Dot(sideVec, anchorUp);
		// The dot product of two unit vectors lies within [-1, 1], which is the range Asin needs.
		// The angle is measured in radians, so _maxAngle must be in radians too.
		angle = Mathf.Asin(angle);	//convert to angle

		// how much correction do we need?
		float angleCorrection = 0.0f;
		if(angle > _maxAngle) angleCorrection = angle - _maxAngle;
		else if(angle < -_maxAngle) angleCorrection = angle + _maxAngle;

		// apply angle correction
		if(angleCorrection != 0.0f)
		{
			newPos -= anchorPos;
			// This rotates about the anchor's up axis by just the overshoot, leaving the node
			// exactly on the angle limit.
			newPos = MathHelper.RotateVector3(newPos, anchorUp, -angleCorrection);
			newPos += anchorPos;
		}

		//
		// Position smoothing
		//

		// get 3d position difference to add
		newPos -= _bodyPosition;
		float posMag = newPos.magnitude;
		if(posMag > 0.0f)
		{
			// normalised
			newPos *= 1.0f / posMag;

			// smooth factor based on 'pos smoothing coeff'
			float smoothFactor = _posSmoothRate * dt;
			// The factor is clamped at 1 so that a large dt or a large rate never overshoots the
			// target position.
			if(smoothFactor > 1.0f)
				smoothFactor = 1.0f;

			// scale magnitude by smooth factor
			posMag *= smoothFactor;

			// scale vec by smoothed magnitude
			newPos *= posMag;
		}

		// apply position correction
		_bodyPosition += newPos;

		//
		// update velocity to constrain
		//

		// refresh anchor directional vector to new position, and strip vertical axis
		dirVec = anchorPos - _bodyPosition;
		dirVec.y = 0.0f;
		dirVec.Normalize();

		// projection of anchor velocity onto new direction vector
		// (to preserve close to existing velocity, as we only do this due to stretching)
		float projVel = Vector3.Dot(anchorVel, dirVec);

		// current velocities with length component stripped
		Vector3 newVel = MathHelper.ClipVector3(_bodyVelocity, dirVec);

		// add lost 'along' velocity of new anchored position
		newVel += projVel * dirVec;

		// handle angular constraint velocities
		if(angleCorrection != 0.0f)
		{
			// construct vector pointing left from dirVec
			Vector3 leftVec = new Vector3(dirVec.z, 0.0f, -dirVec.x);

			float newLeftProj = Vector3.Dot(newVel, leftVec);
			float anchorLeftProj = Vector3.Dot(anchorVel, leftVec);

			// make sure left component of velocity is away from the hinge point
			if((angleCorrection > 0.0f && newLeftProj < anchorLeftProj) || (angleCorrection < 0.0f && newLeftProj > anchorLeftProj))
				newVel += (anchorLeftProj - newLeftProj) * leftVec;
		}

		// calc constraint acceleration (for maybe reporting to physics model?)
		if(dt > 0.0f)
		{
			// Skipped when dt is 0, so InitPosition never divides by zero.
			_constraintAccel = (newVel - _bodyVelocity) / dt;
		}

		// apply resulting velocity
		_bodyVelocity = newVel;

		//
		// Update constraint vectors
		//

		_bodyForward = dirVec;

		// match up constraint
		ConstrainToAnchorUp(anchorPos, anchorUp, anchorFwd, anchorVel, dt);
	}

	private void ConstrainToAnchorUp(Vector3 anchorPos, Vector3 anchorUp, Vector3 anchorFwd, Vector3 anchorVel, float dt)
	{
		// how much are we off the up constraint?
		float upPosDelta = Vector3.Dot(_bodyPosition - anchorPos, anchorUp);
		float upVelDelta = Vector3.Dot(_bodyVelocity - anchorVel, anchorUp);

		// calc a corrective force
		float force = -_upConstraintSpring * upPosDelta - _upConstraintDamping * upVelDelta;

		if(_rp != null)
		{
			// attenutate based on rolling speed (too fast means we're off the ground and
			// doesn't make sense to constrain up/down motion)
			float groundVelMag = _rp.GroundVelocity.magnitude;
			if(groundVelMag < _upConstraintSpeed)
				force = MathHelper.Lerp(0.0f, force, _upConstraintSpeed, 0.0f, groundVelMag);
			else
				force = 0.0f;

			// apply up constraint force
			_rp.ApplyForce(force * anchorUp, dt);
		}
	}

	//
	// Transform
	//

	private void UpdateTransform()
	{
		transform.position = _bodyPosition;
		transform.rotation = _bodyRotation;
	}

	//
	// Collision
	//
	protected void RefreshCollider()
	{
		if(_collider != null)
		{
			Vector2 offset = new Vector2(_nodeBounds.center.x, _nodeBounds.center.z);
			Vector2 size = new Vector2(_collisionRadius, _collisionRadius);
			// The vector taken from the bounds centre is passed as the first argument and the
			// radius pair as the second.
			_collider.Initialise(ColliderShape.Sphere, offset, size, false);
		}

		OnRefreshCollider();
	}

	public void ApplyImpulse(Vector3 impulse, bool isUseMass = true)
	{
		if(_rp != null)
			_rp.ApplyImpulse(impulse, isUseMass);
	}

	private void OnBeginCollisionDetection()
	{
		// Collider state is copied from the body at the start of each detection pass, and the
		// walls are cleared so that only this pass's contacts become walls.
		_colliderTransform.Position = GardenInfo.Instance.SceneToCollisionPoint(_bodyPosition);
		_colliderTransform.Rotation = GardenInfo.Instance.SceneToCollisionRotation(_bodyRotation.eulerAngles);
		_colliderVelocity = GardenInfo.Instance.SceneToCollisionDirection(_bodyVelocity);

		_collider.OnOwnerPositionChanged();

		_rp.ResetWalls();
	}

	private void OnEndCollisionDetection(float dt)
	{
		foreach(Contact2d contact in _collider.ContactList)
		{
			Collider2d otherCollider = contact.GetOtherCollider(_collider);

			if(otherCollider == null) continue;
			// Only static, enabled and solid colliders become walls. Contacts with other moving
			// bodies are ignored here.
			if(!otherCollider.IsStatic) continue;
			if(!otherCollider.IsEnabled) continue;
			if(!otherCollider.IsSolid) continue;

			Vector3 point = GardenInfo.Instance.CollisionToScenePoint(contact.GetPosition(_collider));
			Vector3 normal = GardenInfo.Instance.CollisionToSceneDirection(contact.GetNormal(_collider));
			_rp.AddWall(point, normal, 0.0f);
		}
	}

	//
	// Debugging
	//

	public void DebugDraw()
	{
		Color col = Color.green;
		if(_rp != null)
		{
			if(_rp.IsLocked)
			{
				col = Color.blue;
			}
			else if(_rp.IsSlipping)
			{
				col = Color.red;
			}
		}

		if(_anchor != null)
		{
			Debug.DrawLine(_bodyPosition + 0.5f*_bodyUp, _anchor.Position + 0.5f*_anchor.Up, col);
		}

		if(_collider != null && GardenInfo.Instance != null)
		{
			_collider.DebugRenderShape(GardenInfo.Instance.CollisionToScenePoint, col);
		}
	}
}
