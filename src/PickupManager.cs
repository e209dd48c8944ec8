using UnityEngine;

/// <summary>
/// Drops pickups (currency) from garden objects: a destroyed garden item that is a dropper drops
/// its pickups from the spawn pools (one pool per pickup type). Each pickup collected, dropped or
/// placed in the level, awards one of its currency to the player.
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

	private static readonly GameDefines.EPickupType[] _dropTypes = { GameDefines.EPickupType.GAME_CURRENCY, GameDefines.EPickupType.PREMIUM_CURRENCY };

	private void OnEnable()
	{
		GameplayEvents._pGardenItemDestroyed._pCallbacks += OnGardenItemDestroyed;
		GameplayEvents._pPickupCollected._pCallbacks += OnPickupCollected;
	}

	private void OnDisable()
	{
		GameplayEvents._pGardenItemDestroyed._pCallbacks -= OnGardenItemDestroyed;
		GameplayEvents._pPickupCollected._pCallbacks -= OnPickupCollected;
	}

	private void OnGardenItemDestroyed(GardenItem item)
	{
		IPickupDropper dropper = item;
		if (dropper._pType == GameDefines.EPickupDropperType.DESTRUCTIBLE)
		{
			Drop(dropper);
		}
	}

	/// <summary>
	/// Spawns the dropper's pickups of each type: one at each of its drop points when it has them,
	/// else all at its single drop point. The pickups toss themselves when spawned.
	/// </summary>
	private void Drop(IPickupDropper dropper)
	{
		MirevexEngine.ObjectSpawnFacade spawner = Facades<MirevexEngine.ObjectSpawnFacade>.Instance;
		foreach (GameDefines.EPickupType pickupType in _dropTypes)
		{
			int count = dropper.GetDropCount(pickupType);
			if (count <= 0)
			{
				continue;
			}
			if (dropper._pMultiDropPoints != null)
			{
				spawner.Spawn(pickupType, count, dropper._pMultiDropPoints, null);
			}
			else
			{
				spawner.Spawn(pickupType, count, dropper._pSingleDropPoint, null);
			}
		}
	}

	private void OnPickupCollected(CollectableItem item)
	{
		switch (item._pPickupType)
		{
			case GameDefines.EPickupType.GAME_CURRENCY:
				playerProgressionFacade.Instance.awardCurrency(1, Currencies.COW_BELLS);
				GameplayEvents._pGameCurrencyAwarded.OnEvent(1);
				break;
			case GameDefines.EPickupType.PREMIUM_CURRENCY:
				playerProgressionFacade.Instance.awardCurrency(1, Currencies.POUND_NOTES);
				GameplayEvents._pPremiumCurrencyAwarded.OnEvent(1);
				break;
		}
	}
}
