using UnityEngine;

/// <summary>
/// Drops pickups (currency) from garden objects.
/// </summary>
public class PickupManager : MonoBehaviour
{
	/// <summary>
	/// Something that drops pickups, such as a destroyed garden item.
	/// </summary>
	public interface IPickupDropper
	{
		GameDefines.EPickupDropperType _pType { get; }
		int GetDropCount(GameDefines.EPickupType pickupType);
		Vector3 _pSingleDropPoint { get; }
		MirevexEngine.ObjectSpawner.ISpawnPoints _pMultiDropPoints { get; }
	}
}
