/*
 * Schedules interstitial ads for named placements through ValuePotionManager, caching each one
 * ahead of time and opening it only once it is cached. A single persistent instance registers
 * start-game and end-game placements in Start, subscribes to the cache, fail, open and close
 * events, and requests caching for each. A game over advances the end-game interval and, when due
 * or forced, marks that placement to show and blocks input, and showGameOverAds opens it later. A
 * show attempted before caching sets a force flag, so the next check shows regardless of the
 * interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdsManager :MonoBehaviour
{
	public Ads mAds;

	public class AdsData
	{
		public string mPlacement;
		public bool mVPNoInterstitial;
		public int mShowAdsInterval = 3;
		public bool mShowAds;
		public bool mForceShowAds;
		public bool mAdsInCache;

		/// <summary>
		/// Counts checkInterval calls since the placement was first registered; addAdsData carries
		/// it over when the placement is replaced.
		/// </summary>
		public int mIntervalCounter;

		public System.Action EvtOnShowAds;
		public System.Action EvtOnCloseAds;

		public AdsData(string placement, int showAdsInterval = 3)
		{
			mPlacement = placement;
			// Modulo by zero in checkInterval would throw, so zero becomes 1, which makes every
			// check due.
			if(showAdsInterval == 0)showAdsInterval = 1;
			mShowAdsInterval = showAdsInterval;
		}

		public void onShowAds()
		{
			mShowAds = false;

			if(EvtOnShowAds != null)EvtOnShowAds();
		}

		public void onCloseAds()
		{
			if(EvtOnCloseAds != null)EvtOnCloseAds();
		}

		public bool checkInterval(bool counterIncrement = true)
		{
			if(counterIncrement)
			{
				mIntervalCounter ++;
			}
			// With an interval of 3, the first two calls return false and the third returns true
			// (3 % 3 == 0), then again on the sixth; passing false re-tests the current count
			// without advancing it.
			return (mIntervalCounter % mShowAdsInterval) == 0;
		}
	}

	private bool mNoAds = false;

	public bool mForceShowAds = false;

	public string mStartGamePlacement = "start_game";
	public string mEndGamePlacement = "end_game";

	public Dictionary<string, AdsData> mAdsDataDictionary = new Dictionary<string, AdsData>();

	public static AdsManager instance
	{
		get;
		private set;
	}

	void Awake()
	{
		// Only the first instance survives; later copies destroy themselves, so handlers are
		// subscribed once.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;

		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		ValuePotionManager.OnCacheInterstitial -= OnCacheInterstitialHandler;
		ValuePotionManager.OnFailToCacheInterstitial -= OnFailToCacheInterstitialHandler;
		ValuePotionManager.OnCloseInterstitial -= OnCloseInterstitialHandler;
		ValuePotionManager.OnOpenInterstitial -= OnOpenInterstitialHandler;
	}

	void Start()
	{
		addAdsData(new AdsData(mStartGamePlacement, 3));
		addAdsData(new AdsData(mEndGamePlacement, 3));

		// Closing the end-game ad hides the input blocker, including the fallback in showAds when
		// nothing was cached.
		mAdsDataDictionary[mEndGamePlacement].EvtOnCloseAds += adsUnblockInput;

		ValuePotionManager.OnCacheInterstitial += OnCacheInterstitialHandler;
		ValuePotionManager.OnFailToCacheInterstitial += OnFailToCacheInterstitialHandler;
		ValuePotionManager.OnCloseInterstitial += OnCloseInterstitialHandler;
		ValuePotionManager.OnOpenInterstitial += OnOpenInterstitialHandler;

		if(!mNoAds)
		{
			foreach(AdsData data in mAdsDataDictionary.Values)
			{
				cacheAds(data.mPlacement);
			}
		}
	}

	public void addAdsData(AdsData adsData)
	{
		// A screen loaded again (the menu after a run) registers its placement anew, replacing the old one
		// but keeping its count.
		AdsData old;
		if(mAdsDataDictionary.TryGetValue(adsData.mPlacement, out old)) adsData.mIntervalCounter = old.mIntervalCounter;
		mAdsDataDictionary[adsData.mPlacement] = adsData;
	}

	public void showStartGameAds()
	{
		showAds(mStartGamePlacement, true);
	}

	public void onGameOver()
	{
		if(mNoAds)return;

		AdsData data = mAdsDataDictionary[mEndGamePlacement];

		// The counter advances on every game over, even when a force flag already decides the
		// result.
		if(data.checkInterval() || data.mForceShowAds || mForceShowAds)
		{
			data.mShowAds = true;
			cacheAds(mEndGamePlacement);
			adsBlockInput();
		}
	}

	public void showGameOverAds()
	{
		AdsData data = mAdsDataDictionary[mEndGamePlacement];

		// mShowAds stays true until the open event calls onShowAds.
		Debug.Log("Game Over UI Complete! Show ads: "+data.mShowAds);

		if(!mNoAds && data.mShowAds)
		{
			showAds(mEndGamePlacement);
		}

		Debug.Log("DONE!");
	}

	void vpCacheIntersitial(string placement)
	{
		// Indexing throws KeyNotFoundException for a placement that was never registered.
		AdsData data = mAdsDataDictionary[placement];

		// mVPNoInterstitial stays set until the placement's AdsData is replaced, so no further
		// cache requests go out for it.
		if(!data.mAdsInCache && !data.mVPNoInterstitial)
		{
			ValuePotionManager.CacheInterstitial(placement);
		}
	}

	void OnCacheInterstitialHandler(string placement)
	{
		Debug.Log("ADS: On Cache Interstitial "+placement);
		
		AdsData data = mAdsDataDictionary[placement];
		data.mAdsInCache = true;
	}
	
	void OnFailToCacheInterstitialHandler(string placement, string errorMessage)
	{
		Debug.Log("ADS: On Fail to Cache Interstitial. "+placement+" "+errorMessage);
		// Any error except these two messages requests the ad again at once; these two mark the
		// placement as having no interstitial.
		if(errorMessage != "No Interstitial" && errorMessage != "Empty response received")
		{
			vpCacheIntersitial(placement);
		}
		else
		{
			AdsData data = mAdsDataDictionary[placement];
			data.mVPNoInterstitial = true;
		}
	}
	
	void OnCloseInterstitialHandler(string placement)
	{
		Debug.Log("ADS: On Close Interstitial "+placement);

		AdsData data = mAdsDataDictionary[placement];
		data.onCloseAds();
		adsUnblockInput();
		// Requests the next ad right after closing, so a later show can find one cached.
		vpCacheIntersitial(placement);
	}
	
	void OnOpenInterstitialHandler(string placement)
	{
		Debug.Log("ADS: On Open Interstitial. "+placement);

		AdsData data = mAdsDataDictionary[placement];

		data.onShowAds();

		// An opened ad is used up, so the placement counts as uncached until the next cache event.
		data.mAdsInCache = false;
	}

	public void cacheAds(string placement)
	{
		vpCacheIntersitial(placement);
	}

	void openAds(string placement)
	{
		ValuePotionManager.OpenInterstitial(placement);
	}

	void adsBlockInput()
	{
		if(mAds)
		{
			mAds.gameObject.SetActive(true);
			mAds.blockInput();
		}
	}

	void adsUnblockInput()
	{
		if(mAds)
		{
			mAds.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the ads, if the ads is ready
	/// </summary>
	/// <returns><c>true</c>, if ads was shown, <c>false</c> otherwise.</returns>
	public bool showAds(string placement)
	{
		AdsData data = mAdsDataDictionary[placement];

		if(data.mAdsInCache)
		{
			data.mForceShowAds = false;

			Debug.Log("Opening ads!");
			openAds(placement);
			Debug.Log("Done Opening ads!");

			return true;
		}
		else
		{
			// The force flag makes the next interval check pass, and firing close handlers lets
			// callers waiting for the ad to finish continue.
			data.mForceShowAds = true;
			adsUnblockInput();
			data.onCloseAds();
			Debug.Log("Ads not in cache yet, delay show ads to next session");
		}
		
		return false;
	}

	/// <summary>
	/// Shows the ads, if the ads is ready
	/// </summary>
	/// <returns><c>true</c>, if ads was shown, <c>false</c> otherwise.</returns>
	public bool showAds(string placement, bool checkInterval)
	{
		if(mNoAds)return false;

		if(checkInterval)
		{
			AdsData data = mAdsDataDictionary[placement];
			if(data.checkInterval() || data.mForceShowAds || mForceShowAds)
			{
				adsBlockInput();

				return showAds(placement);
			}

			return false;
		}

		// Without the interval check the counter is left unchanged and the ad is attempted at
		// once.
		adsBlockInput();
		
		return showAds(placement);
	}
}
