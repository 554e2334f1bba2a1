/*
 * Holds a serializable store item that converts to a Soomla currency pack bought through the
 * market. mCurrency indexes both StoreManager's currency list and the description-key table, which
 * has keys only for indexes 0 and 1. description appends the amount to the raw key; displayName
 * formats the localized text with the amount.
 */
using UnityEngine;
using System;
using Soomla.Store;

namespace SELDELOR.Store {
	[Serializable]
	public class StoreItemData {
		public string mName;
		public string mItemId;
		public int mCurrency;
		public int mAmount;
		public string mProductId;
		public float mPrice;
		
		private static string[] mDescriptions = new string[] {
			"StoreItemDescriptionCoin",
			"StoreItemDescriptionGem",
		};
		
		public StoreItemData() {
		}
		
		public VirtualCurrencyPack getSoomlaVirtualCurrencyPack() {
			return new VirtualCurrencyPack(
				mName,
				description,
				mItemId,
				mAmount,
				StoreManager.instance.mCurrencyDataList[mCurrency].mItemId,
				new PurchaseWithMarket(mProductId, mPrice));
		}
		
		public string description {
			get {
				// For example, mCurrency 1 with mAmount 1500 gives "StoreItemDescriptionGem
				// 1,500".
				return mDescriptions[mCurrency] + " " + mAmount.ToString("#,0");
			}
		}
		
		public string displayName {
			get {
				string textKey = mDescriptions[mCurrency];
				return string.Format(LanguageManager.Instance.GetTextValue(textKey), mAmount.ToString("#,0"));
			}
		}
	}
}
