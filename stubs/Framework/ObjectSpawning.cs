// Stand-in for the studio framework: object spawning (ObjectSpawnFacade pools by type name, ObjectSpawnPoints, ObjectSpawner interfaces) and ParticlesFacade.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MirevexEngine.ObjectSpawner
{
	/// <summary>Implemented by components on a spawned object's root.</summary>
	public interface ISpawnObject
	{
		void OnSpawned();
		void OnDespawn();
		/// <summary>Polled by the spawner every frame; true hands the object back to its pool.</summary>
		bool _pIsWantDespawn { get; }
	}

	public interface ISpawnPoints
	{
		Vector3 GetSpawnPoint(int index);
	}
}

/// <summary>
/// The same interface reached as ObjectSpawner.ISpawnObject from code that only imports MirevexEngine (a using
/// does not import nested namespaces): it re-declares the members and forwards the framework's ones to them.
/// </summary>
namespace ObjectSpawner
{
	public interface ISpawnObject : MirevexEngine.ObjectSpawner.ISpawnObject
	{
		new void OnSpawned();
		new void OnDespawn();
		new bool _pIsWantDespawn { get; }
		void MirevexEngine.ObjectSpawner.ISpawnObject.OnSpawned() { OnSpawned(); }
		void MirevexEngine.ObjectSpawner.ISpawnObject.OnDespawn() { OnDespawn(); }
		bool MirevexEngine.ObjectSpawner.ISpawnObject._pIsWantDespawn { get { return _pIsWantDespawn; } }
	}
}

namespace MirevexEngine
{
	/// <summary>Spawn positions: the _points transforms in turn, or this object's own position without any.</summary>
	public class ObjectSpawnPoints : MonoBehaviour, ObjectSpawner.ISpawnPoints
	{
		public Transform[] _points = new Transform[0];

		public int _pSpawnPointCount { get { return _points != null ? _points.Length : 0; } }

		public Vector3 GetSpawnPoint(int index)
		{
			int n = _pSpawnPointCount;
			return n > 0 && _points[index % n] != null ? _points[index % n].position : transform.position;
		}
	}

	/// <summary>
	/// Pools of prefab instances, one per spawn type (matched by the enum value's name). Spawn reuses a
	/// despawned instance or instantiates the prefab; an instance goes back when despawned or when one of its
	/// ISpawnObject components wants despawning.
	/// </summary>
	public class ObjectSpawnFacade : MonoBehaviour
	{
		[Serializable]
		public class Pool
		{
			public string _type;
			public GameObject _prefab;
		}

		class Instances { public readonly List<GameObject> Free = new List<GameObject>(), Active = new List<GameObject>(); }

		public Pool[] _pools = new Pool[0];
		readonly Dictionary<string, Instances> _instances = new Dictionary<string, Instances>();

		void Awake() { Facades<ObjectSpawnFacade>.Register(this); }

		void OnDestroy() { if (Facades<ObjectSpawnFacade>.Instance == this) Facades<ObjectSpawnFacade>.Register(null); }

		/// <summary>The spawned object, or null when no pool has a prefab for the type.</summary>
		public GameObject Spawn<T>(T type, Vector3 position) where T : struct, Enum
		{
			return SpawnOne(type.ToString(), position);
		}

		public void Spawn<T>(T type, int count, ObjectSpawner.ISpawnPoints points, Action<GameObject> onSpawned) where T : struct, Enum
		{
			for (int i = 0; i < count; ++i) {
				GameObject go = SpawnOne(type.ToString(), points != null ? points.GetSpawnPoint(i) : transform.position);
				if (go != null && onSpawned != null) onSpawned(go);
			}
		}

		public void Spawn<T>(T type, int count, Vector3 position, Action<GameObject> onSpawned) where T : struct, Enum
		{
			for (int i = 0; i < count; ++i) {
				GameObject go = SpawnOne(type.ToString(), position);
				if (go != null && onSpawned != null) onSpawned(go);
			}
		}

		public void Despawn<T>(T type, GameObject obj) where T : struct, Enum
		{
			Instances inst;
			if (obj == null) return;
			if (!_instances.TryGetValue(type.ToString(), out inst) || !inst.Active.Contains(obj)) {
				Debug.LogWarning("[ObjectSpawnFacade] Despawn of an object not spawned as " + type + ": " + obj.name);
				return;
			}
			DespawnOne(inst, obj);
		}

		GameObject SpawnOne(string type, Vector3 position)
		{
			Pool pool = Array.Find(_pools, p => p != null && p._type == type);
			if (pool == null || pool._prefab == null) {
				Debug.LogWarning("[ObjectSpawnFacade] No prefab for spawn type " + type);
				return null;
			}
			Instances inst;
			if (!_instances.TryGetValue(type, out inst)) _instances[type] = inst = new Instances();
			inst.Free.RemoveAll(g => g == null);
			GameObject go;
			if (inst.Free.Count > 0) {
				go = inst.Free[inst.Free.Count - 1];
				inst.Free.RemoveAt(inst.Free.Count - 1);
				go.transform.position = position;
				go.SetActive(true);
			} else {
				go = (GameObject)Instantiate(pool._prefab, position, pool._prefab.transform.rotation);
				go.SetActive(true);
			}
			inst.Active.Add(go);
			foreach (ObjectSpawner.ISpawnObject s in go.GetComponents<ObjectSpawner.ISpawnObject>()) s.OnSpawned();
			return go;
		}

		void DespawnOne(Instances inst, GameObject go)
		{
			inst.Active.Remove(go);
			foreach (ObjectSpawner.ISpawnObject s in go.GetComponents<ObjectSpawner.ISpawnObject>()) s.OnDespawn();
			go.SetActive(false);
			inst.Free.Add(go);
		}

		void Update()
		{
			foreach (Instances inst in _instances.Values) {
				foreach (GameObject go in inst.Active.ToArray()) {
					if (go == null) { inst.Active.Remove(go); continue; }
					foreach (ObjectSpawner.ISpawnObject s in go.GetComponents<ObjectSpawner.ISpawnObject>()) {
						if (s._pIsWantDespawn) { DespawnOne(inst, go); break; }
					}
				}
			}
		}
	}
}

/// <summary>Particle effects by type: Emit plays the child ParticleSystem named like the type at a position and colour.</summary>
public class ParticlesFacade : MonoBehaviour
{
	public Camera _pKeepOnScreenCamera { get; set; }

	void Awake() { Facades<ParticlesFacade>.Register(this); }

	void OnDestroy() { if (Facades<ParticlesFacade>.Instance == this) Facades<ParticlesFacade>.Register(null); }

	public void Emit<T>(T type, Vector3 position, Color colour) where T : struct, Enum
	{
		string name = type.ToString();
		ParticleSystem ps = Array.Find(GetComponentsInChildren<ParticleSystem>(true), p => p.gameObject.name == name);
		if (ps == null) {
			Debug.LogWarning("[ParticlesFacade] No particle system for " + name);
			return;
		}
		ps.transform.position = position;
		ps.startColor = colour;
		ps.Emit(1);
	}
}
