// Stand-in for the interstitial ad SDK: requests and shows only log.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class InterstitialAd
	{
		string mUnit;
		bool mLoaded;

		public InterstitialAd(string adUnitId)
		{
			mUnit = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			// Loaded at once; the real SDK loads asynchronously.
			mLoaded = true;
			Debug.Log("InterstitialAd: loaded " + mUnit);
		}

		public bool IsLoaded()
		{
			return mLoaded;
		}

		public void Show()
		{
			Debug.Log("InterstitialAd: shown " + mUnit);
		}
	}
}
