// Stand-in for the engine's video ad service: every placement is ready once initialized,
// and every video counts as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool mInitialized;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode)
		{
			mInitialized = true;
			Debug.Log("Advertisement: initialized " + gameId + (testMode ? " (test)" : ""));
		}

		public static bool IsReady(string placementId)
		{
			return mInitialized;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Advertisement: video shown in " + placementId);
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
