using UnityEngine;

public class MowerTailItem : MonoBehaviour
{
	#region Public Attributes
	public float _size = 10.0f;				// item size, in m^3
	public float _mass = 1.0f;				// mass in kg
	public float _bounce = 0.5f;			// collision bounce [0.0 - 1.0] where 0.0 = no bounce (fully damp out) and 1.0 = full bounce
	public float _hardness = 0.1f;			// collison hardness [0.0 - 1.0] where 0.0 = fully soft (no deformation) and 1.0 = fully hard (full deformation)
	public float _friction = 1.0f;
	#endregion

	#region Constants
	private const float _maxBoundsOverlapResolveSpeed = 10.0f;	// in m/sec = 10 m/sec = 36 km/h = 22 mph
	private const float _maxAllowedPenetration = 0.01f;			// in meters
	#endregion

	#region Private Attributes
	private Transform _originalParentTfm;
	private MowerTailItemContainer _parentNode;				// node space this item belongs to (can change as it gets rejected between spaces)
	private SimpleTransform _transformNs;		// simple transform in node space
	private Bounds _bounds;						// item bounds in local-space
	private Bounds _boundsNs;					// item bounds in node-space (aabb in node-space)
	private Vector3 _velocity;					// local-space velocity in m/sec
	private Vector3 _angVelocity;				// local-space angular velocity in rad/sec
	private Vector3 _baseEulerAngles;			// base rotation for wobbling purposes
	private float _wobbleParamOffsetX;			// wobble rotation parameter offset (x)
	private float _wobbleParamOffsetY;			// wobble rotation parameter offset (y)
	private float _wobbleParamOffsetZ;			// wobble rotation parameter offset (z)
	private bool _isCollected;					// flag indicating the item has been collected
	private bool _wasEjected;					// flag indicating the item was ejected from the tail
	#endregion

	#region Accessors
	public float Size
	{
		get { return _size; }
	}
	public float Mass
	{
		get { return _mass; }
	}
	private float _invMass
	{
		// Infinite when _mass is 0; every mass-scaled force assumes a positive mass.
		get { return 1.0f / _mass; }
	}

	public MowerTailItemContainer ParentNode
	{
		get { return _parentNode; }
		set { SetParentNode( value ); }
	}
	public Bounds bounds
	{
		get { return _bounds; }
	}	
	
	public bool _pIsCollected
	{
		get { return _isCollected; }
		set { _isCollected = value; }
	}
	public bool _pWasEjected
	{
		get { return _wasEjected; }
		set { _wasEjected = value; }
	}
	#endregion

	#region Engine Functions
	void Awake()
	{
		// store original parent transform
		_originalParentTfm = transform.parent;

		// extract bounds
		MeshFilter mshFilter = GetComponentInChildren<MeshFilter>();
		if( mshFilter != null )
		{
			Mesh mesh = mshFilter.sharedMesh;
			if( mesh != null )
			{
				// Bounds are scaled by the world scale of the mesh holder so item sizes are in
				// metres regardless of the model's import scale.
				_bounds.center = Vector3.Scale( mshFilter.transform.lossyScale, mesh.bounds.center );
				_bounds.extents = Vector3.Scale( mshFilter.transform.lossyScale, mesh.bounds.extents );
				
				InitBaseEulerAngles();
			}
		}
		
		// random init wobble param offsets
		_wobbleParamOffsetX = Random.Range( 0.0f, Mathf.PI * 2.0f );
		_wobbleParamOffsetY = Random.Range( 0.0f, Mathf.PI * 2.0f );
		_wobbleParamOffsetZ = Random.Range( 0.0f, Mathf.PI * 2.0f );
	}
	#endregion
	
	#region Public Functions
	public void OnRestoreState()
	{
		// reset internal states to make this item collectible again
		if( _parentNode != null )
		{
			// Removing through the tail lets the container drop the item from its list and size
			// totals before the flags are cleared.
			_parentNode.Tail.RemoveItem( this );
		}
		_isCollected = false;
		_wasEjected = false;
	}
	#endregion

	#region Private Functions
	private void InitBaseEulerAngles()
	{
		// setup base local-space rotation for item wobbling animation
		_baseEulerAngles = Vector3.zero;
		
		// rotate bounds in case item requires it
		float whDelta = ( _bounds.extents.y / _bounds.extents.x );
		float hdDelta = ( _bounds.extents.y / _bounds.extents.z );
		if( whDelta > hdDelta )
		{
			if( whDelta > 1.0f )
			{
				// rotate 90 deg on z-axis
				_baseEulerAngles.z = 90.0f;

				Vector3 newCenter = _bounds.center;
				// A 90 degree turn about z maps (x, y) to (-y, x) for the centre and swaps the x
				// and y extents.
				newCenter.x = -_bounds.center.y;
				newCenter.y = _bounds.center.x;
				_bounds.center = newCenter;
				
				Vector3 newExtents = _bounds.extents;
				newExtents.x = _bounds.extents.y;
				newExtents.y = _bounds.extents.x;
				_bounds.extents = newExtents;
			}
		}
		else if( hdDelta > 1.0f )
		{
			// rotate 90 deg on x-axis
			_baseEulerAngles.x = 90.0f;
			
			Vector3 newCenter = _bounds.center;
			// A 90 degree turn about x maps (y, z) to (-z, y) for the centre and swaps the y and z
			// extents.
			newCenter.y = -_bounds.center.z;
			newCenter.z = _bounds.center.y;
			_bounds.center = newCenter;
			
			Vector3 newExtents = _bounds.extents;
			newExtents.z = _bounds.extents.y;
			newExtents.y = _bounds.extents.z;
			_bounds.extents = newExtents;
		}
	}

	private void SetParentNode( MowerTailItemContainer node )
	{
		if( _parentNode != node )
		{
			if( _parentNode != null )
			{
				// The item goes back under its scene parent before the old container is told, so
				// the item list and transform hierarchy agree at every callback.
				transform.parent = _originalParentTfm;
				_parentNode.OnItemUnparented( this );
			}
			_parentNode = node;
			if( _parentNode != null )
			{
				transform.parent = _parentNode.transform;// - this node will now manage us in its space
				_parentNode.OnItemParented( this );
			}
		}
	}

	public void ApplyForce( Vector3 force, float dt, bool isUseMass = true )
	{
		// Without mass every item gets the same velocity change from the same force, whatever it
		// weighs.
		float massCoeff = ( ( isUseMass == true ) ? ( 1.0f / _mass ) : ( 1.0f ) );// noMass: when item is weightless or added to container directly (spawn in button)
		_velocity += ( massCoeff * dt * force );
	}
	
	public static void DoItemPairCollision( MowerTailItem itemA, MowerTailItem itemB, float dt )
	{
		if( itemA == null || itemB == null ) return;
		if( itemA._boundsNs.Intersects( itemB._boundsNs ) == false ) return;// no collision at all
		
		// compute impact parameters
		Vector3 impactNormal = Vector3.zero;// normal of collision impact [from a -:> b]
		float impactOverlap = 0.0f;			// non-zero value indicates overlap between the two bounding volumes [always a positive number]
		if( MirevexPhysics.PhysicsHelper.DoBoundsCollisionTest( itemA._boundsNs, itemB._boundsNs, out impactNormal, out impactOverlap ) == true )
		{
			// compute z-axis relative speed to evaluate whether we have a colliding-in or -out situation
			Vector3 unitVel = ( itemA._velocity - itemB._velocity );// relative velocity
			// Negative when the two boxes approach along the normal; only then is a bouncing
			// impulse added.
			float unitImpactSpeed = Vector3.Dot( unitVel, impactNormal );
			
			float massA = itemA._mass;
			float massB = itemB._mass;
			Vector3 impulse = Vector3.zero;// unit impulse - will be transformed into outgoing velocity change
			
			// main collision impact?
			if( unitImpactSpeed < 0.0f )
			{
				Vector3 outgoingCollisionImpulse = ( MirevexPhysics.PhysicsHelper.ComputeCollisionImpulse( massA, massB, unitImpactSpeed, 0.0f, itemA._bounce * itemB._bounce ) / dt ) * impactNormal;
				impulse += outgoingCollisionImpulse;
			}
			
			// overlapping? apply impulse to resolve overlap
			if( impactOverlap > 0.0f )
			{
				// re-compute new velocities including added-up outgoing collision impulses
				Vector3 outVelA = itemA._velocity + ( impulse * ( dt / massA ) );
				Vector3 outVelB = itemB._velocity - ( impulse * ( dt / massB ) );
				Vector3 outVel = ( outVelA - outVelB );
				float outImpactSpeed = Vector3.Dot( outVel, impactNormal );
				
				// compute how much penetration speed we can allow here based on bounding volume overlap
				float maxAllowedPenetrationSpeed = ( ( impactOverlap * itemA._hardness * itemB._hardness ) / dt );
				
				if( outImpactSpeed < maxAllowedPenetrationSpeed )
				{
					// add impulse to prevent overlapping/penetration
					Vector3 outgoingOverlapImpulse = ( MirevexPhysics.PhysicsHelper.ComputeRequiredImpulse( massA, massB, outImpactSpeed, 0.0f, maxAllowedPenetrationSpeed ) / dt ) * impactNormal;
					impulse += outgoingOverlapImpulse;
				}
			}
			
			// apply compound impulses
			itemA.ApplyForce( impulse, dt );
			itemB.ApplyForce( -impulse, dt );
		}
	}
	
	public void DoNodeBoundsCollision( float dt )
	{
		if( _parentNode != null )
		{
			Bounds bounds = _parentNode.NodeBounds;
			
			// compute outgoing collision impulse
			Vector3 force = Vector3.zero;
			force.x = ( CalculateNodeBoundsCollisionForce( bounds, 0, 1.0f, dt ) + CalculateNodeBoundsCollisionForce( bounds, 0, -1.0f, dt ) );
			force.y = ( CalculateNodeBoundsCollisionForce( bounds, 1, 1.0f, dt ) + CalculateNodeBoundsCollisionForce( bounds, 1, -1.0f, dt ) );
			force.z = ( CalculateNodeBoundsCollisionForce( bounds, 2, 1.0f, dt ) + CalculateNodeBoundsCollisionForce( bounds, 2, -1.0f, dt ) );
			ApplyForce( force, dt );
		}
	}
	private float CalculateNodeBoundsCollisionForce( Bounds bounds, int axisId, float normal, float dt )
	{
		float outForce = 0.0f;
		
		float itemCenterCoord = _transformNs.position[ axisId ];
		float itemExtent = 0.0f;
		
		float boundsCenterCoord = bounds.center[ axisId ];
		float boundsExtent = bounds.extents[ axisId ];
		
		// Positive when the item centre is past the wall on this side: for normal +1 it is the min
		// face minus the centre, for -1 the centre minus the max face. itemExtent is 0, so only
		// the centre point is tested.
		float cdelta = ( boundsCenterCoord - normal * boundsExtent - ( itemCenterCoord - normal * itemExtent ) ) * normal;
		if( cdelta > 0f )
		{
			float itemVelDir = _velocity[ axisId ];
			float velDir = ( itemVelDir * normal );
			// Only velocity heading further out through the wall is reflected; an item already
			// moving back inward gets no bounce force.
			if( velDir < 0.0f )
			{
				float proj = Mathf.Abs( _mass * itemVelDir );
				float bouncedProj = ( proj * ( 1.0f + _bounce ) );
				outForce += ( bouncedProj / dt * normal );
			}
			
			// ensure item is not gonna over-penetrate the walls when it enters the new frame
			if( cdelta > MowerTailItem._maxAllowedPenetration )
			{
				// move item out of the bounds using dampened correction impulse force
				{
					//note that item could have already been updated this frame...
					float item_velDir = ( _velocity[ axisId ] + outForce * _invMass * dt );// predict...
					item_velDir *= normal;
					
					// compute max allowed correction speed
					float max_item_velDir = ( cdelta / dt );// to prevent item from over-jumpimg the bounds
					
					if( max_item_velDir > MowerTailItem._maxBoundsOverlapResolveSpeed )
					{
						max_item_velDir = MowerTailItem._maxBoundsOverlapResolveSpeed;
					}
					
					// Compared in the wall-normal direction, so a correction is added only when
					// the predicted inward speed is below the wanted one.
					if( item_velDir < max_item_velDir )
					{
						outForce += ( _mass * ( max_item_velDir - item_velDir ) * normal / dt );
					}
				}
			}
		}
		
		return outForce;
	}
	
	public void DoGroundCollision( float dt )
	{
		if( _parentNode != null )
		{
			Vector3 outGroundForce = ComputeGroundCollisionForce( _parentNode.NodeBounds.min.y, dt );
			ApplyForce( outGroundForce, dt );
		}
	}
	
	private Vector3 ComputeGroundCollisionForce( float groundHeight, float dt )
	{
		Vector3 outForce = Vector3.zero;
		
		// Bottom face of the item's node-space box; the ground counts as touched once the floor
		// height is at or above it, so ceilingB is the penetration depth.
		float bottomB = ( _boundsNs.center.y - _boundsNs.extents.y );
		float ceilingB = ( groundHeight - bottomB );// * (+1) ; i.e. 1 * (-1) = -1 bounce, 1 * 0 = 0 force, 1 * 1 = +1 force
		
		if( ceilingB >= 0 )
		{
			if( _velocity.y < 0f )// note: no need to use collision normal unity since ground normal is always (0,1,0)
			{
				//convert precollision velocity into collision impulse for outgoing velocity
				float reverseSpeedY = ( -_bounce - 1f ) * _velocity.y;
				outForce.y = _mass * reverseSpeedY / dt;// out-collision
				
				//convert horizontal velocities into static friction (halts current velocity)
				float fr_maxStaticSpeed = ( _friction * outForce.y * _invMass * dt );// unit static friction speed
				
				// X
				reverseSpeedY = -_velocity.x;
				if( reverseSpeedY > fr_maxStaticSpeed ) reverseSpeedY = fr_maxStaticSpeed;
				else if( reverseSpeedY < -fr_maxStaticSpeed ) reverseSpeedY = -fr_maxStaticSpeed;
				outForce.x = _mass * reverseSpeedY / dt;//out-collision
				
				// Z
				reverseSpeedY = -_velocity.z;
				if( reverseSpeedY > fr_maxStaticSpeed ) reverseSpeedY = fr_maxStaticSpeed;
				else if( reverseSpeedY < -fr_maxStaticSpeed ) reverseSpeedY = -fr_maxStaticSpeed;
				outForce.z = _mass * reverseSpeedY / dt;//out-collision
			}
			
			// in case these scenario describes the very last frame, and we don't want to miss the next frame (after collision impulse has been applied)
			// cap ceilingB with max allowed speed to prevent too high jumping over step spaces
			if( ceilingB > MowerTailItem._maxAllowedPenetration )
			{
				//note that item could have already been updated this frame...
				Vector3 newVel = ( _velocity + outForce * _invMass * dt );// predict...
				
				// compute max allowed correction speed
				float max_item_velDir = ( ceilingB / dt );// to prevent item from over-jumpimg the bounds
				if( max_item_velDir > MowerTailItem._maxBoundsOverlapResolveSpeed )
				{
					max_item_velDir = MowerTailItem._maxBoundsOverlapResolveSpeed;//scale-down
				}
				
				if( newVel.y < max_item_velDir )
				{
					outForce.y += ( _mass * ( max_item_velDir - newVel.y ) / dt );
				}
			}
		}
		
		return outForce;
	}
	
	public void Integrate( float dt )
	{
		transform.localPosition += ( _velocity * dt );// translate
	}
	
	public void UpdateWobble( float dt )
	{
		if( _parentNode != null )
		{
			float ampl = _parentNode.MaxItemWobbleAngle;
			float parX = ( _parentNode.ItemWobbleParam + _wobbleParamOffsetX );	// wobbling rot-x param
			float parY = ( _parentNode.ItemWobbleParam + _wobbleParamOffsetY );	// wobbling rot-y param
			float parZ = ( _parentNode.ItemWobbleParam + _wobbleParamOffsetZ );	// wobbling rot-z param
			
			Vector3 euler = Vector3.zero;
			euler.x = ( Mathf.Sin( parX ) * ampl );
			euler.y = ( Mathf.Sin( parY ) * ampl );
			euler.z = ( Mathf.Sin( parZ ) * ampl );
			
			transform.localEulerAngles = ( _baseEulerAngles + ( euler * Mathf.Rad2Deg ) );
		}
	}
	
	public void PostUpdate()
	{
		SyncNodeSpace();// finally sync node-space variables with transform
	}
	#endregion

	#region Private Functions
	#region NodeSpace Functions
	private void SyncNodeSpace()
	{
		_transformNs.position = transform.localPosition;
		// Rotation is left out of the node-space box so wobble rotation never changes the
		// collision box.
		_transformNs.rotation = Quaternion.identity;// since it is moving as item's projection cross-section ...
		
		_boundsNs = MathHelper.TransformBounds( _transformNs, _bounds );
	}
	#endregion
	#endregion
}
