// Stands in for the ValuePotion ads SDK: interstitials cache at once, open when asked and close on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ValuePotionManager : MonoBehaviour
{
	public string iOS_ClientId;
	public string iOS_SecretKey;
	public string Android_ClientId;
	public string Android_SecretKey;

	public static event Action<string> OnCacheInterstitial;
	public static event Action<string, string> OnFailToCacheInterstitial;
	public static event Action<string> OnOpenInterstitial;
	public static event Action<string> OnCloseInterstitial;

	static ValuePotionManager sInstance;
	static readonly List<KeyValuePair<int, string>> sOpen = new List<KeyValuePair<int, string>>();

	static ValuePotionManager()
	{
		EngineLoop.OnReset += () => { sOpen.Clear(); OnCacheInterstitial = null; OnFailToCacheInterstitial = null; OnOpenInterstitial = null; OnCloseInterstitial = null; };
	}

	void Awake()
	{
		if (sInstance == null) sInstance = this;
	}

	public static void Initialize() { }

	public static void OnStart() { }

	public static void SetPushEnable(bool enable) { }

	public static void Destroy() { }

	public static void TrackPurchaseEvent(string productId, double amount, string currency, string orderId, string campaignId)
	{
		Debug.Log("ValuePotion purchase: " + productId + " " + amount + " " + currency + " " + orderId);
	}

	public static void CacheInterstitial(string placement)
	{
		if (OnCacheInterstitial != null) OnCacheInterstitial(placement);
	}

	/// <summary>Opens the interstitial now; the player closes it on a later frame.</summary>
	public static void OpenInterstitial(string placement)
	{
		if (sInstance == null)
		{
			var go = new GameObject("ValuePotionManager");
			DontDestroyOnLoad(go);
			sInstance = go.AddComponent<ValuePotionManager>();
		}
		sOpen.Add(new KeyValuePair<int, string>(Time.frameCount, placement));
		if (OnOpenInterstitial != null) OnOpenInterstitial(placement);
	}

	void Update()
	{
		if (sInstance != this) return;
		var due = sOpen.FindAll(p => p.Key < Time.frameCount);
		sOpen.RemoveAll(p => p.Key < Time.frameCount);
		foreach (var p in due)
			if (OnCloseInterstitial != null) OnCloseInterstitial(p.Value);
	}
}
