using System;
using System.Collections.Generic;
using LitJson;
using MirevexPhysics;
using UnityEngine;

/// <summary>
/// Scene singleton of the garden: its 2D collision world (scene x,z as collision x,y), the ground
/// (height, material, bumps), the play area, and the managed update lists of the garden objects.
/// Instance is null while no level is loaded (the developer options read it from the front end).
/// </summary>
public class GardenInfo : MonoBehaviour
{
	/// <summary>
	/// The bumps of a ground material, read from the "bumps" part of the ground materials config.
	/// </summary>
	[Serializable]
	public class BumpSpec
	{
		/// <summary>
		/// Nothing in the game reads bumps yet, so every key is unexpected.
		/// </summary>
		public void SetConfigValue(ConfigData.IPath path, JsonData valueData)
		{
			Debug.LogWarning("[GardenInfo.BumpSpec] Unexpected config data: " + path._pFullPath);
		}

		public JsonData GetConfigValue(ConfigData.IPath path)
		{
			Debug.LogWarning("[GardenInfo.BumpSpec] Unexpected config data: " + path._pFullPath);
			return null;
		}
	}

	// static data
	private static GardenInfo _instance;
	private static readonly MirevexEngine.ManagedUpdate.TargetList _managedFixedUpdates = new MirevexEngine.ManagedUpdate.TargetList();
	private static readonly MirevexEngine.ManagedUpdate.TargetList _managedLateUpdates = new MirevexEngine.ManagedUpdate.TargetList();

	// instance data
	private readonly CollisionWorld2d _world = new CollisionWorld2d();
	private readonly HashSet<GardenCollider> _gardenColliders = new HashSet<GardenCollider>();
	private RigidBody3d _groundBody3d;
	private GardenAreaMap _areaMap;
	private GameArea _gameArea;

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
		// The path's scene points, put into the collider owner's collision space.
		Transform2d pose = collider.Owner.Transform;
		float c = Mathf.Cos(-pose.Rotation), s = Mathf.Sin(-pose.Rotation);
		List<Vector2> points = new List<Vector2>();
		foreach (LinePath.Vertex vertex in linePath.Vertices)
		{
			Vector2 p = Instance.SceneToCollisionPoint(vertex.ScenePos) - pose.Position;
			points.Add(new Vector2(c * p.x - s * p.y, s * p.x + c * p.y));
		}
		collider.InitialiseLine(points, linePath.Radius, linePath.IsClosed, isTrigger);
	}

	//-----------------------------------------------------------------------------------------
	//  properties

	public float GroundHeight
	{
		get { return transform.position.y; }
	}

	/// <summary>
	/// The immovable body that ground collisions respond against.
	/// </summary>
	public RigidBody3d GroundBody3d
	{
		get { return _groundBody3d; }
	}

	/// <summary>
	/// Nothing in the game disables garden damage yet.
	/// </summary>
	public bool _pIsDamageDisabled
	{
		get { return false; }
	}

	public GameArea _pCurrGameArea
	{
		get { return _gameArea; }
	}

	// Developer options (Screen_DevDebugOptions). The collision switches are the world's; the world
	// runs no separate collision test and culls no contacts, so those two are kept as plain state.
	public bool IsStaticCollisionEnabled
	{
		get { return _world.IsStaticCollisionEnabled; }
		set { _world.IsStaticCollisionEnabled = value; }
	}

	public bool IsLargeDynamicCollisionEnabled
	{
		get { return _world.IsLargeDynamicCollisionEnabled; }
		set { _world.IsLargeDynamicCollisionEnabled = value; }
	}

	public bool IsSmallDynamicCollisionEnabled
	{
		get { return _world.IsSmallDynamicCollisionEnabled; }
		set { _world.IsSmallDynamicCollisionEnabled = value; }
	}

	public bool IsCollisionTestEnabled { get; set; } = true;
	public bool IsContactOcclusionCullingEnabled { get; set; } = true;

	//-----------------------------------------------------------------------------------------
	//  monobehaviour methods

	void Awake()
	{
		if (_instance == null) _instance = this;
		else if (_instance != this) Debug.LogWarning("[GardenInfo] Singleton instance already exists", gameObject);

		_groundBody3d = new RigidBody3d();
		_groundBody3d.SetSphereMass(float.MaxValue, 1f);
		_areaMap = GetComponentInChildren<GardenAreaMap>();
		_gameArea = GetComponentInChildren<GameArea>();
	}

	void Start()
	{
		// Colliders that no item owns (walls) are set up here; the items set up their own.
		foreach (GardenCollider gardenCollider in GetComponentsInChildren<GardenCollider>(true))
		{
			if (!gardenCollider._pIsOwned) gardenCollider.Initialize();
		}
		MirevexEngine.ManagedInitTarget.FindAndInitialize(MirevexEngine.EManagedInitType.FULL, gameObject, true, true, null);
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	void FixedUpdate()
	{
		_managedFixedUpdates.Update(Time.fixedDeltaTime);
		_world.DoCollisionDetection(Time.fixedDeltaTime);
	}

	void LateUpdate()
	{
		_managedLateUpdates.Update(Time.deltaTime);
	}

	//-----------------------------------------------------------------------------------------
	//  collision world

	public bool IsColliderAdded(Collider2d collider)
	{
		return _world.IsColliderAdded(collider);
	}

	public void AddCollider(Collider2d collider)
	{
		_world.AddCollider(collider);
	}

	public void RemoveCollider(Collider2d collider)
	{
		_world.RemoveCollider(collider);
	}

	public bool IsGardenColliderRegistered(GardenCollider gardenCollider)
	{
		return _gardenColliders.Contains(gardenCollider);
	}

	public void RegisterGardenCollider(GardenCollider gardenCollider)
	{
		_gardenColliders.Add(gardenCollider);
	}

	/// <summary>
	/// Adds the garden collider's collider to the world when it wants to be added, else removes it.
	/// </summary>
	public void RefreshColliderAdded(GardenCollider gardenCollider, bool isRegister, bool isRefreshStatic)
	{
		if (isRegister) RegisterGardenCollider(gardenCollider);
		if (!IsGardenColliderRegistered(gardenCollider)) return;

		Collider2d collider = gardenCollider._pCollider;
		bool isAdded = IsColliderAdded(collider);
		if (gardenCollider.IsWantColliderAdded == isAdded) return;
		if (isAdded) RemoveCollider(collider);
		else AddCollider(collider);
		if (isRefreshStatic) RefreshStaticCollision();
	}

	/// <summary>
	/// Rebuilds the static collision after static colliders changed.
	/// </summary>
	public void RefreshStaticCollision()
	{
		// The world re-reads every collider's pose on each detection pass, so there is no
		// static partition to rebuild.
	}

	//-----------------------------------------------------------------------------------------
	//  ground

	/// <summary>
	/// The area map's height and material where it has a cell, else the garden's ground height and
	/// grass. isFast changes nothing: the map look-up is already cheap.
	/// </summary>
	public void GetGroundInfo(Vector3 scenePos, out float height, out GardenMaterialId materialId, bool isFast)
	{
		materialId = _areaMap != null ? _areaMap.GetMaterial(scenePos) : GardenMaterialId.Null;
		if (materialId != GardenMaterialId.Null)
		{
			height = _areaMap.GetHeight(scenePos);
		}
		else
		{
			height = GroundHeight;
			materialId = GardenMaterialId.Grass;
		}
	}

	//-----------------------------------------------------------------------------------------
	//  scene <-> collision space

	public Vector2 SceneToCollisionPoint(Vector3 scenePoint)
	{
		return new Vector2(scenePoint.x, scenePoint.z);
	}

	public Vector2 SceneToCollisionDirection(Vector3 sceneDirection)
	{
		return new Vector2(sceneDirection.x, sceneDirection.z);
	}

	/// <summary>
	/// The collision rotation (radians) of scene euler angles.
	/// </summary>
	public float SceneToCollisionRotation(Vector3 sceneEulerAngles)
	{
		// Scene yaw turns clockwise seen from above; collision rotation turns counter-clockwise.
		return -sceneEulerAngles.y * Mathf.Deg2Rad;
	}

	public Vector3 CollisionToScenePoint(Vector2 collisionPoint)
	{
		return new Vector3(collisionPoint.x, GroundHeight, collisionPoint.y);
	}

	public Vector3 CollisionToSceneDirection(Vector2 collisionDirection)
	{
		return new Vector3(collisionDirection.x, 0f, collisionDirection.y);
	}

	public Vector3 CollisionToSceneEulerAngles(float collisionRotation)
	{
		return new Vector3(0f, -collisionRotation * Mathf.Rad2Deg, 0f);
	}
}
