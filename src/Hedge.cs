using MirevexEngine;
using MirevexPhysics;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hedge that the mower splits where it cuts. Pieces made by a split point back to the hedge they
/// came from, and only the first hedge owns the garden item, health and score.
/// </summary>
public class Hedge : MonoBehaviour, GardenCollider.IOwner
{	
	/// <summary>
	/// Length of hedge that is worth one whole point unit.
	/// </summary>
	private const float UNIT_LENGTH = 4f;
	private const int UNIT_POINTS = 1;
	private const int UNIT_POINTS_TAIL_BONUS = 1;

	public float hedgeLength = 5;
	
	public ParticleSystem particlesOnHedgeDivide;
	
	public Mesh centerMeshRef = null;
	public Mesh endcapLeftRef = null;
	public Mesh endcapRightRef = null;
	public Mesh endcapLeftBustedRef = null;
	public Mesh endcapRightBustedRef = null;
	public bool leftEndBusted = false;
	public bool rightEndBusted = false;

	private MeshRenderer _mr = null;
	private MeshFilter _mf = null;
	
	private List<Hedge> _createdHedges;

	[SerializeField]
	private GardenItem _gardenItem = null;
	[SerializeField]
	private GardenCollider _collider = null;
	private float _colliderLength = 0;
	private float _endCapSize = 1;
	/// <summary>
	/// Collider thickness. A cut that starts within this distance of either end counts as hitting
	/// that end, so no thin sliver is left behind.
	/// </summary>
	public float _colliderWidth = 0.9f;
	
	private float _originalLength = 5;
	private float _currentCombinedLength = 5;
	private int _hedgeId = 0;
	private Hedge _creator = null;
	private Hedge _originalHedge = null;
	private Vector3 _originalPosition;
	/// <summary>
	/// Frame of the last cut. SubDivide ignores any cut that arrives within five frames of it.
	/// </summary>
	private int		_lastChopFrame = 0;

	#region GardenCollider.IOwner Functions

	/// <summary>
	/// The hedge only ever exposes one collider, at index 0.
	/// </summary>
	int GardenCollider.IOwner._pColliderCount
	{
		get { return _collider != null ? 1 : 0; }
	}

	GardenCollider GardenCollider.IOwner.GetCollider(int index)
	{
		return _collider != null && index == 0 ? _collider : null;
	}

	bool GardenCollider.IOwner.OnCollisionDetected(Collider2d myCollider,
	                                               Collider2d otherCollider,
	                                               Collision2d.Result result)
	{
		return OnCollisionDetected(myCollider, otherCollider, result);
	}

	void GardenCollider.IOwner.OnTriggerOverlapped(Collider2d myTrigger, Collider2d otherCollider, float dt)
	{
	}

	void GardenCollider.IOwner.OnTouched(Collider2d myCollider, Collider2d otherCollider)
	{
	}

	#endregion

	/// <summary>
	/// Setting the creator also walks up the creator chain to the first hedge. That hedge collects
	/// the subdivide reports, so the chain must end in a hedge whose creator is null.
	/// </summary>
	public Hedge _pCreator
	{
		get { return _creator; }
		set 
		{_creator = value; _originalHedge = _creator; while ( _originalHedge._pCreator != null ) _originalHedge = _originalHedge._pCreator;}
	}
	
	private static Utils.SimpleIntegerIdGenerator _hedgeIds = new Utils.SimpleIntegerIdGenerator();

	private void OnDestroy()
	{
		DestroyCreatedHedges();
		_managedInitTarget.OnDestroy();
	}

	private void OnDrawGizmos()
	{
		// Only do this in editor mode
		if ( Application.isPlaying ) return;
		
		// Check mesh filter and Generate
		if ( _mf == null )
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if ( mf == null )
				Generate();
			else if ( mf.sharedMesh == null )
				Generate();
		}	
	}
	
	private void OnDrawGizmosSelected()
	{
		// Limit length
		if ( hedgeLength < 0 ) 
			hedgeLength = 0;
		
		GizmosPlus.DrawBoundingBox(this.transform.position, 
			this.transform.rotation, 
			new Bounds(Vector3.zero, new Vector3(1.1f,1.5f,hedgeLength)));

	}
	
	/// <summary>
	/// breakScalarPercent is the cut centre as a fraction of the length, from 0 at one end to 1 at
	/// the other. mowerWidth is the cut length in the same units. With a length of 10, a fraction
	/// of 0.5 and a width of 2, the cut runs from 4 to 6.
	/// </summary>
	public void SubDivide(float breakScalarPercent, float mowerWidth, Vector3 worldPos, Collider2d culprit)
	{
		// A hedge that was cut away completely keeps its renderer disabled and cannot be cut again
		// until Reset.
		if ( !_mr.enabled )
			return;

		// Don't chop again within a few frames
		if ( Time.frameCount < _lastChopFrame + 5 )
			return;

		_lastChopFrame = Time.frameCount;
		
		// Paramters
		float breakWidth = mowerWidth;
		
		float breakCenter = hedgeLength * breakScalarPercent;
		float breakCenterLeft = breakCenter - mowerWidth*0.5f;
		float breakCenterRight = breakCenter + mowerWidth*0.5f;

		// Endcap meshes are authored at 100x scale, the same 0.01 factor that Generate applies.
		_endCapSize = endcapLeftRef.bounds.size.z * 0.01f;

		if ( particlesOnHedgeDivide != null )
		{
			Vector3 oldHedgeCenterPivot = transform.position - transform.forward * (hedgeLength * 0.5f) + transform.forward * breakCenter;
			particlesOnHedgeDivide.transform.position = oldHedgeCenterPivot;
			particlesOnHedgeDivide.Emit(5);
		}

		// The cut covers both end zones, so the whole piece is removed. Setting the length to 0
		// makes RefreshCollider return false, which leaves no collider path.
		if ( breakCenterLeft < _colliderWidth && breakCenterRight > hedgeLength - _colliderWidth )
		{
			// We hit the whole thing...
			// Disable Mesh
			hedgeLength = 0;
			_mr.enabled = false;
			RefreshCollider(true);
		}
		else if ( breakCenterLeft < _colliderWidth )
		{						
			// We hit the left side
			// Change mesh on this one
			// Defaults
			float oldLen = hedgeLength;
			// The left part is cut away. The piece is moved and shortened to what lies right of
			// the cut, minus room for two endcaps.
			float oldHedgeL = hedgeLength;
			// Pivot transform at end of hedge
			Vector3 oldHedgeCenterPivot = transform.position + transform.forward * hedgeLength *0.5f;
			Vector3 oldHedgeL_PivotPos = oldHedgeCenterPivot - transform.forward * ((oldHedgeL - breakCenterRight)*0.5f - _endCapSize);
			// Setup transform
			transform.position = oldHedgeL_PivotPos;
			// Adjust lengths
			hedgeLength = oldHedgeL - breakCenterRight - (_endCapSize*2);
			leftEndBusted = true;
			Generate();
		}
		else if ( breakCenterRight > hedgeLength - _colliderWidth )
		{
			// We hit the right side
			// Change mesh on this one
			// Defaults
			float oldLen = hedgeLength;
			breakWidth = mowerWidth + _endCapSize;
			// Pivot transform at end of hedge
			Vector3 oldHedgeCenterPivot = transform.position - transform.forward * hedgeLength *0.5f;
			// The right part is cut away. Only the stretch left of breakCenterLeft remains, minus
			// room for two endcaps.
			Vector3 oldHedgeR_PivotPos = oldHedgeCenterPivot + transform.forward * (breakCenterLeft*0.5f - _endCapSize);
			// Setup transform second
			transform.position = oldHedgeR_PivotPos;
			// Adjust lengths
			hedgeLength = breakCenterLeft - (_endCapSize*2);
			rightEndBusted = true;
			Generate();
		}
		else
		{
			// We are in the middle
			// Instantiate another new one at the new end point
			// Change transform on this one to new length
			
			// The return values... current non-broken hedge
			float oldLen = hedgeLength;
			breakWidth = mowerWidth + _endCapSize*2;
			
			// Garbage for New
			Vector3 oldHedgeCenterPivot = transform.position - transform.forward * hedgeLength *0.5f;

			// Pivot transform at end of hedge

			// Deferent setup for old
			Vector3 oldHedgeR_pivotPos = transform.position - transform.forward * hedgeLength *0.5f;

			// New obj
			GameObject go = new GameObject("GeneratedHedge");
			go.transform.parent = this.transform.parent;
			go.layer = this.gameObject.layer;
			Hedge newHedge = go.AddComponent<Hedge>();
				// Preload setup for everything
			newHedge.centerMeshRef = this.centerMeshRef;
			newHedge.endcapLeftRef = this.endcapLeftRef;
			newHedge.endcapRightRef = this.endcapRightRef;
			newHedge.endcapLeftBustedRef = this.endcapLeftBustedRef;
			newHedge.endcapRightBustedRef = this.endcapRightBustedRef;
			newHedge.particlesOnHedgeDivide = this.particlesOnHedgeDivide;
			// Set the creator before Initialize so the new piece already knows its first hedge
			// when it reports.
			newHedge._pCreator = this;
			newHedge._endCapSize = _endCapSize;
							
			// The right piece's length is measured from the right edge of the cut, with room left
			// for the endcaps.
			float nN_Len = hedgeLength - breakCenterRight - _endCapSize;
			Vector3 newHedgePos = oldHedgeR_pivotPos + transform.forward * (breakCenterLeft + breakWidth + (nN_Len)*0.5f - _endCapSize*0.5f);
			go.transform.position = newHedgePos;
			go.transform.rotation = this.transform.rotation;
			go.transform.localScale = this.transform.localScale;

			newHedge.hedgeLength = (nN_Len) - _endCapSize;
			newHedge.rightEndBusted = this.rightEndBusted;
			// The new piece's left end is the cut, so it always shows the busted cap. Its right
			// end keeps this hedge's state.
			newHedge.leftEndBusted = true;
			
			newHedge.EnsureMeshFilter();
			MeshRenderer newMR = newHedge.EnsureMeshRenderer();
			newMR.sharedMaterials = this._mr.sharedMaterials;
			// Initialize records the new piece's shortened length as its original length. It has
			// no garden item of its own, so it gains no health or points.
			newHedge.Initialize();
			newHedge.Generate();

			// Pieces are tracked only on the hedge that made them. GetCombinedHedgeLength follows
			// these lists to total all surviving lengths.
			if(_createdHedges != null)
			{
				_createdHedges.Add(newHedge);
			}

			Vector3 oldHedgePos = oldHedgeR_pivotPos + transform.forward * (breakCenterLeft*0.5f);
			transform.position = oldHedgePos - transform.forward * _endCapSize*0.5f;
			hedgeLength = breakCenterLeft - _endCapSize;
			rightEndBusted = true;
			Generate();
		}
		
		// Health is always recomputed on the first hedge, because that one holds the garden item.
		if(_originalHedge != null)
		{
			_originalHedge.OnSubdivideReported(worldPos, culprit);
		}
		else
		{
			OnSubdivideReported(worldPos, culprit);
		}
	}
	
	/// <summary>
	/// Builds one mesh from the centre mesh stretched to hedgeLength plus two endcaps. The UVs
	/// scale along x so the texture tiles instead of stretching.
	/// </summary>
	public void Generate()
	{		
		// Ensure the renderer is setup
		EnsureMeshRenderer();
		EnsureMeshFilter();

		// generate a mesh
        Mesh mesh = new Mesh();

		int countMesh = 3;
        CombineInstance[] combine = new CombineInstance[countMesh];

		// Matricies
		Matrix4x4 matrix = Matrix4x4.identity;

		matrix.SetTRS(new Vector3(0, -0.75f, 0), Quaternion.identity, new Vector3(0.01f,0.01f,hedgeLength*0.01f));
		Mesh meshScaled = new Mesh();
		meshScaled.vertices = centerMeshRef.vertices;
		meshScaled.colors = centerMeshRef.colors;
		meshScaled.triangles = centerMeshRef.triangles;
		meshScaled.normals = centerMeshRef.normals;
		meshScaled.tangents = centerMeshRef.tangents;
		// Mesh.uv returns a copy, so scaling it here leaves centerMeshRef unchanged.
		Vector2[] newUVs = centerMeshRef.uv;
		for ( int i = 0, l = newUVs.Length; i < l; i++ )
			newUVs[i].x *= hedgeLength;
		meshScaled.uv = newUVs;
		
		int curTotalIndex = 0;

		combine[curTotalIndex].mesh = meshScaled;
        combine[curTotalIndex].transform = matrix;		
		curTotalIndex += 1;
        
		matrix.SetTRS(new Vector3(0, -0.75f, -(hedgeLength)*0.5f), Quaternion.identity, new Vector3(0.01f,0.01f,0.01f));
		combine[curTotalIndex].mesh = leftEndBusted ? endcapLeftBustedRef : endcapLeftRef;
        combine[curTotalIndex].transform = matrix;		
		combine[curTotalIndex].subMeshIndex = 0;
		curTotalIndex += 1;
        
		matrix.SetTRS(new Vector3(0, -0.75f, (hedgeLength)*0.5f), Quaternion.identity, new Vector3(0.01f,0.01f,0.01f));
		combine[curTotalIndex].mesh = rightEndBusted ? endcapRightBustedRef : endcapRightRef;
        combine[curTotalIndex].transform = matrix;
		combine[curTotalIndex].subMeshIndex = 0;
		curTotalIndex += 1;
			
        mesh.CombineMeshes(combine, true);
		// The stretched copy is only needed for combining, and the last generated mesh is replaced.
		DestroyImmediate(meshScaled);
		DestroyImmediate(_mf.sharedMesh);
		mesh.name = "Generated Hedge";
        _mf.mesh = mesh;

		// During play, a piece too short for a collider is hidden and treated as gone.
		bool addedCollider = RefreshCollider(true);
		if ( !addedCollider && Application.isPlaying ) 
		{
			hedgeLength = 0;
			_mr.enabled = false;
		}
	}
	
	private MeshFilter EnsureMeshFilter()
	{
		if ( _mf == null )
		{
			_mf = GetComponent<MeshFilter>();
			
			if ( _mf == null ) 
			{
				// Not attached... we should do so...
				_mf = gameObject.AddComponent<MeshFilter>();
			}
		}
		return _mf;
	}
	
	private MeshRenderer EnsureMeshRenderer()
	{
		if ( _mr == null )
		{
			_mr = GetComponent<MeshRenderer>();
			
			if ( _mr == null ) 
			{
				// Not attached... we should do so...
				_mr = gameObject.AddComponent<MeshRenderer>();
			}
		}
		// Calling this always re-enables the renderer, which is how Reset brings back a hedge that
		// was cut away completely.
		_mr.enabled = true;

		return _mr;
	}

	#region Managed Init Target	
	private ManagedInitTarget _managedInitTarget = null;
	
	/// <summary>
	/// Unity components are not normally given constructors. This one only wires Initialize and
	/// Reset into the managed init target.
	/// </summary>
	public Hedge()
	{
		_managedInitTarget = new ManagedInitTarget(this, null, Initialize, null, Reset);
	}
	#endregion	
	
	private void Initialize()
	{
		// Counting the last-chop frame from creation blocks the mower from cutting a new piece
		// again within five frames of making it.
		_lastChopFrame = Time.frameCount;
		_hedgeId = _hedgeIds._pNew;
		
		_createdHedges = new List<Hedge>();
		
		_originalLength = hedgeLength;
		_currentCombinedLength = hedgeLength;
		_originalPosition = transform.position;

		if(_gardenItem != null)		
		{
			InitializeGardenItem();
		}
		
		EnsureMeshFilter();
		EnsureMeshRenderer();
		
		_managedInitTarget._pIsInitialized = true;
	}	
	
	// Returns TRUE if a collider was added
	private bool RefreshCollider(bool isForce)
	{
		// In the editor, the collider is rebuilt from scratch on every call and is never
		// initialized here.
		bool doDestroyImmediate = !Application.isPlaying;
		isForce = isForce || doDestroyImmediate;
		
		// We are already setup at that length
		if ( _colliderLength == hedgeLength && !isForce ) return false;
		
		// Nullify or deinitialize
		if ( doDestroyImmediate )
		{
			// Destroy Immediate because editor does not process Update
			if ( _collider != null )
			{
				_collider.Deinitialize(); 
				DestroyImmediate ( _collider.gameObject );
				_collider = null;
			}
		}
		
		if ( _collider == null )
		{
			GameObject go = new GameObject("Collider");
			// Attach properties
			go.transform.parent = this.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.eulerAngles = new Vector3(90,0,0);
			// Add the gardenCollider component
			_collider = go.AddComponent<GardenCollider>();
			// Setup requisites
			_collider._pOwnerObject = this.gameObject;
			_collider._pLinePath = _collider.gameObject.AddComponent<LinePath>();
			
			if ( GardenInfo.Exists ) 
			{
				GardenInfo.Instance.RegisterGardenCollider(_collider);
			}
		}
		else 
		{
			_collider.Deinitialize();
		}
		
		// There may be none
		if ( _mr == null || !_mr.enabled) return false;
		
		// A collider is only made when the length is longer than the collider width. For a length
		// of 5 and a width of 0.9, the capsule line is 4.1 long with a radius of 0.45.
		float colliderLength = hedgeLength - _colliderWidth;
		if ( colliderLength <= 0 ) return false;
		
		Vector3 start = this.transform.position - (0.5f * colliderLength)*this.transform.forward;
		Vector3 end = this.transform.position + (0.5f * colliderLength)*this.transform.forward;
		

		_collider._pLinePath.RemoveAllVertices();
		_collider._pLinePath.AddVertex(start, true);
		_collider._pLinePath.AddVertex(end, true);
		_collider._pLinePath.Radius = .5f * _colliderWidth;
		_collider._pLinePath.IsOpen = true;
		_collider._pLinePath.Is2d = true;
		_collider._isSolid = true;		
		// We cant intialize it Instant if it was destroyed immediately...so check		
		if ( !doDestroyImmediate )
			_collider.Initialize();
		
		// The length is cached so a later call without force can skip an unchanged hedge.
		_colliderLength = hedgeLength;
		
		if(GardenInfo.Exists)
		{
			GardenInfo.Instance.RefreshStaticCollision();
		}
		// Successfully got hedge
		return true;
	}

	private void OnGardenItemRestoreState(GardenItem gardenItem)
	{
		Reset();
	}
	
	/// <summary>
	/// Destroys every split-off piece and restores the starting position and length, so the hedge
	/// is whole again.
	/// </summary>
	private void Reset()
	{
		DestroyCreatedHedges();
		transform.position = _originalPosition;
		hedgeLength = _originalLength;
		_currentCombinedLength = hedgeLength;
		leftEndBusted = false;
		rightEndBusted = false;
		Generate();
	}
	
	private void DestroyCreatedHedges()
	{
		if(_createdHedges != null)
		{
			for(int i = 0; i < _createdHedges.Count; i++)
			{
				if(_createdHedges[i] == null)
				{
					continue;
				}
				
				Destroy(_createdHedges[i].gameObject);
				// Entries are set to null, not removed, while looping, so the indices stay valid
				// until Clear.
				_createdHedges[i] = null;
			}
			
			_createdHedges.Clear();
		}
	}
	
	// Collision info from cutting...
	private bool OnCollisionDetected(Collider2d myCollider,
	                                               Collider2d otherCollider,
	                                               Collision2d.Result result)
	{
		// When there's no mower, or it isn't the mower hitting us, return true
		if (Facades<MowerFacade>.Instance == null || !Facades<MowerFacade>.Instance.IsMowerCollider(otherCollider)) return true;
		
		// If there's no garden info, or damage is disabled, return early
		if ( !GardenInfo.Exists ) return true;
		if ( GardenInfo.Instance._pIsDamageDisabled ) return true;
		
		// Conversion to local
		float minLocalX = Vector3.Dot(transform.position, transform.right);
		float minLocalY = Vector3.Dot(transform.position, transform.forward);
		float min = minLocalY - 0.5f * hedgeLength;
		float max = minLocalY + 0.5f * hedgeLength;
		float colliderWidthExtents = 0.5f * _colliderWidth;
		
		// translate collision result into world and then into local
		Vector3 worldHit = GardenInfo.Instance.CollisionToScenePoint(result._pAveragePosition);
		Vector3 worldCen = GardenInfo.Instance.CollisionToScenePoint(otherCollider.Position);
		
		// Check the collision pivot point on the x's, radius of the hedge blader should flatten to a local lenght of

		float localHitX = Vector3.Dot(worldCen, transform.right);
		float localHitY = Vector3.Dot(worldCen, transform.forward);
		
		float localRadius = Facades<MowerFacade>.Instance._pMowingRadius;
		float localX = localHitX - minLocalX;
		// Offset for collider radius being closer...
		localX -= Mathf.Sign(localX)*colliderWidthExtents;
		localRadius = localRadius * localRadius - localX*localX;
		
		if ( localRadius <= 0 ) return false;
		localRadius = Mathf.Sqrt(localRadius);

		// Proceed to check, we've verified its in local x range, now we need to see if it's in Z range
		float scalarBladeVel = Vector2.Dot(otherCollider.Velocity, result._normal);
		
		
		// Sounds

		GardenItem mutualGardenItem = _originalHedge != null? _originalHedge._gardenItem : _gardenItem;
		
		if(mutualGardenItem != null)
		{
			mutualGardenItem.DoCollisionSounds(Facades<MowerFacade>.Instance._pMowerMass, scalarBladeVel, worldHit, true);
		}

		// ANd prevent breaking unless we're moving enough or we're the center mower blade...
		float requiredPctOfMaxVel = 0.9f;
		// Non-blade mower parts only cut when moving at 90% or more of max speed along the contact
		// normal. Otherwise the mower is bumped.
		if(!Facades<MowerFacade>.Instance.IsMowerBladeCollider(otherCollider) && scalarBladeVel < requiredPctOfMaxVel*Facades<MowerFacade>.Instance._pMowerMaxSpeed)
		{
			return true;
		}



		float localMin = localHitY - localRadius;
		float localMax = localHitY + localRadius;
		
		// Check for second range
		if ( localMax < min || localMin > max ) return false;
		
		// Clamp two ranges
		if ( localMin < min ) localMin = min;
		if ( localMax > max ) localMax = max;
		
		localHitY = 0.5f*(localMin + localMax);
		// The midpoint of the clamped span maps from 0 to 1 between the ends, giving the fraction
		// that SubDivide expects.
		float scalarCut = MathHelper.Lerp(min, 0, max, 1, localHitY);

		SubDivide(scalarCut, localMax - localMin, worldHit, otherCollider);
		
		// We dont get bumped off the hedge..
		return false;
	}
	
	/// <summary>
	/// Runs on the first hedge. Health is set to the maximum times the fraction of the original
	/// length still standing. Only losses go through TakeDamage, and gains are written directly.
	/// </summary>
	public void OnSubdivideReported(Vector3 worldPos, Collider2d culprit)
	{
		float combinedLength = 0;
		GetCombinedHedgeLength(ref combinedLength);
		_currentCombinedLength = combinedLength;

		// A hedge with no garden item has no health to follow its length.
		if ( _gardenItem == null ) return;

		// Health follows the share of the hedge still standing
		float lengthRatio = _currentCombinedLength / _originalLength;
		float targetHealth = _gardenItem._pHealthMax * lengthRatio;
		float healthChange = targetHealth - _gardenItem._pHealth;
		
		if ( healthChange < 0 )
		{
			_gardenItem.TakeDamage(-healthChange, worldPos, Vector3.zero, culprit);
		}
		else
		{
			_gardenItem._pHealth = targetHealth;
		}
	}

	// NOTE: Will be called on top hedge so that the recursion only has to lower once
	public void GetCombinedHedgeLength(ref float runningTotal)
	{
		runningTotal += hedgeLength;
		// This relies on Initialize having created the list for every piece.
		for(int i = 0, c = _createdHedges.Count; i < c; i++)
		{
			_createdHedges[i].GetCombinedHedgeLength(ref runningTotal);
		}
	}
	
	/// <summary>
	/// Sets the maximum health to the original length. Points are one unit per 4 length, rounded
	/// half up, so a length of 10 gives 2.5, which rounds to 3.
	/// </summary>
	private void InitializeGardenItem()
	{
		if ( _gardenItem == null ) return;
		
		// Setup for health
		_gardenItem._pHealthMax = _originalLength;

		// Calculate the points
		float exactBonuses = _originalLength / UNIT_LENGTH; // 1 per 4 meters
		int wholeBonuses = (int)exactBonuses;
		float fracBonuses = exactBonuses - wholeBonuses;
		// Round
		if ( fracBonuses >= 0.5f )
			wholeBonuses += 1;

		_gardenItem._pointsWorth = wholeBonuses * UNIT_POINTS;
		_gardenItem._pointsTailBonus = wholeBonuses * UNIT_POINTS_TAIL_BONUS;


		// Generate the damage levels
		int fullAmountOfAnimationSubdivisions = wholeBonuses;
		if ( fullAmountOfAnimationSubdivisions > 1 )
		{
			// Backup the previous damage...
			GardenItem.DamageLevel[] damagePrevs = _gardenItem._damageLevels;
			int previousDamageLevelsLength = damagePrevs != null ? damagePrevs.Length : 0;
			
			// Adds one Points damage level per whole unit beyond the first, after any levels set
			// in the editor. With 3 units, levels are added at health fractions 0.667 and 0.333.
			int totalDamageLevels = previousDamageLevelsLength + (fullAmountOfAnimationSubdivisions - 1);
			
			_gardenItem._damageLevels = new GardenItem.DamageLevel[totalDamageLevels];

			// Copy the previous
			for ( int i = 0; i < previousDamageLevelsLength; i++ )
			{
				_gardenItem._damageLevels[i] = new GardenItem.DamageLevel();
				_gardenItem._damageLevels[i]._health = damagePrevs[i]._health;
				_gardenItem._damageLevels[i]._effects = damagePrevs[i]._effects;
			}
			
			// Generate the new
			float damagePerLevel = 1.0f / fullAmountOfAnimationSubdivisions;
			float damageRange = 1.0f - damagePerLevel;
			
			GardenItem.DamageLevel.Effect effectBonusPoints = new GardenItem.DamageLevel.Effect();
			effectBonusPoints._type = GardenItem.DamageLevel.EffectType.Points;
			
			// Every generated level shares this one effect array.
			GardenItem.DamageLevel.Effect[] effectsBonusPoints = new GardenItem.DamageLevel.Effect[1] {effectBonusPoints};
			
			for ( int i = previousDamageLevelsLength; i < totalDamageLevels; i++ )
			{
				_gardenItem._damageLevels[i] = new GardenItem.DamageLevel();
				_gardenItem._damageLevels[i]._health = damageRange;
				_gardenItem._damageLevels[i]._effects = effectsBonusPoints;
				damageRange -= damagePerLevel;
			}
		}
	}
	
}
