/*
 * Defines the XML root for store data: a currency list under CurrencyList/Currency and an item
 * list under StoreItemList/StoreItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Soomla.Store;

namespace SELDELOR.Store {
	[Serializable]
	[XmlRoot("ApokalipsXStoreAsset")]
	public class ApokalipsXStoreAsset {
		[XmlArray("CurrencyList")]
		[XmlArrayItem("Currency")]
		public List<StoreCurrencyData> mCurrencyList;
		
		[XmlArray("StoreItemList")]
		[XmlArrayItem("StoreItem")]
		public List<StoreItemData> mItemList;
	}
}
