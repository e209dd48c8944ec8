/*
 * Wraps one authored collider (a line path, a circle or a box) as a static 2D MirevexPhysics
 * collider and relays its contacts to an owner component. Static helpers find the colliders that
 * belong to an owner object and initialize them. Initialize must run first: it creates the
 * Collider2d and Transform2d, resolves the owner, shapes the collider from the transform and adds
 * it through GardenInfo. While the collider is in a world, its trigger and touch checks run at the
 * end of each collision pass and report to the owner. Enabling or disabling the component asks
 * GardenInfo to refresh the collider.
 */
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
public interface IGardenCollisionOwner
{
    /// <summary>
    /// GardenCollisionTreeNode reads this when it rebuilds a runtime tree, and skips owners whose
    /// collider is still null.
    /// </summary>
    MirevexPhysics.Collider2d _pCollider { get; }
    /// <summary>
    /// Called on each behaviour of an unpartitioned tree node when the tree is drawn for debugging.
    /// </summary>
    void OnDebugRender(DebugDraw.EDrawLineFunc drawLineFunc);
}

////////////////////////////////////////////////////////////////////////////////
public class GardenCollider : MonoBehaviour, IGardenCollisionOwner, MirevexPhysics.Collider2d.IOwner
{
//--------------------------------------
// PUBLIC TYPES
//--------------------------------------
    public interface IOwner
    {
        int _pColliderCount { get; }
        GardenCollider GetCollider(int index);
        /// <summary>
        /// GardenCollider returns this result unchanged to the physics layer; a collider with no
        /// resolved owner reports true instead.
        /// </summary>
        bool OnCollisionDetected(MirevexPhysics.Collider2d myCollider, MirevexPhysics.Collider2d otherCollider, MirevexPhysics.Collision2d.Result result);
        /// <summary>
        /// dt is 0 on the pass where the contact is new, so adding up dt counts overlap time only
        /// from the following pass.
        /// </summary>
        void OnTriggerOverlapped(MirevexPhysics.Collider2d myTrigger, MirevexPhysics.Collider2d otherCollider, float dt);
        /// <summary>
        /// Raised once per contact, on the pass where the contact is new, and only if touch checks
        /// were on when the collider was added.
        /// </summary>
        void OnTouched(MirevexPhysics.Collider2d myCollider, MirevexPhysics.Collider2d otherCollider);
    }

//--------------------------------------
// STATE
//--------------------------------------
    [SerializeField] private GardenItem _gardenItem = null; // Owner: preferred
    /// <summary>
    /// InitOwner overwrites this with _gardenItem's object whenever _gardenItem is set.
    /// </summary>
    public GameObject _ownerObject = null; // owner: alternative
    /// <summary>
    /// Resolved by InitOwner; stays null if no component on the owner object implements IOwner.
    /// </summary>
    private IOwner _owner = null;

    /// <summary>
    /// Chooses Sphere over Box, but only when _linePath is null.
    /// </summary>
    public bool _isCircular = false;
    public LinePath _linePath = null;
    /// <summary>
    /// Centre and size in this transform's local units; InitCollider multiplies both by lossyScale.
    /// </summary>
    public Vector3 _localPos = Vector3.zero;
    public Vector3 _localScale = Vector3.one;
    public bool _isSolid = true;

    /// <summary>
    /// Read only in OnAddRemove, so setting it changes nothing until the collider is next added to
    /// a world.
    /// </summary>
    private bool _isCheckTouches = false;
    private MirevexPhysics.Collider2d _collider = null;
    private Transform2d _transform2d;

    // Capture-and-restore of active and enabled state
    private bool _isRestoreStateValid = false;
    private bool _restoreActive;
    private bool _restoreEnabled;

//--------------------------------------
// PUBLIC PROPERTIES
//--------------------------------------
    public GameObject _pOwnerObject
    {
        // _gardenItem wins here, while CopyToOwner checks _ownerObject first.
        get { return _gardenItem != null ? _gardenItem.gameObject : _ownerObject; } // Alternative: owner object
        set { _ownerObject = value; }
    }
    public bool _pIsOwned
    {
        get { return _ownerObject != null || _gardenItem != null; }
    }
    public bool IsOwnerType<T>() where T : class
    {
        return _owner is T;
    }
    public T OwnerAsType<T>() where T : class
    {
        return _owner as T;
    }

    public LinePath _pLinePath
    {
        get { return _linePath; }
        set { _linePath = value; }
    }
    public MirevexPhysics.ColliderShape _pShape
    {
        // A closed path maps to Cylinder and an open one to Line; with no path, _isCircular picks
        // Sphere or Box.
        get { return _linePath != null ? (_linePath.IsClosed ? MirevexPhysics.ColliderShape.Cylinder : MirevexPhysics.ColliderShape.Line) : (_isCircular ? MirevexPhysics.ColliderShape.Sphere : MirevexPhysics.ColliderShape.Box); }
    }

    public bool _pIsCheckTouches
    {
        set { _isCheckTouches = value; }
    }

    public MirevexPhysics.Collider2d _pCollider {
        get { return _collider; }
    }

    public bool _pIsCollidable
    {
        // Stays false until Initialize has built a collider that reports IsValid, even when the
        // component is enabled.
        get { return enabled && gameObject.activeInHierarchy && _collider != null && _collider.IsValid; }
    }

//--------------------------------------
// PROPERTIES
//--------------------------------------
    public bool IsWantColliderAdded { get { return _pIsCollidable; }}

//--------------------------------------
// UNITY METHODS
//--------------------------------------
    private void OnEnable()
    {
        // Can run before Initialize; GardenInfo is left untouched when it does not exist.
        RefreshColliderAdded();
    }

    private void OnDisable()
    {
        RefreshColliderAdded();
    }
    
////////////////////////////////////////////////////////////////////////////////
// Developer Interface
//
// External scripts should only call the following methods
//
    /// <summary>
    /// Finds all GardenColliders owned by object.
    /// </summary>
    /// <param name="ownerObj">The GameObject that owns the colliders.</param>
    /// <param name="isIncludeInactive">If set to <c>true</c> include inactive colliders.</param>
    /// <returns>The List of colliders</returns>
    public static List<GardenCollider> FindOwnedColliders(GameObject ownerObj, bool isIncludeInactive)
    {
        // Also returns components on ownerObj itself, and on inactive children only when
        // isIncludeInactive is true.
        GardenCollider[] colliders = ownerObj.GetComponentsInChildren<GardenCollider>(isIncludeInactive);
        List<GardenCollider> ownedColliders = new List<GardenCollider>(colliders.Length);
        for (int i = 0; i < colliders.Length; ++i)
        {
            // Skip null colliders
            if (colliders[i] == null) continue;

            // Skip if owner isn't this
            if (colliders[i]._pOwnerObject != ownerObj) continue;

            ownedColliders.Add(colliders[i]);
        }

        return ownedColliders;
    }

    /// <summary>
    /// Initializes the colliders in a list
    /// </summary>
    /// <param name="colliders">The list of colliders to initialize</param>
    public static void InitializeColliders(IEnumerable<GardenCollider> colliders)
    {
        if (colliders == null) return;

        foreach (GardenCollider gardenCollider in colliders)
        {
            // Each entry must be non-null; a null collection is ignored.
            gardenCollider.Initialize();
        }
    }

    private void Compose()
    {
        // A second Initialize logs this and keeps the old collider, but the later Initialize steps
        // still run on it.
        if (_collider != null) {
            Debug.LogError("[GardenCollider] Already composed!", gameObject);
            return;
        }

        _collider = new MirevexPhysics.Collider2d(this);

		// Defaults
        _transform2d = new Transform2d();
    }

    private void Decompose()
    {
        _collider = null;
    }

    public void Initialize()
    {
        // Order matters: InitCollider needs the objects made by Compose, and the refresh comes
        // last so the collider is already shaped.
        Compose();
        InitOwner();
        InitCollider();
        RefreshColliderAdded();
    }

    public void Deinitialize()
    {
		// Removal comes before Decompose because RemoveCollider still needs _collider.
		RemoveCollider();

		Decompose();
    }

    /// <summary>
    /// Copies the item specific values to parent owner object.
    /// </summary>
    public void CopyToOwner()
    {
        // Only box and circle colliders are copied; a line-path collider is left alone.
        if (_linePath != null) return;

        GameObject gardenItem = _ownerObject;
        if (gardenItem == null) {
            if (_gardenItem != null) {
                gardenItem = _gardenItem.gameObject;
            } else {
                return;
            }
        }

        // Adds a new component on every call, so calling this twice leaves two copies on the
        // owner.
        GardenCollider col = gardenItem.AddComponent<GardenCollider>();
        if (col == null) return;

        col._ownerObject = gardenItem;
        col._isSolid = _isSolid;
        col._isCircular = _isCircular;
        col._linePath = null;
        // Stores this collider's world centre in the owner's local space.
        col._localPos = gardenItem.transform.InverseTransformPoint(transform.position);
        // Maps the local scale through this transform into world space and then into the owner's
        // frame. For example, a 90° turn about y makes (1,1,3) come out as about (3,1,1).
        col._localScale = gardenItem.transform.InverseTransformDirection(transform.TransformDirection(transform.localScale));
    }

    private void InitOwner()
    {
        if (_gardenItem != null) {
            _ownerObject = _gardenItem.gameObject;
        }

        if (_ownerObject != null) {
            // Only the first IOwner component is used.
            _owner = _ownerObject.GetComponent(typeof(IOwner)) as IOwner;
            if (_owner == null) {
                Debug.LogWarning("[GardenCollider] Owner object does not implement the GardenCollider.IOwner interface", _ownerObject);
            }
        }
    }

    private void InitCollider()
    {
		// Places the physics transform from the scene pose through GardenInfo's mapping, so
		// GardenInfo.Instance must be reachable here.
		_transform2d.Position   = GardenInfo.Instance.SceneToCollisionPoint(transform.position);
		_transform2d.Rotation   = GardenInfo.Instance.SceneToCollisionRotation(transform.eulerAngles);

        if (_linePath != null) {
            GardenInfo.SyncColliderWithLinePath(_collider, _linePath, !_isSolid);
        } else {
            MirevexPhysics.ColliderShape shape = _isCircular ? MirevexPhysics.ColliderShape.Sphere : MirevexPhysics.ColliderShape.Box;
            // Scales the offset by the world scale, then keeps x and z as the 2D position. For
            // example, lossyScale (2,1,2) with _localPos (0.5,0,1) gives (1,2).
            Vector3 pos = Vector3.Scale(transform.lossyScale, _localPos);
            // Half-size in world units. lossyScale (2,1,2) with _localScale (1,1,3) gives extents
            // (1,0.5,3), and (1,3) is passed in.
            Vector3 maxExtents = 0.5f * Vector3.Scale(transform.lossyScale, _localScale);
            _collider.Initialise(shape,
                                 new Vector2(pos.x, pos.z),
                                 new Vector2(maxExtents.x, maxExtents.z),
                                 !_isSolid);
        }
    }

    public void SetRestoreState() {
        // Records activeSelf and not activeInHierarchy, so a parent's state is not captured.
        _restoreActive = gameObject.activeSelf;
        _restoreEnabled = enabled;
        _isRestoreStateValid = true;
    }

    public void RestoreState() {
        // Does nothing until SetRestoreState has run. The flag is never cleared, so each call puts
        // back the same snapshot.
        if (_isRestoreStateValid) {
            gameObject.SetActive(_restoreActive);
            enabled = _restoreEnabled;
        }
    }

    private void RefreshColliderAdded()
    {
        if (!GardenInfo.Exists) {
            return;
        }

        GardenInfo.Instance.RefreshColliderAdded(this, true, true);
    }

    private void RemoveCollider()
    {
        // Don't contribute to, or create, GardenInfo singleton, if it was already cleaned up
        if (!GardenInfo.Exists) {
            return;
        } 

        // GardenInfo not tracking, do nothing
        if (!GardenInfo.Instance.IsGardenColliderRegistered(this) ) {
            return;
        }

		// Collider not added to world, do nothing
		if (!GardenInfo.Instance.IsColliderAdded(_collider)) {
			return;			
		}

		// Remove collider through the GardenInfo
        GardenInfo.Instance.RemoveCollider(_collider);
    }

//--------------------------------------
// PUBLIC METHODS
//--------------------------------------
    public void OnDrawGizmosSelected()
    {
        DebugRender(DebugDraw.EDrawLineFunc.Gizmos);
    }

    private void DebugRender(DebugDraw.EDrawLineFunc drawLineFunc)
    {
        if (_collider != null && _collider.Shape != MirevexPhysics.ColliderShape.Invalid && GardenInfo.Exists) {
            DebugDraw.DrawLineFunc = drawLineFunc;
            // Once the collider has a real shape, the drawing shows the physics shape mapped back
            // into scene space. Otherwise it falls back to the authored values below.
            _collider.DebugRenderShape(GardenInfo.Instance.CollisionToScenePoint, Color.red);
        }
        else if (_linePath != null) {
            // This branch leaves DebugDraw.DrawLineFunc as it was.
            _linePath.DrawGizmos(true);
        }
        else if (_isCircular) {
            DebugDraw.DrawLineFunc = drawLineFunc;
            // Drawn in local space through TransformPoint, with a diameter of _localScale.x.
            DebugDraw.DrawCircleXZ(_localPos, 0.5f*_localScale.x, 0.1f, Color.magenta, transform.TransformPoint);
        }
        else {
            DebugDraw.DrawLineFunc = drawLineFunc;
            DebugDraw.DrawRectangleXZ(_localPos, _localScale.x, _localScale.z, Color.yellow, transform.TransformPoint);
        }
    }

    private void CheckTriggerOverlaps(float dt)
    {
        // Runs only for triggers that have a resolved owner.
        if (_collider != null && _collider.IsTrigger && _owner != null) {
            foreach (MirevexPhysics.Contact2d contact in _collider.ContactList) {
                MirevexPhysics.Collider2d other = contact.GetOtherCollider(_collider);

                if (contact.State == MirevexPhysics.ContactState.New) {
                    // A new contact reports 0 elapsed time, and a continuing contact reports the
                    // pass's dt.
                    _owner.OnTriggerOverlapped(_collider, other, 0);
                } else {
                    _owner.OnTriggerOverlapped(_collider, other, dt);
                }
            }
        }
    }

    private void CheckTouches(float dt)
    {
        if (_collider == null) return;
        if (_owner == null) return;

        foreach (MirevexPhysics.Contact2d contact in _collider.ContactList) {
            MirevexPhysics.Collider2d other = contact.GetOtherCollider(_collider);

            if (contact.State == MirevexPhysics.ContactState.New) {
                // Continuing contacts are ignored, so the owner hears about each touch only once.
                _owner.OnTouched(_collider, other);
            }
        }
    }

//--------------------------------------
// MirevexPhysics.Collider2d.IOwner Implementation
//--------------------------------------
    Transform2d MirevexPhysics.Collider2d.IOwner.Transform { get { return _transform2d; } }
    /// <summary>
    /// The collider reports itself as static and stationary.
    /// </summary>
    Vector2 MirevexPhysics.Collider2d.IOwner.Velocity { get { return Vector2.zero; } }
    bool MirevexPhysics.Collider2d.IOwner.IsStatic { get { return true; } }
    bool MirevexPhysics.Collider2d.IOwner.IsSmall { get { return false; } }
    bool MirevexPhysics.Collider2d.IOwner.IsEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    int MirevexPhysics.Collider2d.IOwner.Layer { get { return gameObject.layer; } }

    void MirevexPhysics.Collider2d.IOwner.OnBeginContact(MirevexPhysics.Collider2d otherCollider)
    {
    }

	void MirevexPhysics.Collider2d.IOwner.OnEndContact(MirevexPhysics.Collider2d otherCollider)
    {
    }

//--------------------------------------
// IGardenCollisionOwner Implementation
//--------------------------------------
    void IGardenCollisionOwner.OnDebugRender(DebugDraw.EDrawLineFunc drawLineFunc)
    {
        DebugRender(drawLineFunc);
    }

//--------------------------------------
// MirevexPhysics.Collider2d.IOwner Implementation
//--------------------------------------
    void MirevexPhysics.Collider2d.IOwner.OnAddRemove(MirevexPhysics.CollisionWorld2d world, bool isAdd) {
        if (isAdd && _collider != null) {

            // Register triggers to check overlaps at the end of collision detection
            if (_collider.IsTrigger) {
                // Subscribing here adds per-pass work only for triggers and for colliders that
                // asked for touch checks.
                world._pOnEndCollisionDetection += CheckTriggerOverlaps;
            }

            if (_isCheckTouches) {
                world._pOnEndCollisionDetection += CheckTouches;
            }
        }  else {
            // Both handlers are removed whatever the flags are; removing one that was never added
            // changes nothing in C#.
            world._pOnEndCollisionDetection -= CheckTriggerOverlaps;
            world._pOnEndCollisionDetection -= CheckTouches;
        }
    }

    bool MirevexPhysics.Collider2d.IOwner.OnCollisionDetected(MirevexPhysics.Collider2d otherCollider, MirevexPhysics.Collision2d.Result result) {
        // Without an owner this returns true; otherwise the owner's answer is passed straight
        // through.
        return _owner == null || _owner.OnCollisionDetected(_collider, otherCollider, result);
    }

//--------------------------------------
// GardenInfo Wrappers
//--------------------------------------
    public void GardenInfoRefreshColliderAddedWrapper()
    {
        // Unlike RefreshColliderAdded, this passes false as the second argument and does not check
        // GardenInfo.Exists.
        GardenInfo.Instance.RefreshColliderAdded(this, false, true);
    }

    public void GardenInfoRegisterGardenColliderWrapper()
    {
        GardenInfo.Instance.RegisterGardenCollider(this);
    }
}
