// Stand-in for the Jalrarix store library and its Unibiller adapter: the store's answer to a purchase, and the
// test-side store (TestStore) through which only a test's own call answers a purchase other than unpaid.
namespace Jalrarix
{
	public enum StoreAnswer { PAID, FAILED, CANCELLED }
}

namespace JalrarixUnibillerAdapter
{
	public static class TestStore
	{
		static Jalrarix.StoreAnswer _nextAnswer = Jalrarix.StoreAnswer.FAILED;

		/// <summary>The store's answer to the next purchase only; the ones after it are unpaid again.</summary>
		public static void AnswerNextPurchase(Jalrarix.StoreAnswer answer) { _nextAnswer = answer; }

		internal static Jalrarix.StoreAnswer TakeAnswer()
		{
			Jalrarix.StoreAnswer answer = _nextAnswer;
			_nextAnswer = Jalrarix.StoreAnswer.FAILED;
			return answer;
		}
	}
}
