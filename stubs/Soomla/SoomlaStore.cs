// Stands in for Soomla Store: the catalogue (StoreInfo), balances kept in PlayerPrefs (StoreInventory), its events, and a billing stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla.Store
{
	public class SoomlaStore
	{
		/// <summary>Loads the catalogue and refreshes the market items with the catalogue's prices.</summary>
		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.load(storeAssets);
			var marketItems = new List<MarketItem>();
			foreach (VirtualItem item in StoreInfo.sItems.Values)
			{
				var pwm = (item as PurchasableVirtualItem)?.PurchaseType as PurchaseWithMarket;
				if (pwm == null) continue;
				pwm.MarketItem.MarketCurrencyCode = "USD";
				pwm.MarketItem.MarketPriceAndCurrency = "$" + pwm.MarketItem.Price.ToString("0.00", CultureInfo.InvariantCulture);
				marketItems.Add(pwm.MarketItem);
			}
			StoreEvents.OnMarketItemsRefreshFinished(marketItems);
		}

		public static void StartIabServiceInBg() { }

		public static void StopIabServiceInBg() { }

		/// <summary>
		/// The market's billing stand-in: a purchase is answered on a later frame, unpaid
		/// (OnMarketPurchaseCancelled), unless a test has set PayNextPurchase.
		/// </summary>
		public static class BillingStandIn
		{
			/// <summary>For tests only (the program never sets it): the next market purchase is paid.</summary>
			public static bool PayNextPurchase;
			static int sOrderCount;

			static BillingStandIn() { EngineLoop.OnReset += () => { PayNextPurchase = false; sOrderCount = 0; }; }

			internal static void Purchase(PurchasableVirtualItem pvi, string payload)
			{
				bool pay = PayNextPurchase;
				PayNextPurchase = false;
				StoreFrameRunner.Later(() =>
				{
					if (!pay)
					{
						StoreEvents.OnMarketPurchaseCancelled(pvi);
						return;
					}
					StoreInventory.GiveItem(pvi.ItemId, 1);
					var extra = new Dictionary<string, string> { { "orderId", "STANDIN." + (++sOrderCount) } };
					StoreEvents.OnMarketPurchase(pvi, payload, extra);
				});
			}
		}
	}

	public class StoreInfo
	{
		internal static Dictionary<string, VirtualItem> sItems = new Dictionary<string, VirtualItem>();

		static StoreInfo() { EngineLoop.OnReset += () => sItems.Clear(); }

		internal static void load(IStoreAssets assets)
		{
			sItems.Clear();
			foreach (VirtualItem item in assets.GetCurrencies()) sItems[item.ItemId] = item;
			foreach (VirtualItem item in assets.GetGoods()) sItems[item.ItemId] = item;
			foreach (VirtualItem item in assets.GetCurrencyPacks()) sItems[item.ItemId] = item;
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (itemId == null || !sItems.TryGetValue(itemId, out item))
				throw new KeyNotFoundException("Virtual item not found: " + itemId);
			return item;
		}

		/// <summary>Null when no item is sold with that market product id.</summary>
		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			foreach (VirtualItem item in sItems.Values)
			{
				var pvi = item as PurchasableVirtualItem;
				var pwm = pvi?.PurchaseType as PurchaseWithMarket;
				if (pwm != null && pwm.MarketItem.ProductId == productId) return pvi;
			}
			return null;
		}
	}

	public class StoreInventory
	{
		const string KEY = "soomla.store.balance.";

		public static int GetItemBalance(string itemId)
		{
			StoreInfo.GetItemByItemId(itemId);
			return PlayerPrefs.GetInt(KEY + itemId, 0);
		}

		/// <summary>A currency pack gives its currency; anything else changes its own balance.</summary>
		public static void GiveItem(string itemId, int amount)
		{
			VirtualItem item = StoreInfo.GetItemByItemId(itemId);
			var pack = item as VirtualCurrencyPack;
			if (pack != null) GiveItem(pack.CurrencyItemId, pack.CurrencyAmount * amount);
			else changeBalance(item, amount);
		}

		public static void TakeItem(string itemId, int amount)
		{
			VirtualItem item = StoreInfo.GetItemByItemId(itemId);
			var pack = item as VirtualCurrencyPack;
			if (pack != null) TakeItem(pack.CurrencyItemId, pack.CurrencyAmount * amount);
			else changeBalance(item, -amount);
		}

		/// <summary>Every purchasable item of the catalogue is sold through the market (the billing stand-in).</summary>
		public static void BuyItem(string itemId, string payload = "")
		{
			var pvi = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			if (pvi == null || !(pvi.PurchaseType is PurchaseWithMarket))
				throw new InvalidOperationException("Item is not sold in the market: " + itemId);
			SoomlaStore.BillingStandIn.Purchase(pvi, payload);
		}

		static void changeBalance(VirtualItem item, int delta)
		{
			int old = PlayerPrefs.GetInt(KEY + item.ItemId, 0);
			int balance = Math.Max(0, old + delta);
			PlayerPrefs.SetInt(KEY + item.ItemId, balance);
			PlayerPrefs.Save();
			var currency = item as VirtualCurrency;
			if (currency != null) StoreEvents.OnCurrencyBalanceChanged(currency, balance, balance - old);
		}
	}

	public class StoreEvents
	{
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

		static StoreEvents()
		{
			clear();
			EngineLoop.OnReset += clear;
		}

		static void clear()
		{
			OnCurrencyBalanceChanged = delegate { };
			OnMarketItemsRefreshFinished = delegate { };
			OnMarketPurchase = delegate { };
			OnMarketPurchaseCancelled = delegate { };
		}
	}

	/// <summary>Hidden object that delivers the billing answers on a later frame, as the market's do.</summary>
	class StoreFrameRunner : MonoBehaviour
	{
		static StoreFrameRunner sRunner;
		static readonly List<KeyValuePair<int, Action>> sQueue = new List<KeyValuePair<int, Action>>();

		static StoreFrameRunner() { EngineLoop.OnReset += () => sQueue.Clear(); }

		internal static void Later(Action action)
		{
			if (sRunner == null)
			{
				var go = new GameObject("SoomlaStoreEvents");
				DontDestroyOnLoad(go);
				sRunner = go.AddComponent<StoreFrameRunner>();
			}
			sQueue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		void Update()
		{
			var due = sQueue.FindAll(p => p.Key < Time.frameCount);
			sQueue.RemoveAll(p => p.Key < Time.frameCount);
			foreach (var p in due) p.Value();
		}
	}
}
