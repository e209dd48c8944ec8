// Stand-in for the Tapjoy SDK (namespace Tapjoy): always connected, with a direct-play video ready; its offerwall opens and pays nothing by itself; a video plays for VIDEO_LENGTH seconds of unscaled time and completes, unless a viewer closes it first.
using UnityEngine;

namespace Tapjoy
{
	public static class TapjoyConnection
	{
		public const float VIDEO_LENGTH = 30f;

		static PlayClock _clock;
		static bool _closed;

		public static bool IsConnected { get { return true; } }
		public static bool IsDirectPlayVideoReady { get { return !IsVideoPlaying; } }
		public static bool IsVideoPlaying { get { return _clock.Running(VIDEO_LENGTH, false); } }
		/// <summary>Whether the last video played to its end (it was not closed).</summary>
		public static bool IsVideoCompleted { get { return !_closed; } }

		public static void ShowDirectPlayVideo() { _closed = false; _clock.Start(); }

		public static void ShowOffers() { Debug.Log("[Tapjoy] Offerwall open"); }

		/// <summary>A viewer closes the playing video: it ends not completed.</summary>
		public static void CloseVideo()
		{
			if (IsVideoPlaying) { _closed = true; _clock.Stop(); }
		}
	}
}
