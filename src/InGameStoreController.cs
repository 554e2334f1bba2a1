/*
 * Runs the in-game gem store menu. Awake publishes the singleton, raises the sorting order of
 * every child sprite and text mesh by 100, and hides the menu. Start then builds one row per store
 * item priced in gems. OnMenuEnter starts the Soomla billing service in the background, subscribes
 * to balance, purchase and cancel events, refreshes the rows and balances, and shows the menu.
 * OnMenuExit undoes each of these steps and invokes the exit callback. Clicking a purchase raises
 * an input blocker; a completed or cancelled market purchase lowers it, and a completed purchase
 * also closes the menu. Row objects are pooled in a stack so that rebuilding the list reuses them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class InGameStoreController : MonoBehaviour {
	public GameObject mStoreMenu;
	public tk2dBaseSprite mBackgroundSprite;
	public Transform mCoinIndicatorTransform;
	public Transform mGemIndicatorTransform;
	public Transform mScrollableAreaTransform;
	public Transform mStoreItemHolderTransform;
	public Transform mBackgroundTransform;
	public Transform mTitleTransform;
	public GameObject mInputBlockGO;
	public Transform mBackButton;
	public tk2dUILayoutContainerSizer mContainerSizer;
	public GameObject mStoreItemPrefab;
	
	public tk2dTextMesh mTextMeshCoin;
	public tk2dTextMesh mTextMeshGem;
	
	public tk2dUIScrollableArea mScrollableArea;
	
	/// <summary>
	/// Set to true as the menu opens. The back button clears it, so repeated clicks run OnMenuExit
	/// only once. It also gates ButtonDown and ButtonUp.
	/// </summary>
	private bool mIsEnable = false;
	
	private tk2dBaseSprite[] mAllSprite;
	private tk2dTextMesh[] mAllTextMesh;
	
	private List<StoreItem> mStoreItemList = new List<StoreItem>();
	private Stack<StoreItem> mStoreItemCache = new Stack<StoreItem>();
	
	public static InGameStoreController instance { get; private set; }
	
	/// <summary>
	/// The callback passed to OnMenuEnter. It is invoked once on exit and then cleared.
	/// </summary>
	public Action EvtOnMenuExit;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		
		mInputBlockGO.SetActive(false);
		// Passing true includes inactive children, so parts that are currently hidden also get the
		// sorting-order change.
		mAllSprite = GetComponentsInChildren<tk2dBaseSprite>(true);
		mAllTextMesh = GetComponentsInChildren<tk2dTextMesh>(true);
		
		foreach(tk2dBaseSprite curSprite in mAllSprite) {
			// Adding 100 to each existing order keeps the relative order inside the menu while
			// lifting it above renderers with lower orders.
			curSprite.SortingOrder += 100;
		}
		
		foreach(tk2dTextMesh curTextMesh in mAllTextMesh) {
			curTextMesh.SortingOrder += 100;
		}
		
		SetVisible(false);
	}
	
	void Start() {
		// Rows are built in Start because they read InGameUIHelper.instance, which is assigned in
		// that component's Awake.
		setupStoreItem();
	}
	
	void OnDestroy() {
		// Removes the handlers in case the object is destroyed while the menu is still open.
		// Removing a handler that is not subscribed has no effect.
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnMarketPurchase -= onMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancel;
	}
	
	void LateUpdate() {
		// Debug key: pressing V while the store is shown zeroes both balances by subtracting each
		// current value.
		if(mStoreMenu.activeSelf && Input.GetKeyDown(KeyCode.V)) {
			Debug.Log("Force Reset Coins and gems to 0");
			PlayerManager.instance.minusCoin(PlayerManager.instance.coin);
			PlayerManager.instance.minusGem(PlayerManager.instance.gem);
			refreshCoinAndGem();
		}
	}
	
	private void onLanguageChanged(LanguageManager languageManager) {
		clearStoreItem();
		setupStoreItem();
	}
	
	private void SetVisible(bool visible) {
		mStoreMenu.SetActive(visible);
		mBackButton.gameObject.SetActive(visible);

		mBackgroundSprite.gameObject.SetActive(visible);
	}
	
	public void OnMenuEnter(Action evtOnMenuExit) {
		EvtOnMenuExit = evtOnMenuExit;
		
		Soomla.Store.SoomlaStore.StartIabServiceInBg();
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnMarketPurchase += onMarketPurchase;
		
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancel;
		
		updateStoreItem();
		refreshCoinAndGem();
		
		SetVisible(true);
		// There is no slide animation, so input is enabled as soon as the menu is shown.
		endSlideInMenu();
	}
	
	private void endSlideInMenu() {
		mIsEnable = true;
	}
	
	private void endSlideOutMenu() {
		SetVisible(false);
		
		if(EvtOnMenuExit != null) {
			EvtOnMenuExit();
		}
		
		// Clearing the callback means a later exit cannot invoke a callback from an earlier entry.
		EvtOnMenuExit = null;
	}
	
	public void OnMenuExit() {
		Soomla.Store.SoomlaStore.StopIabServiceInBg();
		Soomla.Store.StoreEvents.OnMarketPurchase -= onMarketPurchase;
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancel;
		
		endSlideOutMenu();
	}
	
	public void onMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)  {
		refreshCoinAndGem();
		
		onPurchaseEnd();
		
		OnMenuExit();
	}
	
	private void onCurrencyBalanceChanged(Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded) {
		refreshCoinAndGem();
	}
	
	private void refreshCoinAndGem() {	
		// Each balance is shown with thousands separators, then a space and a fixed symbol
		// character. For example, 12345 coins becomes "12,345 " followed by the symbol.
		mTextMeshCoin.text = PlayerManager.instance.coin.ToString("#,0") + " " + Convert.ToChar(164);
		mTextMeshGem.text = PlayerManager.instance.gem.ToString("#,0") + " " + Convert.ToChar(182);
	}
	
	private void setupStoreItem() {
		clearStoreItem();
		
		foreach(SELDELOR.Store.StoreItemData curData in SELDELOR.Store.StoreManager.instance.mStoreItemDataList) {
			// mCurrency is an index into the currency list, and only items whose currency entry is
			// named "gem" get a row.
			if(SELDELOR.Store.StoreManager.instance.mCurrencyDataList[curData.mCurrency].mName != "gem") {
				continue;
			}
			
			StoreItem storeItem = getStoreItem();
			storeItem.setData(curData);
			storeItem.EvtOnPurchaseClicked += onPurchaseClicked;
			storeItem.EvtOnButtonDown += InGameUIHelper.instance.buttonDownImp;
			storeItem.EvtOnButtonUp += InGameUIHelper.instance.buttonUpImp;
			
			// Each row is registered with the container sizer as a fixed-size layout entry with
			// proportion 1.
			tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
			layoutItem.gameObj = storeItem.gameObject;
			layoutItem.layout = storeItem.GetComponent<tk2dUILayout>();
			layoutItem.inLayoutList = true;
			layoutItem.fixedSize = true;
			layoutItem.sizeProportion = 1f;
			
			
			mContainerSizer.layoutItems.Add(layoutItem);
			mStoreItemList.Add(storeItem);
		}
		
		mContainerSizer.Refresh();
		// Scroll length is the row count times the spacing, with the spacing floored at 1. For
		// example, 4 rows with spacing 0.8 give 4, and with spacing 1.5 give 6.
		mScrollableArea.ContentLength = mStoreItemList.Count * Mathf.Max(1f, mContainerSizer.spacing);
	}
	
	private void updateStoreItem() {
		foreach(StoreItem curStoreItem in mStoreItemList) {
			curStoreItem.refresh();
		}
	}
	
	/// <summary>
	/// Pops a pooled row and reactivates it. If the pool is empty, it instantiates the prefab under
	/// the holder with unit scale and zero position, copies this object's layer onto every
	/// descendant, and raises the row's sprite and text sorting orders by 100, matching Awake.
	/// </summary>
	private StoreItem getStoreItem() {
		StoreItem storeItem = null;
		
		if(mStoreItemCache.Count > 0) {
			storeItem = mStoreItemCache.Pop();
			storeItem.gameObject.SetActive(true);
			return storeItem;
		}
		
		GameObject storeItemGO = Instantiate(mStoreItemPrefab) as GameObject;
		
		Transform storeItemTransform = storeItemGO.transform;
		storeItemTransform.parent = mStoreItemHolderTransform;
		storeItemTransform.localScale = Vector3.one;
		storeItemTransform.localPosition = Vector3.zero;
		
		int layer = gameObject.layer;
		foreach(Transform curTransform in storeItemGO.GetComponentsInChildren<Transform>(true)) {
			curTransform.gameObject.layer = layer;
		}
		
		storeItem = storeItemGO.GetComponent<StoreItem>();
		
		mAllSprite = storeItemGO.GetComponentsInChildren<tk2dBaseSprite>(true);
		mAllTextMesh = storeItemGO.GetComponentsInChildren<tk2dTextMesh>(true);
		
		foreach(tk2dBaseSprite curSprite in mAllSprite) {
			curSprite.SortingOrder += 100;
		}
		
		foreach(tk2dTextMesh curTextMesh in mAllTextMesh) {
			curTextMesh.SortingOrder += 100;
		}
		
		return storeItem;
	}
	
	/// <summary>
	/// A returned row is deactivated and kept on the stack so a later getStoreItem can reuse it.
	/// </summary>
	private void returnStoreItem(StoreItem storeItem) {
		storeItem.gameObject.SetActive(false);
		mStoreItemCache.Push(storeItem);
	}
	
	/// <summary>
	/// Clears the sizer's layout list along with the row list so the next Refresh does not lay out
	/// pooled, inactive rows.
	/// </summary>
	private void clearStoreItem() {
		foreach(StoreItem curStoreItem in mStoreItemList) {
			returnStoreItem(curStoreItem);
		}
		
		mStoreItemList.Clear();
		mContainerSizer.layoutItems.Clear();
	}
	
	private void onBackButtonClicked() {
		if(!mIsEnable) { return; }
		mIsEnable = false;
		
		OnMenuExit();
	}
	
	public void ButtonDown(tk2dUIItem item) {
		if(!mIsEnable) { return; }
		InGameUIHelper.instance.buttonDownImp(item);
	}
	
	public void ButtonUp(tk2dUIItem item) {
		if(!mIsEnable) { return; }
		InGameUIHelper.instance.buttonUpImp(item);
	}
	
	private void onPurchaseClicked() {
		// The blocker stays up until onPurchaseEnd runs from a completed or cancelled market
		// purchase.
		mInputBlockGO.SetActive(true);
	}
	
	private void onPurchaseEnd() {
		mInputBlockGO.SetActive(false);
	}
	
	private void onMarketPurchaseCancel(Soomla.Store.PurchasableVirtualItem pvi)  {
		onPurchaseEnd();
	}
}
