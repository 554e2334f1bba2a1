/*
 * Holds a serializable currency entry whose Soomla conversion uses mName as both name and
 * description, with mItemId.
 */
using System;
using Soomla.Store;

namespace SELDELOR.Store {
	[Serializable]
	public class StoreCurrencyData {
		public string mName;
		public string mItemId;
		
		public StoreCurrencyData() {
		}
		
		public VirtualCurrency getSoomlaVirtualCurrency() {
			return new VirtualCurrency(mName, mName, mItemId);
		}
	}
}
