// Stand-in for the Unibill billing plugin: Unibiller (the store's catalogue, purchases and their events), PurchasableItem, PurchaseEvent, UnibillInitialiser.
// No store is reached: the catalogue holds the moolah bundles, and every purchase is answered unpaid (failed), unless a test's own call to
// JalrarixUnibillerAdapter.TestStore gives the answer to the next one.
using System;
using System.Collections.Generic;
using UnityEngine;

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

	private static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>
	{
		{ "MOOLAH1", new PurchasableItem("MOOLAH1", "10 Moolah", "£0.99", true) },
		{ "MOOLAH2", new PurchasableItem("MOOLAH2", "50 Moolah", "£3.99", true) },
		{ "MOOLAH3", new PurchasableItem("MOOLAH3", "100 Moolah", "£6.99", true) },
	};

	/// <summary>The store's item for this id, or null when the catalogue does not hold it.</summary>
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		return (id != null && _items.TryGetValue(id, out item)) ? item : null;
	}

	/// <summary>Buys the product: the store answers at once, with the answer a test gave, else unpaid.</summary>
	public static void initiatePurchase(string id)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null)
		{
			throw new InvalidOperationException("Unibiller: no item '" + id + "' in the catalogue");
		}
		Jalrarix.StoreAnswer answer = JalrarixUnibillerAdapter.TestStore.TakeAnswer();
		Debug.Log("[Unibill] Purchase " + id + ": " + answer);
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
	/// <summary>The store has answered with its catalogue.</summary>
	public static bool _pCanPurchase { get { return true; } }
}
