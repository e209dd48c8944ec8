// Stand-in for the Jalrarix store library and its Unibiller adapter: the store's answer to a purchase, and the
// test-side store (TestStore) through which only a test's own call adds products or answers a purchase.
namespace Jalrarix
{
	public enum StoreAnswer { PAID, FAILED, CANCELLED }
}

namespace JalrarixUnibillerAdapter
{
	public static class TestStore
	{
		/// <summary>Puts a product in Unibiller's catalogue (this makes UnibillInitialiser._pCanPurchase true).</summary>
		public static void AddItem(string id, string description, string localizedPriceString, bool availableToPurchase)
		{
			Unibiller.AddItem(new PurchasableItem(id, description, localizedPriceString, availableToPurchase));
		}

		/// <summary>Answers a purchase of a catalogue product: PAID raises onPurchaseCompleteEvent, the others failed/cancelled.</summary>
		public static void Answer(string id, Jalrarix.StoreAnswer answer)
		{
			Unibiller.Answer(id, answer);
		}
	}
}
