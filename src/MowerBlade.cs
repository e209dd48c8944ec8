using MirevexPhysics;
using UnityEngine;

/// <summary>
/// The mowing disc and its vortex (on the base prefab): the collider that cuts and pulls garden
/// items, tuned by the blade group of MowerConfig.
/// </summary>
public class MowerBlade : MonoBehaviour, Collider2d.IOwner
{
	private const float MPH = MowerConstants.MPH_TO_METERS_PER_SEC;

	// The blade config group (speeds in mph).
	private float _collisionRadius;
	private float _collisionSpeedRadialMph;
	private float _collisionSpeedTangentMph;
	private float _vortexSpeedUpdraftMph;
	private float _vortexUpdraftRadius;
	private float _vortexHeight;
	private float _collisionMassCoeff;

	private Collider2d _collider;
	private MowerDynamics _dynamics;

	/// <summary>
	/// Radius of the disc, a trigger circle centred on the mower.
	/// </summary>
	public float _pCollisionRadius
	{
		get { return _collisionRadius; }
		set
		{
			_collisionRadius = value;
			_collider.Initialise(ColliderShape.Sphere, Vector2.zero, new Vector2(value, value), true);
		}
	}

	/// <summary>
	/// Outward speed that the vortex gives to what it hits.
	/// </summary>
	public float _pCollisionSpeedRadial { get { return _collisionSpeedRadialMph * MPH; } }

	/// <summary>
	/// Sideways (spinning) speed that the vortex gives to what it hits.
	/// </summary>
	public float _pCollisionSpeedTangent { get { return _collisionSpeedTangentMph * MPH; } }

	/// <summary>
	/// The blade hits what it overlaps on every fixed step, so its mass is the mower's (times the
	/// coefficient) spread over a second of steps.
	/// </summary>
	public float _pCollisionMass { get { return _collisionMassCoeff * _dynamics.Mass * Time.fixedDeltaTime; } }

	private void Awake()
	{
		_dynamics = GetComponent<MowerDynamics>();
		// Shaped by ReadConfig, which the facade runs on every mower it makes.
		_collider = new Collider2d(this);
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

	/// <summary>
	/// Vortex velocity at a scene point, relative to the mower: the disc's radial and tangent
	/// speeds, with the updraft within its radius below the vortex height.
	/// </summary>
	public Vector3 GetVortexVelocity3d(Vector3 scenePoint)
	{
		Vector3 velocity = GardenInfo.Instance.CollisionToSceneDirection(GetVortexVelocity2d(GardenInfo.Instance.SceneToCollisionPoint(scenePoint)));
		Vector3 offset = scenePoint - transform.position;
		if (new Vector2(offset.x, offset.z).magnitude <= _vortexUpdraftRadius && offset.y < _vortexHeight)
		{
			velocity.y = _vortexSpeedUpdraftMph * MPH;
		}
		return velocity;
	}

	/// <summary>
	/// Vortex velocity at a collision-space point, relative to the mower: outwards at the radial
	/// speed and counter-clockwise at the tangent speed (zero at the centre).
	/// </summary>
	public Vector2 GetVortexVelocity2d(Vector2 collisionPoint)
	{
		Vector2 offset = collisionPoint - _collider.Position;
		float distance = offset.magnitude;
		if (distance <= 0f)
		{
			return Vector2.zero;
		}
		Vector2 outwards = offset / distance;
		return _pCollisionSpeedRadial * outwards + _pCollisionSpeedTangent * new Vector2(-outwards.y, outwards.x);
	}

	public void ReadConfig(MowerConfig config)
	{
		MowerConfig.Blade blade = config._blade;
		_pCollisionRadius = blade._defaultCollisionRadius;
		_collisionSpeedRadialMph = blade._defaultCollisionSpeedRadialMph;
		_collisionSpeedTangentMph = blade._defaultCollisionSpeedTangentMph;
		_vortexSpeedUpdraftMph = blade._defaultVortexSpeedUpdraftMph;
		_vortexUpdraftRadius = blade._defaultVortexUpdraftRadius;
		_vortexHeight = blade._defaultVortexHeight;
		_collisionMassCoeff = blade._collisionMassCoeff;
	}

	public void WriteConfig(MowerConfig config)
	{
		MowerConfig.Blade blade = config._blade;
		blade._defaultCollisionRadius = _collisionRadius;
		blade._defaultCollisionSpeedRadialMph = _collisionSpeedRadialMph;
		blade._defaultCollisionSpeedTangentMph = _collisionSpeedTangentMph;
		blade._defaultVortexSpeedUpdraftMph = _vortexSpeedUpdraftMph;
		blade._defaultVortexUpdraftRadius = _vortexUpdraftRadius;
		blade._defaultVortexHeight = _vortexHeight;
		blade._collisionMassCoeff = _collisionMassCoeff;
	}

	// Collider2d.IOwner: the disc moves with the mower.
	Transform2d Collider2d.IOwner.Transform { get { return ((Collider2d.IOwner)_dynamics).Transform; } }
	Vector2 Collider2d.IOwner.Velocity { get { return ((Collider2d.IOwner)_dynamics).Velocity; } }
	bool Collider2d.IOwner.IsStatic { get { return false; } }
	bool Collider2d.IOwner.IsSmall { get { return false; } }
	bool Collider2d.IOwner.IsEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	int Collider2d.IOwner.Layer { get { return MowerFacade._pBladeLayer; } }

	void Collider2d.IOwner.OnAddRemove(CollisionWorld2d world, bool isAdd)
	{
	}

	bool Collider2d.IOwner.OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result)
	{
		// The mower's own parts never collide with each other.
		return !Facades<MowerFacade>.Instance.IsMowerCollider(otherCollider);
	}

	void Collider2d.IOwner.OnBeginContact(Collider2d otherCollider)
	{
	}

	void Collider2d.IOwner.OnEndContact(Collider2d otherCollider)
	{
	}
}
