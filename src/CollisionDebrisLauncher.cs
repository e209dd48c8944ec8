/*
 * Spawns debris when the GardenItem on the same object reports a collision while its health is at
 * or below zero. This happens once until that item's state is restored, which clears the trigger.
 * The debris type is mapped to a spawn object type. The spawn facade then creates the configured
 * count of objects, at this object's spawn points if it has any and at its position otherwise. A
 * callback launches each spawned piece along the hit direction, tilted outward by its distance
 * from the hit axis and given a random tumble.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionDebrisLauncher : MonoBehaviour
{
	public enum EDebrisType
	{
		NULL        = 0, 
		FENCE       = 1,
		PUB_TABLE   = 2,
		RUBBLE      = 3,
		CRICKET     = 4,
		SAUSAGE     = 5
	}

	public EDebrisType _debrisType;

	public int _debrisCount;

	public float _maxCollisionRadius = 1f;

	public float _maxLaunchAngle;

	public float _minTumbleSpeed;

	public float _maxTumbleSpeed;

	private MirevexEngine.ObjectSpawnPoints _spawnPoints;
	
	private bool _isTriggered;

	private static Dictionary<EDebrisType, GameDefines.ESpawnObjectType> _debrisTypeToSpawnObjectTypeMap = new Dictionary<EDebrisType, GameDefines.ESpawnObjectType> {
		{EDebrisType.FENCE, GameDefines.ESpawnObjectType.FENCE_DEBRIS},
		{EDebrisType.PUB_TABLE, GameDefines.ESpawnObjectType.PUB_TABLE_DEBRIS},
		{EDebrisType.RUBBLE, GameDefines.ESpawnObjectType.RUBBLE_DEBRIS},
		{EDebrisType.CRICKET, GameDefines.ESpawnObjectType.CRICKET_DEBRIS},
		{EDebrisType.SAUSAGE, GameDefines.ESpawnObjectType.SAUSAGE_DEBRIS}
	};

	/// <summary>
	/// NULL and any unmapped debris type both yield NULL, and SpawnDebris then spawns nothing.
	/// </summary>
	private static GameDefines.ESpawnObjectType GetSpawnObjectTypeFromDebrisType(EDebrisType debrisType)
	{
		if (!_debrisTypeToSpawnObjectTypeMap.ContainsKey(debrisType))
			return GameDefines.ESpawnObjectType.NULL;
		return _debrisTypeToSpawnObjectTypeMap[debrisType];
	}

	private void Awake()
	{
		Compose();
	}

	/// <summary>
	/// Subscribes in Start, after every Awake has run, so a GardenItem on this object is already
	/// set up.
	/// </summary>
	private void Start()
	{
		GardenItem gardenItem = GetComponent<GardenItem>();
		if (gardenItem != null)
		{
			gardenItem._pOnCollisionEvent += OnCollisionEvent;
			gardenItem._pOnRestoreStateEvent += OnRestoreState;
		}
	}

	private void Compose()
	{
		_spawnPoints = GetComponent<MirevexEngine.ObjectSpawnPoints>();
	}

	private void OnRestoreState(GardenItem item)
	{
		_isTriggered = false;
	}

	private void OnCollisionEvent(GardenItem item, float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos,
		MirevexPhysics.Collider2d otherCollider)
	{
		// The trigger flag makes only the first collision at or below zero health spawn debris.
		if (!_isTriggered && item._pHealth <= 0.0f)
		{
			SpawnDebris(hitSpeed, hitDir, hitPos);
			_isTriggered = true;
		}
	}

	private void SpawnDebris(float hitSpeed, Vector2 hitDir, Vector2 hitPos)
	{
		if (_debrisCount == 0)
			return;
		if (_debrisType == EDebrisType.NULL)
			return;

		GameDefines.ESpawnObjectType spawnObjectType = GetSpawnObjectTypeFromDebrisType(_debrisType);
		if (spawnObjectType == GameDefines.ESpawnObjectType.NULL)
			return;

		if (Facades<MirevexEngine.ObjectSpawnFacade>.Instance == null)
			return;
		if (GardenInfo.Instance == null)
			return;

		// The hit point and direction are turned from collision space into scene space once and
		// shared by every spawned piece through the callback.
		Vector3 axisPos = GardenInfo.Instance.CollisionToScenePoint(hitPos);
		Vector3 axisDir = GardenInfo.Instance.CollisionToSceneDirection(hitDir).normalized;

		System.Action<GameObject> onSpawned = (obj) => {
			DebrisItem item = obj.GetComponent<DebrisItem>();
			LaunchItemOnCollision(item, hitSpeed, axisPos, axisDir);
		};

		if (_spawnPoints != null)
		{
			Facades<MirevexEngine.ObjectSpawnFacade>.Instance.Spawn(spawnObjectType, _debrisCount, _spawnPoints, onSpawned);
		}
		else
		{
			Facades<MirevexEngine.ObjectSpawnFacade>.Instance.Spawn(spawnObjectType, _debrisCount, transform.position, onSpawned);
		}
	}

	private void LaunchItemOnCollision(DebrisItem item, float hitSpeed, Vector3 launchAxisPos, Vector3 launchAxisDir)
	{
		Vector3 itemPos = item.transform.position;

		// Projects the item onto the launch axis; the remainder is the item's perpendicular offset
		// from that axis.
		Vector3 tempVec = itemPos - launchAxisPos;
		float projLength = Vector3.Dot(tempVec, launchAxisDir);
		tempVec = launchAxisPos + projLength * launchAxisDir;

		Vector3 launchAxisPerpDir = itemPos - tempVec;

		// The tilt grows with distance from the axis, reaching _maxLaunchAngle at
		// _maxCollisionRadius. For example, a 30 degree maximum with radius 1 tilts an item 0.5
		// off the axis by 15 degrees. The axis is the cross product, so pieces fan away from the
		// axis.
		Vector3 rotationVec = (-Mathf.Deg2Rad * _maxLaunchAngle / _maxCollisionRadius) *
		                      Vector3.Cross(launchAxisPerpDir, launchAxisDir);
		Vector3 itemDir = MathHelper.RotateVector3(launchAxisDir, rotationVec.normalized, rotationVec.magnitude);

		// The tumble axis is random within a cube and then normalized, and the tumble speed is
		// picked in degrees and converted to radians.
		Vector3 tumbleAxisRot = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		tumbleAxisRot.Normalize();

		float tumbleSpeedRot = Random.Range(_minTumbleSpeed, _maxTumbleSpeed) * Mathf.Deg2Rad;

		// Every piece leaves at the full hit speed; only its direction differs.
		item._pVelocity = hitSpeed * itemDir;
		item._pAngularVelocity = tumbleSpeedRot * tumbleAxisRot;
	}
}
