using MirevexPhysics;
using UnityEngine;
using System.Collections.Generic;

public class MowerTailItemContainer : MowerTailNode
{
	#region Private Attributes
	private List<MowerTailItem> _items;
	private	float _maxSize;						// maximum size limit (in m^3)
	private float _currSize;					// cached size value for performance reason (in m^3)
	private Vector3 _itemGravity;				// gravitational pull force
	private float _zeroGravityNodeSpeed;		// in m/s
	private float _maxItemWobbleAngle;			// max angle of rotation deviation from base item orientation in order to create a row effect
	private float _maxItemWobbleSpeed;			// effective maximum wobble speed for an item within container space, in wobble periods per second
	private float _maxItemWobbleNodeSpeed;		// max node speed cap that effects item wobble params, in m/s
	private float _itemWobblePos;
	#endregion

	#region Internal Accessors
	private int _numItems
	{
		get { return ( ( _items != null ) ? _items.Count : 0 ); }
	}
	#endregion

	#region Accessors
	public float MaxSize
	{
		get { return _maxSize; }
		set { _maxSize = value; }
	}
	public float CurrentSize
	{
		get { return _currSize; }
	}
	public float RemainingSize
	{
		get { return _maxSize - _currSize; }
	}
	public float MaxItemWobbleAngle
	{
		get { return _maxItemWobbleAngle; }
	}
	public float ItemWobbleParam
	{
		get { return ( _itemWobblePos * 2.0f * Mathf.PI ); }// convert from [0-1] range to [0-2pi] range
	}
	#endregion

	#region Inherited Functions
	protected override void OnAwake()
	{
		// setup new pool of items
		_items = new List<MowerTailItem>();
	}
	
	protected override void OnUpdate( float dt )
	{
		// apply movement computations to all contained items		
		UpdateItems( dt );
	}
	
	protected override void OnRefreshCollider()
	{
		if( ( _collider != null ) && ( GardenInfo.Instance != null ) )
		{
			if( _numItems > 0 )
			{
				// add to garden world...
				if( GardenInfo.Instance.IsColliderAdded( _collider ) == false )
				{
					GardenInfo.Instance.AddCollider( _collider );
				}
			}
			else
			{
				// remove
				if( GardenInfo.Instance.IsColliderAdded( _collider ) == true )
				{
					GardenInfo.Instance.RemoveCollider( _collider );
					// Once the last item is gone the collider leaves the garden, and the walls are
					// marked for rebuilding.
					_rp.ResetWalls();//dirty-flag: to reset and reinit all obstacles into stage during the next garden-init() call...
				}
			}
		}
	}
	
	protected override void OnRefreshTailParams()
	{
		// refresh all local attributes
		if( _tail == null ) return;
		
		_maxSize = _tail._nodeSize;
		_itemGravity = ( -9.8f * Vector3.up );// fixed: we need this gravity to compute a down-hill stabalization acceleration effect that makes items unit-velocity relative to the ground
		// 1 mph is 0.44704 m/s.
		_zeroGravityNodeSpeed = ( _tail._zeroGravityNodeSpeedMph * MowerConstants.MPH_TO_METERS_PER_SEC );// convert mph to mps units
		_maxItemWobbleAngle = ( _tail._wobbleAngleDegrees * Mathf.Deg2Rad );
		_maxItemWobbleSpeed = ( 1.0f / _tail._wobblePeriod );
		_maxItemWobbleNodeSpeed = ( _tail._maxWobbleNodeSpeedMph * MowerConstants.MPH_TO_METERS_PER_SEC );
	}
	#endregion

	#region Public Functions
	public void OnItemParented( MowerTailItem item )
	{
		if( ( _items != null ) && ( item != null ) )
		{
			_items.Add( item );
			RefreshCurrentSize();
			RefreshCollider();
		}
	}
	
	public void OnItemUnparented( MowerTailItem item )
	{
		if( ( _items != null ) && ( item != null ) )
		{
			_items.Remove( item );
			RefreshCurrentSize();
			RefreshCollider();
		}
	}

	public MowerTailItem ChooseRandomItem( float maxSize )
	{
		MowerTailItem item = null;
		
		int iId = -1;
		if( maxSize > 0f )
		{
			// select max node size while under size limit
			for( int nodeCntr=0; nodeCntr < _numItems; ++nodeCntr )
			{
				if( _items[ nodeCntr ].Size < maxSize )
				{
					// Keeps the largest item strictly smaller than maxSize; returns null if none
					// fits.
					if( ( iId < 0 ) || ( _items[ iId ].Size < _items[ nodeCntr ].Size ) )
					{
						iId = nodeCntr;
					}
				}
			}
		}
		else
		{
			// select random item
			iId = Random.Range( 0, _numItems );
		}
		
		if( ( 0 <= iId ) && ( iId < _numItems ) )
		{
			item = _items[ iId ];
		}
		
		return item;
	}
	#endregion

	#region Private Functions
	private void RefreshCurrentSize()
	{
		// Body mass is kept at least 1 so that an empty or very light container still has a
		// positive mass.
		float newBodyMass = _currSize = 0.0f;
		
		if( _items != null )
		{
			foreach( MowerTailItem item in _items )
			{
				_currSize += item.Size;
				newBodyMass += item.Mass;
			}
		}
		
		_bodyMass = Mathf.Max( newBodyMass, 1.0f );
	}
	
	private void UpdateItems( float dt )
	{
		// update all items movement
		if( _items != null )
		{
			int numItems = _numItems;
			float bodySpeed = GroundVelocity.magnitude;		// ground velocity holds the node's speed in its local-space for current frame
			
			// compute force effects
			float norm_gravityVelocity = MathHelper.Lerp( 0f, 1f, _zeroGravityNodeSpeed, 0f, bodySpeed );
			if( norm_gravityVelocity < 0f ) norm_gravityVelocity = 0f;
			Vector3 gravityForce = ( _itemGravity * norm_gravityVelocity );
			
			// compute wobble animation
			float itemWobbleSpeed = MathHelper.Lerp( 0f, 0f, _maxItemWobbleNodeSpeed, _maxItemWobbleSpeed, bodySpeed );
			if( itemWobbleSpeed > _maxItemWobbleSpeed ) itemWobbleSpeed = _maxItemWobbleSpeed;
			
			// apply wobble to all items (i.e. horizontal shift) - super fake simulation of item wobbling during node movement
			_itemWobblePos += ( itemWobbleSpeed * dt );
			
			// 1. apply movement force
			for( int itemCntr=0; itemCntr < numItems; itemCntr++ )
			{
				// ...apply movement as force
				_items[ itemCntr ].ApplyForce( gravityForce, dt, false );// fakely 'attract' item towards ground to reach a stable ground/unit speed state which towards the node's speed vector (Vector3.back). Note that item mass is not considered in this ficticious force.
				
				// ...item pair collision
				for( int otherItemCntr = ( itemCntr + 1 ); otherItemCntr < numItems; otherItemCntr++ )
				{
					MowerTailItem.DoItemPairCollision( _items[ itemCntr ], _items[ otherItemCntr ], dt );
				}
				
				// ...collision against container (body) box
				_items[ itemCntr ].DoNodeBoundsCollision( dt );// hard collisions
				
				// floor collision against ground plane (bottom-bounds) of current body box
				_items[ itemCntr ].DoGroundCollision( dt );
				
				// 2. integrate new position
				_items[ itemCntr ].Integrate( dt );
				
				// 3. update wobble animation
				_items[ itemCntr ].UpdateWobble( dt );
				
				// 4. post-update
				_items[ itemCntr ].PostUpdate();
			}
		}
	}
	#endregion
}
