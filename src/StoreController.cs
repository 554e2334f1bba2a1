/*
 * Runs the in-app store menu. On entry it starts the billing service, subscribes to currency and
 * purchase events, and waits in a coroutine until the store manager reports its market items
 * refreshed; only then does it build and show the item rows. Rows come from a pool of StoreItem
 * objects, which setupStoreItem fills from the manager's item data and adds to the layout sizer. A
 * purchase click blocks input and shows progress until the market reports success or cancellation;
 * then balances are redrawn and a success is tracked. OnMenuExit removes the subscriptions, stops
 * a pending wait and slides everything back up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreController : BaseController {

	public GameObject mStoreMenu;

	public Transform mCoinIndicatorTransform;
	public Transform mGemIndicatorTransform;
	public Transform mScrollableAreaTransform;
	public Transform mStoreItemHolderTransform;
	public Transform mBackgroundTransform;
	public Transform mTitleTransform;
	public GameObject mContentGO;
	public GameObject mInputBlockGO;

	public tk2dUILayoutContainerSizer mContainerSizer;
	public GameObject mStoreItemPrefab;
	public tk2dTextMesh mTextMeshCoin;
	public tk2dTextMesh mTextMeshGem;
	public tk2dUIScrollableArea mScrollableArea;

	/// <summary>
	/// Rows currently shown, in the same order as the store manager's data list. Its count is
	/// compared with that list to decide whether the rows must be rebuilt.
	/// </summary>
	List<StoreItem> mStoreItemList = new List<StoreItem>();

	public bool mPromptFBLogin = true;
	
	/// <summary>
	/// True only while the refresh coroutine runs, so OnMenuExit knows it must stop the coroutine
	/// and hide its progress indicator.
	/// </summary>
	bool isCheckingStoreFinishedRefresh;

	/// <summary>
	/// Inactive rows handed back by clearStoreItem. getStoreItem reuses these before it
	/// instantiates any new prefab.
	/// </summary>
	Stack<StoreItem> mStoreItemCache = new Stack<StoreItem>();

	protected override void Awake() {
		base.Awake();
		mInputBlockGO.SetActive(false);

		// Lets the core controller learn when this menu's slide transitions end.
		TransitionDidFinishCallback += coreController.TransitionDidFinish;

		SetVisible(false);
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {	

        if (mCore.currentController != this)
            return;

        // Debug shortcut that only works while the store is the current menu. V subtracts the full
        // balances so both reach zero, then redraws the counters.
        if (Input.GetKeyDown(KeyCode.V))
        {
            Debug.Log("Force Reset Coins and gems to 0");

            PlayerManager.instance.minusCoin(PlayerManager.instance.coin);
            PlayerManager.instance.minusGem(PlayerManager.instance.gem);

            refreshCoinAndGem();
        }
	}

	protected override void onLanguageChanged(LanguageManager languageManager) {
		base.onLanguageChanged(languageManager);
		clearStoreItem();
		setupStoreItem();
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
	}

	protected override void SetVisible(bool visible) {
		mStoreMenu.SetActive(visible);
		showBackButton(visible);
		mContentGO.SetActive(visible);
	}

	public override void OnMenuEnter ()
	{
		base.OnMenuEnter ();

		Soomla.Store.SoomlaStore.StartIabServiceInBg();
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged 			+= onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnMarketPurchase 					+= onMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled			+= onMarketPurchaseCancel;
		refreshCoinAndGem();

		SetVisible(true);
		mStoreItemHolderTransform.gameObject.SetActive(false);

		// Started by name so that OnMenuExit can stop it with StopCoroutine and the same string.
		// The item holder stays hidden until the coroutine finishes.
		StartCoroutine("checkStoreFinishedRefresh");

		// OnMenuExit moves these elements up by 600, so later entries slide them 600 back down.
		// The first entry instead animates them from 600 above into their placed positions.
		if (!mIsFirstTime)
		{
			SlideRelativeTo(mBackgroundTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeTo(mTitleTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeTo(mCoinIndicatorTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeTo(mGemIndicatorTransform, new Vector2(0, -600), mCore.mSlideInDuration, 0, mCore.mEaseType);
	    }
	    else
	    {
			mIsFirstTime = false;
			SlideRelativeFrom(mBackgroundTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeFrom(mTitleTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeFrom(mCoinIndicatorTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
			SlideRelativeFrom(mGemIndicatorTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
	    }

		backButtonSlideIn(true);

		//Show FB Login Screen if prompting is enabled and not logged in.
		if(mPromptFBLogin && !Social.SocialManager.Instance.IsLoggedIn) {
			// The store content stays hidden while the login screen is up and reappears only when
			// that screen's login callback fires.
			mContentGO.SetActive(false);
			FacebookLoginController.instance.EvtOnFacebookLogin = () => {
				mContentGO.SetActive(true);
			};
			FacebookLoginController.instance.OnMenuEnter();
		}
	}
	
	IEnumerator checkStoreFinishedRefresh()
	{
		isCheckingStoreFinishedRefresh = true;
		ProgressHandler.instance.showProgress(true);
		// Polls once per frame. If the refresh never finishes, the progress indicator stays until
		// the menu is exited.
		while(!SELDELOR.Store.StoreManager.instance.isMarketItemsRefreshFinished)
		{
			yield return null;
		}
		ProgressHandler.instance.hideProgress();
		
	    updateStoreItem();

	    mStoreItemHolderTransform.gameObject.SetActive(true);
		
		isCheckingStoreFinishedRefresh = false;
	}

	public override void OnMenuExit ()
	{
		base.OnMenuExit ();

		Soomla.Store.SoomlaStore.StopIabServiceInBg();
		Soomla.Store.StoreEvents.OnCurrencyBalanceChanged 			-= onCurrencyBalanceChanged;
		Soomla.Store.StoreEvents.OnMarketPurchase 					-= onMarketPurchase;
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled			-= onMarketPurchaseCancel;

		if(isCheckingStoreFinishedRefresh)
		{
			isCheckingStoreFinishedRefresh = false;
			ProgressHandler.instance.hideProgress();
			StopCoroutine("checkStoreFinishedRefresh");
	    }
		
		SlideRelativeTo(mBackgroundTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
		SlideRelativeTo(mTitleTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
		SlideRelativeTo(mCoinIndicatorTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);
		SlideRelativeTo(mGemIndicatorTransform, new Vector2(0, 600), mCore.mSlideInDuration, 0, mCore.mEaseType);

		backButtonSlideOut(true);
		FacebookLoginController.instance.OnMenuExit();
	}

	void onCurrencyBalanceChanged (Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
		refreshCoinAndGem();
	}

	void refreshCoinAndGem()
	{
		// The "#,0" format groups thousands and drops decimals using the current culture. For
		// example, 12345 becomes "12,345" in an English culture.
		mTextMeshCoin.text = PlayerManager.instance.coin.ToString("#,0") + " " + System.Convert.ToChar(164);
		mTextMeshGem.text = PlayerManager.instance.gem.ToString("#,0") + " " + System.Convert.ToChar(182);
	}

	void setupStoreItem() {
		
		// Rebuilds only when the row count differs from the data count. With equal counts the
		// existing rows are kept, and updateStoreItem just refreshes them.
		if(mStoreItemList.Count != SELDELOR.Store.StoreManager.instance.mStoreItemDataList.Count) {
			clearStoreItem();

			foreach(SELDELOR.Store.StoreItemData data in SELDELOR.Store.StoreManager.instance.mStoreItemDataList) {
				StoreItem item = getStoreItem();

				item.setData(data);

				item.EvtOnPurchaseClicked += onPurchaseClicked;

				item.EvtOnButtonDown += buttonDownImp;
				item.EvtOnButtonUp += buttonUpImp;
				
				tk2dUILayoutItem layoutItem = new tk2dUILayoutItem();
				layoutItem.gameObj = item.gameObject;
				layoutItem.layout = item.GetComponent<tk2dUILayout>();
				layoutItem.inLayoutList = true;
				layoutItem.fixedSize = true;
				layoutItem.sizeProportion = 1f;

				mContainerSizer.layoutItems.Add(layoutItem);

				mStoreItemList.Add(item);
			}
			mContainerSizer.Refresh();
			// The scroll length counts one sizer spacing per row, e.g. 6 rows at spacing 120 give
			// 720.
			mScrollableArea.ContentLength = mStoreItemList.Count * mContainerSizer.spacing;
		}
	}

	void updateStoreItem() {
		setupStoreItem();

		foreach(StoreItem item in mStoreItemList) {
			item.refresh();
		}
	}

	StoreItem getStoreItem() {
		StoreItem storeItem = null;
		if(mStoreItemCache.Count > 0) {
			storeItem = mStoreItemCache.Pop();
			storeItem.gameObject.SetActive(true);
			return storeItem;
		}
		// Popped rows are already parented under the holder. Only new instances need parenting and
		// a zeroed local position; the sizer places them afterwards.
		GameObject go = Instantiate(mStoreItemPrefab) as GameObject;
		Transform trans = go.transform;
		trans.parent = mStoreItemHolderTransform;
		trans.localPosition = Vector3.zero;

		storeItem = go.GetComponent<StoreItem>();
		return storeItem;
	}

	void returnStoreItem(StoreItem storeItem) {
		storeItem.gameObject.SetActive(false);
		mStoreItemCache.Push(storeItem);
	}

	void clearStoreItem() {
		foreach(StoreItem item in mStoreItemList) {
			returnStoreItem(item);
		}
		mStoreItemList.Clear();
		// Clearing the sizer list keeps it in step with mStoreItemList, since setupStoreItem
		// appends one layout entry per row.
		mContainerSizer.layoutItems.Clear();
	}

	void onStoreButtonClick() {
		// Ignored while the core controller reports input disabled. Otherwise this controller is
		// disabled and the core switches to it.
		if(!coreController.isCurrentControlEnable())
			return;

		isEnabled = false;
		coreController.ChangeController(this);
	}

	void onPurchaseClicked() {
		// The blocker and progress indicator stay up until the market reports the purchase or its
		// cancellation, both of which reach onPurchaseEnd.
		mInputBlockGO.SetActive(true);
		ProgressHandler.instance.showProgress(true);
	}

	void onPurchaseEnd() {

		mInputBlockGO.SetActive(false);
		ProgressHandler.instance.hideProgress();
	}

	void onMarketPurchaseCancel (Soomla.Store.PurchasableVirtualItem pvi)
	{
		onPurchaseEnd();
	}

	void onMarketPurchase (Soomla.Store.PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		// Throws KeyNotFoundException if the extra data lacks orderId. The cast below throws if
		// the item's purchase type is not a market purchase.
		string orderId = extra["orderId"];
		Soomla.Store.PurchaseWithMarket purchaseMarket = (Soomla.Store.PurchaseWithMarket)pvi.PurchaseType;
		string productId = purchaseMarket.MarketItem.ProductId;
		string currencyCode = purchaseMarket.MarketItem.MarketCurrencyCode;
		string priceAndCurrency = purchaseMarket.MarketItem.MarketPriceAndCurrency;
		string amountString = string.Empty;
		double amount = 0f;
		foreach(char c in priceAndCurrency)
		{
			if(char.IsDigit(c) || c == ',' || c == '.')
				amountString += c;
		}
		
		// The price text follows the market's locale, not the device's: the last ',' or '.' is the
		// decimal mark when one or two digits follow it ("1,99", "1.234,56"), otherwise every mark
		// groups thousands ("15.000", "1,299").
		int mark = amountString.LastIndexOfAny(new char[] {',', '.'});
		// Worked example: "1.234,56" gives mark 5 and length 8. Since 8 - 5 = 3, decimals is ".56"
		// and whole is "1.234".
		string decimals = (mark >= 0 && amountString.Length - mark <= 3) ? "." + amountString.Substring(mark + 1) : string.Empty;
		string whole = decimals.Length > 0 ? amountString.Substring(0, mark) : amountString;
		// Continuing the example, "1234" + ".56" parses to 1234.56. For "15.000", the mark leaves
		// 4 characters, so no decimals and 15000 results. An empty digit string makes double.Parse
		// throw FormatException.
		amount = double.Parse(whole.Replace(",", string.Empty).Replace(".", string.Empty) + decimals, System.Globalization.CultureInfo.InvariantCulture);

		ValuePotionManager.TrackPurchaseEvent(productId, amount, currencyCode, orderId, productId);
		refreshCoinAndGem();
        onPurchaseEnd();
	}
}
