/*
 * Keeps a single persistent store object. It loads currency and item definitions from an XML text
 * asset in Resources, registers them with Soomla as virtual currencies and currency packs, and
 * initializes SoomlaStore. A flag records when Soomla reports that market items have been
 * refreshed. The lookup methods map configured names to item ids, and item or product ids to
 * display prices.
 */
namespace SELDELOR.Store
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Serialization;
	using Soomla.Store;

	public class StoreManager : MonoBehaviour
	{
		public static StoreManager instance { get; private set; }
		
		private const string ASSET_NAME = "ApokalipsXAsset";
		
		public List<StoreCurrencyData> mCurrencyDataList = new List<StoreCurrencyData>();
		public List<StoreItemData> mStoreItemDataList = new List<StoreItemData>();
		private bool mMarketItemsRefreshFinished = false;
		
		public bool isMarketItemsRefreshFinished { get { return mMarketItemsRefreshFinished; }}
		
		void Awake()
		{
			// A second copy destroys itself, so instance keeps pointing at the first object, which
			// survives scene loads.
			if( instance != null)
			{
				Destroy(gameObject);
				return;
			}
			
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		
		void Start()
		{
			// load must run first: it replaces both lists, which the loops below convert into
			// Soomla items.
			load();
			
			ApokalipsXAsset storeAsset = new ApokalipsXAsset();
			
			foreach(StoreCurrencyData scd in mCurrencyDataList)
			{
				storeAsset.addVirtualCurrency(scd.getSoomlaVirtualCurrency());
			}
			
			foreach(StoreItemData sid in mStoreItemDataList)
			{
				storeAsset.addVirtualCurrencyPack(sid.getSoomlaVirtualCurrencyPack());
			}
			
			// The handler only sets the flag exposed by isMarketItemsRefreshFinished.
			StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
			SoomlaStore.Initialize(storeAsset);
		}
		
		private void onMarketItemsRefreshFinished(List<MarketItem> list)
		{
			Debug.Log("Store: onMarketItemsRefreshFinished");
			mMarketItemsRefreshFinished = true;
		}

		private void load()
		{
			XmlSerializer deserializer = new XmlSerializer(typeof(ApokalipsXStoreAsset));
			
			// Load bytes from Resources folder
			var textAsset = (TextAsset)Resources.Load(ASSET_NAME, typeof(TextAsset));
			
			MemoryStream stream = new MemoryStream(textAsset.bytes);
			// The deserialized asset supplies both lists; the stream is needed only during
			// Deserialize.
			ApokalipsXStoreAsset asset = deserializer.Deserialize(stream) as ApokalipsXStoreAsset;
			stream.Close();

			mCurrencyDataList = asset.mCurrencyList;
			mStoreItemDataList = asset.mItemList;
		}

		// Get item id from StoreCurrencyData by given name
		public string getCurrencyIdByName(string name)
		{
			foreach(StoreCurrencyData scd in mCurrencyDataList)
			{
				if(scd.mName == name)
				{
					return scd.mItemId;
				}
			}
			Debug.LogError("Currency with " + name + " not found!"); 
			// An unknown name logs an error and returns an empty string instead of throwing.
			return string.Empty;
		}

		// Get item id from StoreItemData by given name
		public string getStoreItemIdByName(string name)
		{
			foreach(StoreItemData sid in mStoreItemDataList)
			{
				if(sid.mName == name)
				{
					return sid.mItemId;
				}
			}
			Debug.LogError("StoreItem with " + name + " not found!"); 
			return string.Empty;
		}
		
		public string getMarketItemPrice(string itemId)
		{
			string price = string.Empty;
			PurchasableVirtualItem pvi = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
			
			if(pvi != null)
			{
				PurchaseWithMarket pwm = (PurchaseWithMarket)pvi.PurchaseType;
				
				string priceAndCurr = pwm.MarketItem.MarketPriceAndCurrency;
				// Uses the market's price-and-currency string when it is not empty. Otherwise it
				// falls back to the numeric price with two decimals, e.g. 0.99 gives "0.99". If no
				// item is found, the result is an empty string.
				price = string.IsNullOrEmpty(priceAndCurr)? pwm.MarketItem.Price.ToString("0.00") : priceAndCurr;
			}
			
			return price;
		}
		
		public string getMarketItemPriceAndCurrency(string productId)
		{
			string price = string.Empty;
			// Same price rule as getMarketItemPrice, but the item is looked up by market product
			// id instead of item id.
			PurchasableVirtualItem pvi = StoreInfo.GetPurchasableItemWithProductId(productId);
			
			if(pvi != null)
			{
				PurchaseWithMarket pwm = (PurchaseWithMarket)pvi.PurchaseType;
				
				string priceAndCurr = pwm.MarketItem.MarketPriceAndCurrency;
				price = string.IsNullOrEmpty(priceAndCurr)? pwm.MarketItem.Price.ToString("0.00") : priceAndCurr;
			}
			
			return price;
		}
	}
}
