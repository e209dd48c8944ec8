using System;
using LitJson;
using MirevexPhysics;
using UnityEngine;

/// <summary>
/// Scene singleton of the garden: its 2D collision world (scene x,z as collision x,y), the ground
/// (height, material, bumps), the play area, and the managed update lists of the garden objects.
/// Reading Instance creates the garden object when there is none; check Exists to avoid that.
/// </summary>
public class GardenInfo : MonoBehaviour
{
	/// <summary>
	/// The bumps of a ground material, read from the "bumps" part of the ground materials config.
	/// </summary>
	[Serializable]
	public class BumpSpec
	{
		public void SetConfigValue(ConfigData.IPath path, JsonData valueData)
		{
			throw new NotImplementedException();
		}

		public JsonData GetConfigValue(ConfigData.IPath path)
		{
			throw new NotImplementedException();
		}
	}

	// static data
	private static GardenInfo _instance;
	private static readonly MirevexEngine.ManagedUpdate.TargetList _managedFixedUpdates = new MirevexEngine.ManagedUpdate.TargetList();
	private static readonly MirevexEngine.ManagedUpdate.TargetList _managedLateUpdates = new MirevexEngine.ManagedUpdate.TargetList();

	//-----------------------------------------------------------------------------------------
	//  static methods - facade

	public static bool Exists { get { return _instance != null; } }

	public static GardenInfo Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GardenInfo)) as GardenInfo;
				if (_instance == null)
				{
					// Awake sets _instance.
					new GameObject("GardenInfo").AddComponent<GardenInfo>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Garden objects' fixed-step updates, run with the fixed step time.
	/// </summary>
	public static MirevexEngine.ManagedUpdate.TargetList _pManagedFixedUpdates { get { return _managedFixedUpdates; } }

	/// <summary>
	/// Garden objects' late updates, run with the frame time.
	/// </summary>
	public static MirevexEngine.ManagedUpdate.TargetList _pManagedLateUpdates { get { return _managedLateUpdates; } }

	/// <summary>
	/// Shapes collider as the line of linePath (a trigger when isTrigger).
	/// </summary>
	public static void SyncColliderWithLinePath(Collider2d collider, LinePath linePath, bool isTrigger)
	{
		throw new NotImplementedException();
	}

	//-----------------------------------------------------------------------------------------
	//  properties

	public float GroundHeight
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The immovable body that ground collisions respond against.
	/// </summary>
	public RigidBody3d GroundBody3d
	{
		get { throw new NotImplementedException(); }
	}

	public bool _pIsDamageDisabled
	{
		get { throw new NotImplementedException(); }
	}

	public GameArea _pCurrGameArea
	{
		get { throw new NotImplementedException(); }
	}

	public bool IsStaticCollisionEnabled
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool IsLargeDynamicCollisionEnabled
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool IsSmallDynamicCollisionEnabled
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool IsCollisionTestEnabled
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public bool IsContactOcclusionCullingEnabled
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	//-----------------------------------------------------------------------------------------
	//  monobehaviour methods

	void Awake()
	{
		if (_instance == null) _instance = this;
		else if (_instance != this) Debug.LogWarning("[GardenInfo] Singleton instance already exists", gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	void FixedUpdate()
	{
		_managedFixedUpdates.Update(Time.fixedDeltaTime);
	}

	void LateUpdate()
	{
		_managedLateUpdates.Update(Time.deltaTime);
	}

	//-----------------------------------------------------------------------------------------
	//  collision world

	public bool IsColliderAdded(Collider2d collider)
	{
		throw new NotImplementedException();
	}

	public void AddCollider(Collider2d collider)
	{
		throw new NotImplementedException();
	}

	public void RemoveCollider(Collider2d collider)
	{
		throw new NotImplementedException();
	}

	public bool IsGardenColliderRegistered(GardenCollider gardenCollider)
	{
		throw new NotImplementedException();
	}

	public void RegisterGardenCollider(GardenCollider gardenCollider)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Adds the garden collider's collider to the world when it wants to be added, else removes it.
	/// </summary>
	public void RefreshColliderAdded(GardenCollider gardenCollider, bool isRegister, bool isRefreshStatic)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Rebuilds the static collision after static colliders changed.
	/// </summary>
	public void RefreshStaticCollision()
	{
		throw new NotImplementedException();
	}

	//-----------------------------------------------------------------------------------------
	//  ground

	public void GetGroundInfo(Vector3 scenePos, out float height, out GardenMaterialId materialId, bool isFast)
	{
		throw new NotImplementedException();
	}

	//-----------------------------------------------------------------------------------------
	//  scene <-> collision space

	public Vector2 SceneToCollisionPoint(Vector3 scenePoint)
	{
		throw new NotImplementedException();
	}

	public Vector2 SceneToCollisionDirection(Vector3 sceneDirection)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The collision rotation (radians) of scene euler angles.
	/// </summary>
	public float SceneToCollisionRotation(Vector3 sceneEulerAngles)
	{
		throw new NotImplementedException();
	}

	public Vector3 CollisionToScenePoint(Vector2 collisionPoint)
	{
		throw new NotImplementedException();
	}

	public Vector3 CollisionToSceneDirection(Vector2 collisionDirection)
	{
		throw new NotImplementedException();
	}

	public Vector3 CollisionToSceneEulerAngles(float collisionRotation)
	{
		throw new NotImplementedException();
	}
}
