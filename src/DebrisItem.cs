/*
 * Simulates a piece of debris as a rigid body that falls under gravity, is pulled by the mower's
 * vortex, is pushed away by the mower and collides with flat ground. Awake builds the body, caches
 * the ground collider's radius, sets mass from the collider shape and copies the GameObject pose
 * into the body. While enabled, the object registers managed fixed and late updates: the fixed
 * step runs the dynamics and adds to the alive time, and the late step copies the body pose back
 * onto the transform. The static _doUpdates flag pauses every instance at once, and the spawner
 * despawns an item once its alive time passes LIFESPAN.
 */
using UnityEngine;
using MirevexEngine.ObjectSpawner;
using MirevexEngine.ManagedUpdate;
using MirevexPhysics;

public class DebrisItem : MonoBehaviour, MirevexEngine.ObjectSpawner.ISpawnObject
{
    // constants
    private const string LOG_TAG = "[DebrisItem] ";
    /// <summary>
    /// DEFAULT_GROUND_FRICTION and DRAG_FORCE_FACTOR are multiplied into the vortex drag in
    /// ApplyVortexForce.
    /// </summary>
    private const float DEFAULT_GROUND_FRICTION = 1.0f;
    private const float DRAG_FORCE_FACTOR = 0.954f;
    /// <summary>
    /// Seconds of simulated time, counted only while fixed updates run, before _pIsWantDespawn
    /// turns true.
    /// </summary>
    private const float LIFESPAN = 20.0f;

    // public members
    // references
    public GardenCollider3d _groundCollider;

    // cached data
    public float _groundSphereRadius;   // collider sphere radius - for computing mass properties

    // collision response
    public int _groundCollisionQuality;

    // properties
    public float _mass = 1.0f;
    /// <summary>
    /// Copied to the body in InitBodyProperties, so a change after Awake has no effect on the body.
    /// </summary>
    public float _linearLambda = 1.0f;
    public float _angularLambda = 1.0f;
    public float _bounce = 0.1f;
    /// <summary>
    /// Only the magnitude is used; UpdateDynamics always applies gravity downwards, whatever the
    /// sign.
    /// </summary>
    public float _gravityMag = 10.0f;       // magnitude of gravity

    // private members
    // collision detection/response
    private Vector3 _groundContactPos;     // last ground collision pos - DEBUG
    private bool _isOnGround;

    /// <summary>
    /// A four-slot buffer that GetLowestPoints fills on every step of ground collision mode 2, so
    /// no array is allocated per step.
    /// </summary>
    private Vector3[] _groundContactPoints;     // for 2d ground collision

    // internal state
    private bool _isInitialized;

    /// <summary>
    /// Reset to zero on each spawn and advanced by dt in _FixedUpdate.
    /// </summary>
    private float _aliveTime;

    // references
    private RigidBody3d _body;

    // managed updates
    private ITarget _fixedUpdateTarget;
    private ITarget _lateUpdateTarget;

    //--------------------------------------------------------------------------------------------
    //  static members
    private static bool _doUpdates = true;

    //--------------------------------------------------------------------------------------------
    //  ISpawnObject interface

    void ISpawnObject.OnSpawned()
    {
        // Moves the body to the current GameObject pose. Velocities are left as they were; Reset
        // is the method that zeroes them.
        SyncBodyTransform();

        _aliveTime = 0.0f;
    }

    void ISpawnObject.OnDespawn()
    {

    }

    /// <summary>
    /// For example, after 1000 fixed steps of 0.02 s the alive time is 20.0, which is not greater
    /// than 20, so one more step is needed before despawn is requested.
    /// </summary>
    bool ISpawnObject._pIsWantDespawn { get { return _aliveTime > LIFESPAN; } }

    //--------------------------------------------------------------------------------------------
    //  properties

    public static bool _pDoUpdates
    {
        // The flag is static, so setting it pauses or resumes the dynamics and transform sync of
        // every DebrisItem together.
        get { return _doUpdates; }
        set { _doUpdates = value; }
    }

    /// <summary>
    /// Both velocity properties are write-only and do nothing before Construct has created the
    /// body.
    /// </summary>
    public Vector3 _pVelocity
    {
        set
        {
            if (_body == null) return;

            _body.Velocity = value;

            MathHelper.DebugIsAnyNaN("_body.Velocity", _body.Velocity.x, _body.Velocity.y, _body.Velocity.z);
        }
    }

    public Vector3 _pAngularVelocity
    {
        set
        {
            if (_body == null) return;

            _body.AngularVelocity = value;
        }
    }

    //--------------------------------------------------------------------------------------------
    //  monobehaviour methods
    void Awake()
    {
        // In Unity, Awake runs before the first OnEnable, so the update targets already exist when
        // OnEnable registers them.
        Initialize();
    }

    void OnEnable()
    {
        // Each target is registered only when the matching manager exists. OnDisable removes the
        // same targets, so a disabled item gets no updates.
        if (_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
            GardenInfo._pManagedFixedUpdates.AddTarget(_fixedUpdateTarget);

        if (_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
            GardenInfo._pManagedLateUpdates.AddTarget(_lateUpdateTarget);
    }

    void OnDisable()
    {
        if (_fixedUpdateTarget != null && GardenInfo._pManagedFixedUpdates != null)
            GardenInfo._pManagedFixedUpdates.RemoveTarget(_fixedUpdateTarget);

        if (_lateUpdateTarget != null && GardenInfo._pManagedLateUpdates != null)
            GardenInfo._pManagedLateUpdates.RemoveTarget(_lateUpdateTarget);
    }

    //--------------------------------------------------------------------------------------------
    //  private methods

    //--------------------------------------------------------------------------------------------
    //  update methods
    private void _FixedUpdate(float dt)
    {
        // Alive time is not advanced while updates are paused, so paused debris does not age
        // towards despawn.
        if (!_doUpdates) return;
        if (!_isInitialized) return;

        UpdateDynamics(dt);

        _aliveTime += dt;
    }

    private void _LateUpdate(float dt)
    {
        if (!_doUpdates) return;
        if (!_isInitialized) return;

        // Runs after the fixed steps of the frame, so the transform shows the body pose from the
        // latest step.
        SyncUnityTransform();
    }

    public void Reset()
    {
        // Does nothing until Initialize has run. Afterwards it puts the body back on the
        // GameObject pose and stops all motion, but leaves the alive time unchanged.
        if (!_isInitialized) return;

        SyncBodyTransform();

        if (_body != null)
        {
            _body.Velocity = Vector3.zero;
            _body.AngularVelocity = Vector3.zero;
        }
    }

    //--------------------------------------------------------------------------------------------
    //  initialisation

    private void Construct()
    {
        // contructs and initialises internal _body object (so we don't have to check for null every time we access it)
        _body = new RigidBody3d();

        // for 2d ground collision
        _groundContactPoints = new Vector3[4];

        // managed updates
        _fixedUpdateTarget = Target.Create(_FixedUpdate);
        // The targets wrap the private update methods. OnEnable and OnDisable add and remove these
        // same objects.
        _lateUpdateTarget = Target.Create(_LateUpdate);
    }

    private void Initialize()
    {
        // construct
        Construct();

        // cache collider sphere radius now - so we can fix body properties even if user edits collider afterwards
        InitGroundCollider();

        // set body mass and moment of inertia
        InitBodyProperties();

        // set pos and rot of body to match that of GO transform - can no longer assume body matches GO because
        // we may not have started when the hover child was spawned in the editor
        SyncBodyTransform();

        // Set only after the body has mass and a pose; both update methods return early until
        // then.
        _isInitialized = true;
    }

    private void InitGroundCollider()
    {
        if (_groundCollider == null) return;

        // With no collider assigned, _groundSphereRadius keeps its inspector value, which
        // InitBodyProperties and the ground and vortex code then use.
        _groundSphereRadius = _groundCollider.SphereRadius;
    }

    private void InitBodyProperties()
    {
        // Mass is set only for the sphere, box and cylinder shapes, or from the cached radius when
        // there is no collider. The damping lambdas are set in every case.
        if (_body == null) return;

        if (_groundCollider == null)
        {
            _body.SetSphereMass(_mass, _groundSphereRadius);
        }
        else if (_groundCollider.Shape == ColliderShape.Sphere)
        {
            // A sphere uses Extents.x as its radius. For example, an extent of 0.5 gives a 0.5
            // radius sphere of mass _mass.
            _body.SetSphereMass(_mass, _groundCollider.Extents.x);
        }
        else if (_groundCollider.Shape == ColliderShape.Box)
        {
            // Extents are half sizes, so they are doubled: extents (0.5, 0.25, 1) become a box 1
            // by 0.5 by 2.
            _body.SetBoxMass(_mass, 2.0f * _groundCollider.Extents.x, 2.0f * _groundCollider.Extents.y, 2.0f * _groundCollider.Extents.z);
        }
        else if (_groundCollider.Shape == ColliderShape.Cylinder)
        {
            // A cylinder takes Extents.x as its radius and twice Extents.y as its full height.
            _body.SetCylinderMass(_mass, _groundCollider.Extents.x, 2.0f * _groundCollider.Extents.y);
        }

        _body.LinearLambda = _linearLambda;
        _body.AngularLambda = _angularLambda;
    }

    private void SyncBodyTransform()
    {
        if (_body == null) return;

        // The body follows the ground collider's transform when there is one, so body position and
        // rotation describe the collider, not the root object.
        if (_groundCollider != null)
        {
            _body.Position = _groundCollider.transform.position;
            _body.Rotation = _groundCollider.transform.rotation;
        }
        else
        {
            _body.Position = transform.position;
            _body.Rotation = transform.rotation;
        }
    }

    private void SyncUnityTransform()
    {
        if (_body == null) return;

        // The root is placed by undoing the collider's local offset: the inverse local transform
        // is combined with the body pose, which puts the collider child exactly at the body pose.
        if (_groundCollider != null)
        {
            Vector3 localPos;
            Vector3 scenePos;
            Quaternion localRot;
            Quaternion sceneRot;

            MathHelper.InvertTransform(_groundCollider.transform.localPosition, _groundCollider.transform.localRotation,
                out localPos, out localRot);

            // When the body position holds NaN, it is logged and the transform is left untouched
            // for this frame.
            if (MathHelper.DebugIsAnyNaN("_body.Position", _body.Position.x, _body.Position.y, _body.Position.z))
            {
                Debug.Log(LOG_TAG + "pos " + _body.Position.ToString("F2"));
                return;
            }

            MathHelper.CombineTransforms(_body.Position, _body.Rotation,
                localPos, localRot, out scenePos, out sceneRot);

            transform.position = scenePos;
            transform.rotation = sceneRot;
        }
        else
        {
            // With no collider, the root transform copies the body pose directly, and no NaN check
            // is made.
            transform.position = _body.Position;
            transform.rotation = _body.Rotation;
        }
    }

    private void UpdateDynamics(float dt)
    {
        // Mower effects apply only when a MowerFacade instance exists. Gravity and ground
        // collision run in every case.
        MowerFacade mf = Facades<MowerFacade>.Instance;
        if (mf != null)
        {
            // check vortex
            Vector3 mowerPos = mf._pMowerPosition;

            // The offset uses the GameObject transform, which is last written in the late update,
            // not the body position.
            Vector3 delta = transform.position - mowerPos;

            Vector3 v = delta;
            v.y = 0.0f;

            // The vortex test uses horizontal distance only. For example, delta (3, -1, 4) gives
            // lenXZ 5, so the force applies when the vortex radius is 5 or more.
            float lenXZ = v.magnitude;

            float vortexRadius = mf._pVortexRadius;

            if (lenXZ <= vortexRadius) ApplyVortexForce(dt);

            // check collision
            if (delta.y < 0.0f) delta.y = 0.0f;
            // With y clamped at zero, debris below the mower is pushed sideways, not down. For
            // delta (3, -1, 4), len becomes 5; with a collision radius of 6 the penetration passed
            // is 1.
            float len = delta.magnitude;

            float radius = mf._pCollisionRadius;
            if (len < radius)
            {
                RigidBody3d.DoCollisionResponse(_body, mf._pMowerRigidBody3d,
                    delta.normalized, transform.position, radius - len, 0.1f, 0.0f);

                MathHelper.DebugIsAnyNaN("_body.Velocity", _body.Velocity.x, _body.Velocity.y, _body.Velocity.z);
            }
        }

        // apply gravity
        Vector3 gravityAccel = -Mathf.Abs(_gravityMag) * Vector3.up;

        // Gravity is applied before ground collision, so the ground response sees the velocity
        // that already includes this step's gravity.
        _body.ApplyAccel(gravityAccel, dt);

        MathHelper.DebugIsAnyNaN("_body.Velocity", _body.Velocity.x, _body.Velocity.y, _body.Velocity.z);

        int groundCollisionQuality = _groundCollisionQuality;

        // Mode 0 uses the sphere under the body centre, mode 1 uses the collider's single lowest
        // point, and any other value, including negative numbers, uses the multi-point mode 2.
        if (groundCollisionQuality == 0)
        {
            DoGroundCollision0();
        }
        else if (groundCollisionQuality == 1)
        {
            DoGroundCollision1();
        }
        else
        {
            DoGroundCollision2();
        }

        // apply updated position and rotation
        _body.Update(dt);
    }

    /// <summary>
    /// vortexDelta is the flow velocity at the body, mower velocity plus vortex velocity, minus the
    /// body velocity. Force is that vector times 0.954 times its length times the radius squared,
    /// so it grows with the square of the relative speed. For example, a relative speed of 2 and a
    /// radius of 0.5 give a scale of 0.477 and a force of 0.954. A zero radius gives no force.
    /// </summary>
    private void ApplyVortexForce(float dt)
    {
        Vector3 vortexDelta = Facades<MowerFacade>.Instance._pMowerVelocity +
            Facades<MowerFacade>.Instance.GetVortexVelocity3d(_body.Position) - _body.Velocity;
        float vortexDragMag = DRAG_FORCE_FACTOR * vortexDelta.magnitude * _groundSphereRadius * _groundSphereRadius * DEFAULT_GROUND_FRICTION;

        _body.ApplyForce(vortexDragMag * vortexDelta, dt);

        MathHelper.DebugIsAnyNaN("_body.Velocity", _body.Velocity.x, _body.Velocity.y, _body.Velocity.z);
    }

    /// <summary>
    /// For example, ground height 0, body y 0.3 and radius 0.5 give a lowest point at -0.2 and a
    /// depth of 0.2, so the ground counts as touched.
    /// </summary>
    private void DoGroundCollision0()
    {
        // simplest case - just feed center of sphere to collision function
        // just hover above ground for now
        Vector3 groundPoint = _body.Position + _groundSphereRadius * Vector3.down;

        float groundHeight = GardenInfo.Instance.GroundHeight;
        float depth = groundHeight - groundPoint.y;

        // A depth of exactly zero, with the point on the ground, also counts as contact.
        if (depth >= 0.0f)
        {
            _groundContactPos = groundPoint;
            _groundContactPos.y = groundHeight;

            // if moving towards ground
            if (_body.Velocity.y < 0.0f)
            {
                // collide with ground
                float restitutionImpulse = PhysicsHelper.ComputeCollisionImpulse(_body.Mass, float.MaxValue, _body.Velocity.y, 0.0f, 0.0f);

                // The impulse is applied only when the body moves downward and acts only on the
                // vertical axis. The penetration depth is not passed in, so the body is not moved
                // out of the ground here.
                _body.ApplyImpulse(restitutionImpulse * Vector3.up);

                MathHelper.DebugIsAnyNaN("_body.Velocity", _body.Velocity.x, _body.Velocity.y, _body.Velocity.z);
            }

            _isOnGround = true;
        }
        else
        {
            _isOnGround = false;
        }
    }

    /// <summary>
    /// Unlike mode 0, this mode passes the depth, the contact point and _bounce to the shared
    /// response function, so the contact can also produce rotation.
    /// </summary>
    private void DoGroundCollision1()
    {
        // find extreme point at bottom of the collider - we have the convex shape api in the CollisionHelper
        // so that we can get more collision points if we want to
        Vector3 groundPoint = _groundCollider.GetLowestPoint(_body.Position, _body.Rotation);

        float groundHeight = GardenInfo.Instance.GroundHeight;
        // A positive depth means the lowest point of the collider is below the ground plane.
        float depth = groundHeight - groundPoint.y;

        // collide with ground
        if (depth >= 0.0f && GardenInfo.Instance != null)
        {
            _groundContactPos = groundPoint;
            _groundContactPos.y = groundHeight;

            RigidBody3d.DoCollisionResponse(_body, GardenInfo.Instance.GroundBody3d,
                Vector3.up, _groundContactPos, depth, _bounce, 1.0f);

            _isOnGround = true;
        }
        else
        {
            _isOnGround = false;
        }
    }
    /// <summary>
    /// Depth is measured from the first returned point only. All four buffer slots are then
    /// flattened to ground height, whatever count was returned, and numPoints tells the response
    /// function how many of them to use.
    /// </summary>
    private void DoGroundCollision2()
    {
        // collide with ground
        int numPoints = _groundCollider.GetLowestPoints(_body.Position, _body.Rotation, _groundContactPoints);

        float groundHeight = GardenInfo.Instance.GroundHeight;
        float depth = groundHeight - _groundContactPoints[0].y;

        // collide with ground
        if (depth >= 0.0f && GardenInfo.Instance != null)
        {
            _groundContactPoints[0].y = _groundContactPoints[1].y = _groundContactPoints[2].y = _groundContactPoints[3].y = groundHeight;
            _groundContactPos = _groundContactPoints[0];        // purely for debug draw

            RigidBody3d.DoCollisionResponse2(_body, GardenInfo.Instance.GroundBody3d,
                Vector3.up, _groundContactPoints, numPoints, depth, _bounce, 1.0f);

            _isOnGround = true;
        }
        else
        {
            _isOnGround = false;
        }
    }
}
