// Stand-in for the Tapjoy SDK (namespace Tapjoy): the SDK never connects here (no network), so it offers no offerwall or video.
namespace Tapjoy
{
	public static class TapjoyConnection
	{
		public static bool IsConnected { get { return false; } }
	}
}
