using System;
using MirevexPhysics;
using UnityEngine;

/// <summary>
/// The mower vehicle physics (on the base prefab): drive, steering, slip, ground and walls, tuned
/// by the dynamics group of MowerConfig. Its body collider is owned by this component.
/// </summary>
public class MowerDynamics : MonoBehaviour, Collider2d.IOwner
{
	private static bool _isFlickEnabled;

	/// <summary>
	/// Static, so it holds for every mower and persists while no mower exists.
	/// </summary>
	public static bool _pIsFlickEnabled
	{
		get { return _isFlickEnabled; }
		set { _isFlickEnabled = value; }
	}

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

	private bool _isAutoDriveEnabled;
	private bool _isForceHandbrake;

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

	public RigidBody3d _pRigidBody3d { get { throw new NotImplementedException(); } }
	public Vector3 _pPosition { get { throw new NotImplementedException(); } }
	public Vector3 _pVelocity { get { throw new NotImplementedException(); } }
	public Vector3 _pForward { get { throw new NotImplementedException(); } }
	public Vector3 _pUpAxis { get { throw new NotImplementedException(); } }
	public float _pFlatSpeed { get { throw new NotImplementedException(); } }
	/// <summary>
	/// Signed speed of the wheels along the mower (m/s).
	/// </summary>
	public float _pWheelSpeed { get { throw new NotImplementedException(); } }
	public bool _pIsSlipping { get { throw new NotImplementedException(); } }
	public float _pGroundHeight { get { throw new NotImplementedException(); } }
	public Plane _pGroundPlane { get { throw new NotImplementedException(); } }
	public GardenMaterialId _pGroundMaterial { get { throw new NotImplementedException(); } }
	public float Mass { get { throw new NotImplementedException(); } }
	public float Length { get { throw new NotImplementedException(); } }
	/// <summary>
	/// Top speed in m/s, following _maxSpeedMph.
	/// </summary>
	public float MaxSpeed { get { throw new NotImplementedException(); } }
	public bool _pIsTryingToGoForward { get { throw new NotImplementedException(); } }
	public bool _pIsTryingToReverse { get { throw new NotImplementedException(); } }
	public float _pSteeringValue { get { throw new NotImplementedException(); } }
	/// <summary>
	/// Steering angle of the wheels, in radians.
	/// </summary>
	public float _pSteeringAngle { get { throw new NotImplementedException(); } }
	public float _pColliderRadius { get { throw new NotImplementedException(); } }

	public void SetPosition(Vector3 position)
	{
		throw new NotImplementedException();
	}

	public void SetRotation(Quaternion rotation)
	{
		throw new NotImplementedException();
	}

	public void SetTransform(Transform transformToCopy)
	{
		throw new NotImplementedException();
	}

	public void Reset()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the body may collide with other now (hit cooldowns, invulnerability).
	/// </summary>
	public bool IsCollisionEnabled(Collider2d other)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The mower's position timeOffset seconds ahead.
	/// </summary>
	public Vector3 PredictPosition(float timeOffset)
	{
		throw new NotImplementedException();
	}

	public Vector3 GetVelocityAtPosition(Vector3 scenePos)
	{
		throw new NotImplementedException();
	}

	public void ReadConfig(MowerConfig config)
	{
		throw new NotImplementedException();
	}

	public void WriteConfig(MowerConfig config)
	{
		throw new NotImplementedException();
	}

	// Collider2d.IOwner
	Transform2d Collider2d.IOwner.Transform { get { throw new NotImplementedException(); } }
	Vector2 Collider2d.IOwner.Velocity { get { throw new NotImplementedException(); } }
	bool Collider2d.IOwner.IsStatic { get { throw new NotImplementedException(); } }
	bool Collider2d.IOwner.IsSmall { get { throw new NotImplementedException(); } }
	bool Collider2d.IOwner.IsEnabled { get { throw new NotImplementedException(); } }
	int Collider2d.IOwner.Layer { get { throw new NotImplementedException(); } }

	void Collider2d.IOwner.OnAddRemove(CollisionWorld2d world, bool isAdd)
	{
		throw new NotImplementedException();
	}

	bool Collider2d.IOwner.OnCollisionDetected(Collider2d otherCollider, Collision2d.Result result)
	{
		throw new NotImplementedException();
	}

	void Collider2d.IOwner.OnBeginContact(Collider2d otherCollider)
	{
		throw new NotImplementedException();
	}

	void Collider2d.IOwner.OnEndContact(Collider2d otherCollider)
	{
		throw new NotImplementedException();
	}
}
