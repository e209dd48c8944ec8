// Stand-in for the Unibill billing plugin: Unibiller (catalogue and purchase events), PurchasableItem, PurchaseEvent, UnibillInitialiser.
// No store is reached: the catalogue is empty and no purchase is answered unless a test calls JalrarixUnibillerAdapter.TestStore.
using System;
using System.Collections.Generic;

public class PurchasableItem
{
	public PurchasableItem(string id, string description, string localizedPriceString, bool availableToPurchase)
	{
		Id = id;
		this.description = description;
		this.localizedPriceString = localizedPriceString;
		AvailableToPurchase = availableToPurchase;
	}

	public string Id { get; private set; }
	public string description;
	public string localizedPriceString;
	public bool AvailableToPurchase;
}

public class PurchaseEvent
{
	internal PurchaseEvent(PurchasableItem item) { PurchasedItem = item; }

	public PurchasableItem PurchasedItem { get; private set; }
}

public static class Unibiller
{
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;

	private static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();

	/// <summary>The store's item for this id, or null when the catalogue does not hold it.</summary>
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		return (id != null && _items.TryGetValue(id, out item)) ? item : null;
	}

	internal static bool _pHasItems { get { return _items.Count > 0; } }

	internal static void AddItem(PurchasableItem item) { _items[item.Id] = item; }

	/// <summary>Raises the store's answer for a purchase of this id: complete when paid, else failed or cancelled.</summary>
	internal static void Answer(string id, Jalrarix.StoreAnswer answer)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null)
		{
			throw new InvalidOperationException("Unibiller: no item '" + id + "' in the catalogue");
		}
		switch (answer)
		{
			case Jalrarix.StoreAnswer.PAID:
				if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item));
				break;
			case Jalrarix.StoreAnswer.FAILED:
				if (onPurchaseFailed != null) onPurchaseFailed(item);
				break;
			default:
				if (onPurchaseCancelled != null) onPurchaseCancelled(item);
				break;
		}
	}
}

public static class UnibillInitialiser
{
	/// <summary>True once the store has answered with a catalogue (never, unless a test adds items).</summary>
	public static bool _pCanPurchase { get { return Unibiller._pHasItems; } }
}
