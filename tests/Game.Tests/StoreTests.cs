using System;
using UnityEngine;
using Xunit;

// The wallet and the store screen on the catalogue "ApokalipsXAsset" (StoreManager → the store library).
public class StoreTests : GameTest
{
	// The store screen as the menu scene has it, with the row prefab its list instantiates.
	static StoreController StoreScreen(CoreController core)
	{
		var row = EngineLoop.MakePrefab(() =>
		{
			var go = new GameObject("StoreItem");
			go.AddComponent<tk2dUILayout>();
			var item = go.AddComponent<StoreItem>();
			item.mStoreItemSprite = GameScene.Part<tk2dSprite>(go.transform, "Icon");
			item.mTextMeshName = GameScene.Part<tk2dTextMesh>(go.transform, "Name");
			item.mTextMeshDescription = GameScene.Part<tk2dTextMesh>(go.transform, "Description");
			var buy = GameScene.Part<tk2dUIItem>(go.transform, "Buy");
			buy.sendMessageTarget = go;
			buy.SendMessageOnClickMethodName = "onPurchaseClicked";
			item.mTextMeshPurchaseButton = GameScene.Part<tk2dTextMesh>(buy.transform, "Price");
			return go;
		});
		return GameScene.Make<StoreController>("StoreController", s =>
		{
			var t = s.transform;
			s.mCore = core;
			s.mPromptFBLogin = false;
			s.mStoreMenu = Build.Go("StoreMenu", t);
			s.mContentGO = Build.Go("Content", t);
			s.mInputBlockGO = Build.Go("InputBlock", t);
			s.mBackgroundTransform = Build.Go("Background", s.mStoreMenu.transform).transform;
			s.mTitleTransform = Build.Go("Title", s.mStoreMenu.transform).transform;
			s.mCoinIndicatorTransform = Build.Go("Coins", s.mStoreMenu.transform).transform;
			s.mGemIndicatorTransform = Build.Go("Gems", s.mStoreMenu.transform).transform;
			s.mTextMeshCoin = GameScene.Part<tk2dTextMesh>(s.mCoinIndicatorTransform, "Text");
			s.mTextMeshGem = GameScene.Part<tk2dTextMesh>(s.mGemIndicatorTransform, "Text");
			s.mScrollableArea = GameScene.Part<tk2dUIScrollableArea>(s.mContentGO.transform, "Scroll");
			s.mScrollableAreaTransform = s.mScrollableArea.transform;
			s.mContainerSizer = GameScene.Part<tk2dUILayoutContainerSizer>(s.mScrollableAreaTransform, "Items");
			s.mStoreItemHolderTransform = s.mContainerSizer.transform;
			s.mStoreItemPrefab = row;
		});
	}

	// PlayerManager keeps coins and gems in the store inventory: 5 starting gems given once per profile,
	// coins added and taken, a take above the balance refused, balances kept across a restart.
	[Fact]
	public void Wallet_StartingGemsOnceCoinsAddedAndTakenTooFewRefused()
	{
		TestEnv.Fresh();
		var store = GameScene.Store();
		string coinId = store.getCurrencyIdByName("coin"), gemId = store.getCurrencyIdByName("gem");
		var wallet = PlayerManager.instance;
		Assert.Equal(5, wallet.gem);
		Assert.Equal(0, wallet.coin);

		wallet.addCoin(300);
		wallet.minusCoin(500);
		Assert.Equal(300, wallet.coin);
		wallet.minusCoin(120);
		wallet.minusGem(2);
		Assert.Equal(180, Soomla.Store.StoreInventory.GetItemBalance(coinId));
		Assert.Equal(3, Soomla.Store.StoreInventory.GetItemBalance(gemId));

		TestEnv.Restart();
		GameScene.Store();
		Assert.Equal(180, PlayerManager.instance.coin);
		Assert.Equal(3, PlayerManager.instance.gem);
	}

	// The store lists the catalogue's packs with market prices; a purchase blocks the screen until the
	// market answers: unpaid, it is cancelled and nothing is given; paid, the pack's coins arrive.
	[Fact]
	public void MarketPurchase_UnpaidIsCancelledPaidGivesThePack()
	{
		TestEnv.Fresh();
		GameScene.Analytics();
		GameScene.Progress();
		GameScene.Store();
		var screen = StoreScreen(GameScene.Core());
		EngineLoop.Step(1f / 30);
		Assert.False(screen.mStoreMenu.activeSelf);

		screen.OnMenuEnter();
		var holder = screen.mStoreItemHolderTransform;
		Assert.True(TestEnv.RunUntil(() => holder.gameObject.activeSelf, 1f));
		Assert.Equal(6, holder.childCount);
		var row = holder.GetChild(0).GetComponent<StoreItem>();
		Assert.Equal("coin_pack_5000", row.mData.mItemId);
		Assert.Equal("$0.99", row.mTextMeshPurchaseButton.text);
		Assert.Equal("coin pack 1", row.mStoreItemSprite.CurrentSprite.name);
		Assert.Equal("gem pack 2", holder.GetChild(5).GetComponent<StoreItem>().mStoreItemSprite.CurrentSprite.name);
		Assert.StartsWith("0 ", screen.mTextMeshCoin.text);
		Assert.StartsWith("5 ", screen.mTextMeshGem.text);
		var buy = row.transform.Find("Buy").GetComponent<tk2dUIItem>();

		Assert.True(buy.SimulateClick());
		Assert.True(screen.mInputBlockGO.activeSelf);
		Assert.True(TestEnv.RunUntil(() => !screen.mInputBlockGO.activeSelf, 1f));
		Assert.Equal(0, PlayerManager.instance.coin);
		Assert.StartsWith("0 ", screen.mTextMeshCoin.text);

		Soomla.Store.SoomlaStore.BillingStandIn.PayNextPurchase = true;
		Assert.True(buy.SimulateClick());
		Assert.True(screen.mInputBlockGO.activeSelf);
		Assert.True(TestEnv.RunUntil(() => !screen.mInputBlockGO.activeSelf, 1f));
		Assert.Equal(5000, PlayerManager.instance.coin);
		Assert.StartsWith(5000.ToString("#,0") + " ", screen.mTextMeshCoin.text);
	}
}
