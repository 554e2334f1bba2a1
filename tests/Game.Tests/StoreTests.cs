using System;
using UnityEngine;
using Xunit;

// The wallet and the store screen on the catalogue "ApokalipsXAsset" (StoreManager → the store library).
public class StoreTests : GameTest
{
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

	// The store lists the catalogue's packs with market prices, every row in reach; a purchase blocks the screen
	// until the market answers: unpaid, it is cancelled and nothing is given; paid, the pack's coins arrive
	// and its price is tracked.
	[Fact]
	public void MarketPurchase_UnpaidIsCancelledPaidGivesThePack()
	{
		EconMenu.MainMenu(facebook: true);
		MenuHost.Tap("StoreController", "onStoreButtonClick", settle: 5f);
		var screen = MenuHost.Find<StoreController>();
		string shown = MenuHost.Screen();
		Assert.Contains("\"$0.99\"", shown);
		Assert.Contains("[coin pack 1]", shown);
		Assert.Contains("\"300 Gems\"", shown);
		Assert.Contains("\"0 " + Convert.ToChar(164) + "\"", shown);
		Assert.Contains("\"5 " + Convert.ToChar(182) + "\"", shown);

		Assert.Null(Player.Tap("StoreItem", "onPurchaseClicked", "5"));
		Assert.True(screen.mInputBlockGO.activeSelf);
		MenuHost.Run(1f);
		Assert.False(screen.mInputBlockGO.activeSelf);
		Assert.Equal(5, PlayerManager.instance.gem);

		// A market in a comma-decimal locale: the tracked amount is still 0.99.
		var pack = (Soomla.Store.PurchasableVirtualItem)Soomla.Store.StoreInfo.GetItemByItemId(SELDELOR.Store.StoreManager.instance.mStoreItemDataList[0].mItemId);
		((Soomla.Store.PurchaseWithMarket)pack.PurchaseType).MarketItem.MarketPriceAndCurrency = "0,99 €";
		var log = new System.IO.StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		Soomla.Store.SoomlaStore.BillingStandIn.PayNextPurchase = true;
		try { MenuHost.Tap("StoreItem", "onPurchaseClicked", "0", settle: 1f); }
		finally { Console.SetError(stderr); }
		Assert.Matches(@"ValuePotion purchase: \S+ 0[.,]99 USD", log.ToString());
		Assert.False(screen.mInputBlockGO.activeSelf);
		Assert.Equal(5000, PlayerManager.instance.coin);
		Assert.Contains("\"5,000 " + Convert.ToChar(164) + "\"", MenuHost.Screen());
	}
}
