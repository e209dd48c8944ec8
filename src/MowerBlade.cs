using System;
using MirevexPhysics;
using UnityEngine;

/// <summary>
/// The mowing disc and its vortex (on the base prefab): the collider that cuts and pulls garden
/// items, tuned by the blade group of MowerConfig.
/// </summary>
public class MowerBlade : MonoBehaviour, Collider2d.IOwner
{
	public float _pCollisionRadius
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Outward speed that the vortex gives to what it hits.
	/// </summary>
	public float _pCollisionSpeedRadial { get { throw new NotImplementedException(); } }

	/// <summary>
	/// Sideways (spinning) speed that the vortex gives to what it hits.
	/// </summary>
	public float _pCollisionSpeedTangent { get { throw new NotImplementedException(); } }

	public float _pCollisionMass { get { throw new NotImplementedException(); } }

	/// <summary>
	/// Vortex velocity at a scene point.
	/// </summary>
	public Vector3 GetVortexVelocity3d(Vector3 scenePoint)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Vortex velocity at a collision-space point.
	/// </summary>
	public Vector2 GetVortexVelocity2d(Vector2 collisionPoint)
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
