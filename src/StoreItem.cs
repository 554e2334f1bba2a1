/*
 * Displays one purchasable pack in the store list. setData stores the item data and draws the
 * name, a pack sprite chosen by currency and amount, and a price label. Clicks on the row start
 * the purchase through PlayerManager and are then forwarded to whoever subscribed to the row's
 * events.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {

	public tk2dSprite mStoreItemSprite;
	public tk2dTextMesh mTextMeshName;
	public tk2dTextMesh mTextMeshDescription;
	public tk2dTextMesh mTextMeshPurchaseButton;

	public Vector3 mButtonPressedScale = new Vector3(0.85f, 0.85f, 1f);

	public SELDELOR.Store.StoreItemData mData;

	public System.Action EvtOnPurchaseClicked;
	public System.Action<tk2dUIItem> EvtOnButtonDown;
	public System.Action<tk2dUIItem> EvtOnButtonUp;

	public void setData(SELDELOR.Store.StoreItemData data) {
		mData = data;
		refresh();
	}

	public void refresh() {
		setName(mData.displayName);
		string currency = SELDELOR.Store.StoreManager.instance.mCurrencyDataList[mData.mCurrency].mName;
		string spriteName = string.Empty;

		// Currency names other than "coin" all use gem sprites. For example, 10000 coins gives
		// "coin pack 2" and 50 gems gives "gem pack 1".
		if(currency == "coin")
		{
			spriteName = "coin pack ";
			if(mData.mAmount <= 5000)
				spriteName += "1";
			else
				spriteName += "2";
		}
		else
		{
			spriteName = "gem pack ";
			if(mData.mAmount <= 50)
				spriteName += "1";
			else
				spriteName += "2";
		}

		setSpriteByName(spriteName);

		setPrice(mData.mPrice);
	}

	public void setSpriteByName(string spriteName) {
		mStoreItemSprite.SetSprite(spriteName);
	}

	public void setName(string name) {
		mTextMeshName.text = name;
	}

	public void setDescription(string desc) {
		mTextMeshDescription.text = desc;
	}

	public void setPrice(float price) {
		// The market's localized price string wins whenever one is available. The price argument
		// is shown only as a fallback, rounded with no decimals, so 0.99 shows as "1".
		string priceAndCurrency = SELDELOR.Store.StoreManager.instance.getMarketItemPriceAndCurrency(mData.mProductId);
		if(!string.IsNullOrEmpty(priceAndCurrency))
			mTextMeshPurchaseButton.text = priceAndCurrency;
		else
			mTextMeshPurchaseButton.text = price.ToString("#,0");
	}

	public void onPurchaseClicked() {
		// The buy request goes out before listeners hear of the click, so the store raises its
		// input blocker right after the purchase starts.
		PlayerManager.instance.buyItem(mData.mItemId);

		if(EvtOnPurchaseClicked != null)
			EvtOnPurchaseClicked();
	}

	public void ButtonDown(tk2dUIItem item) {
		if(EvtOnButtonDown != null)
			EvtOnButtonDown(item);
	}

	public void ButtonUp(tk2dUIItem item) {
		if(EvtOnButtonUp != null)
			EvtOnButtonUp(item);
	}
}
