using UnityEngine;

/// <summary>
/// Scene singleton that makes garden furniture items (objects with a MowerTailItem) for the tail.
/// </summary>
public class FurnitureManager : MonoBehaviour
{
	private static FurnitureManager _instance;

	public static FurnitureManager Instance { get { return _instance; } }
	public static bool Exists { get { return _instance != null; } }

	/// <summary>
	/// The furniture prefabs that items are made from (each with a MowerTailItem).
	/// </summary>
	public GameObject[] _itemPrefabs;

	void Awake()
	{
		if (_instance == null) _instance = this;
		else Debug.LogWarning("[FurnitureManager] Singleton instance already exists", gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	/// <summary>
	/// Creates a random furniture item at the given pose: an instance of one of the prefabs.
	/// </summary>
	public GameObject CreateRandomItem(Vector3 position, Quaternion rotation)
	{
		GameObject prefab = _itemPrefabs[Random.Range(0, _itemPrefabs.Length)];
		return (GameObject)Instantiate(prefab, position, rotation);
	}
}
