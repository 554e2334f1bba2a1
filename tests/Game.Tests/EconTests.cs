using System;
using System.Linq;
using Social;
using UnityEngine;
using Xunit;

// The menu scene with the player at the main menu, offline or logged in to Facebook (achievements synced,
// challenges set), as the host starts it.
static class EconMenu
{
	public static BaseController Current { get { return MenuHost.Find<CoreController>().currentController; } }
	public static SocialManager Social { get { return SocialManager.Instance; } }

	public static void MainMenu(bool facebook, string server = null)
	{
		MenuHost.Fresh(server);
		Open(facebook);
	}

	// Loads the menu; a restored Facebook session goes straight to the main menu.
	public static void Open(bool facebook)
	{
		MenuHost.Load("main_menu", 2f);
		if (Current is HomeMenuController)
		{
			MenuHost.Tap("HomeMenuController", facebook ? "FBLoginButtonClicked" : "StartGameOffline", settle: 0f);
			MenuHost.Until(() => Current is MainMenuController);
		}
		if (facebook) MenuHost.Until(() => Social.AchievementManager.AchievementSynced && Social.finishedCheckedServer && !Social.isUpdatingChallenge);
		MenuHost.Run(4f);
	}

	public static bool FBHas(string achievementId)
	{
		var res = new Social.FBWrapper.FBRequestResult();
		Assert.True(GameScene.Run(Social, Social.GetFBEarnedAchievements(res)));
		return Social.FBEarnedAchievementIDList.Contains(achievementId);
	}

	public const string Ach = "http://achievements.example/achievements_2/";
}

// Job 11 (upgrades) and the unlocks of jobs 6-7 that rest on achievements and lifetime distance.
public class EconTests : GameTest
{
	// The first visit shows the tutorial, then the first power-up's info; a level costs coins (too few:
	// the button is off and a tap is refused); each level is saved, earns its achievement (sent to
	// Facebook) and is toasted; level 5 is the last; the levels come back from Facebook after a restart.
	// In English the info texts take the Arial font and its wrap width.
	[Fact]
	public void Upgrades_TooFewCoinsRefused_BoughtToLevelFive_AchievementsSyncedBack()
	{
		EconMenu.MainMenu(facebook: true);
		MenuHost.Tap("UpgradeController", "onUpgradeButtonClick", settle: 3f);
		Assert.Contains("[upgrade tutorial]", MenuHost.Screen());
		MenuHost.Tap("UpgradeController", "onFirstTimeTargetButtonClicked", settle: 3f);
		Assert.Contains("\"Blocks hits while it lasts. Upgrade it to last longer and block more.\"", MenuHost.Screen());
		var upgrades = MenuHost.Find<UpgradeController>();
		Assert.All(upgrades.mInfoTextMeshList, t => Assert.Equal((upgrades.mTextWordWrapWidthForArial, upgrades.mArialFont.GetComponent<tk2dFont>().data), (t.wordWrapWidth, t.font)));
		MenuHost.Tap("UpgradeController", "onInfoMessageBack", settle: 2f);

		var shield = MenuHost.Find<UpgradeController>().GetComponentsInChildren<UpgradeItem>().First();
		Assert.Equal("not tappable (disabled)", Player.Tap("UpgradeItem", "onUpgradeClicked", "0"));
		PlayerManager.instance.addCoin(400);
		shield.onUpgradeClicked();
		Assert.Equal(0, PowerupUpgradeManager.instance.getPowerupLevel("Shield"));
		Assert.Equal(400, PlayerManager.instance.coin);

		PlayerManager.instance.addCoin(18600);
		MenuHost.Tap("CoreController", "BackButtonClicked", settle: 3f);
		MenuHost.Tap("UpgradeController", "onUpgradeButtonClick", settle: 3f);
		MenuHost.Tap("UpgradeItem", "onUpgradeClicked", "0", settle: 0.5f);
		Assert.Contains("\"Shield!\"", MenuHost.Screen());
		Assert.Contains("\"Level 1!\"", MenuHost.Screen());
		for (int i = 2; i <= 5; i++) MenuHost.Tap("UpgradeItem", "onUpgradeClicked", "0", settle: 0.5f);
		Assert.Equal(5, PowerupUpgradeManager.instance.getPowerupLevel("Shield"));
		Assert.Equal(0, PlayerManager.instance.coin);
		Assert.Equal("MAX", shield.mTextMeshPrice.text);
		Assert.Contains("\"Level 5: lasts 10s, blocks 3 hit(s)\"", MenuHost.Screen());
		Assert.Equal(5, Convert.ToInt32(SecuredPlayerPrefs.getHashtable("UpgradeStatus", null)["Shield"]));
		Assert.All(Enumerable.Range(1, 5), i => Assert.True(EconMenu.FBHas(EconMenu.Ach + "ach_upgrade_shield_" + i + ".html")));
		Assert.False(EconMenu.FBHas(EconMenu.Ach + "ach_upgrade_rage_1.html"));
		PlayerManager.instance.addCoin(5000);
		MenuHost.Tap("CoreController", "BackButtonClicked", settle: 3f);
		MenuHost.Tap("UpgradeController", "onUpgradeButtonClick", settle: 3f);
		Assert.Equal("not tappable (disabled)", Player.Tap("UpgradeItem", "onUpgradeClicked", "0"));

		MenuHost.Restart();
		EconMenu.Open(facebook: true);
		MenuHost.Tap("UpgradeController", "onUpgradeButtonClick", settle: 3f);
		Assert.Equal(5, PowerupUpgradeManager.instance.getPowerupLevel("Shield"));
		Assert.Equal(0, PowerupUpgradeManager.instance.getPowerupLevel("RageCharge Rate Enhance"));
		Assert.Contains("\"MAX\"", MenuHost.Screen());
	}

	// A hero whose achievement Facebook holds (earned on another device) is unlocked after the sync; the
	// other levels unlock once the lifetime distance reaches 25,000 m, which earns and toasts their
	// achievements and sends them to Facebook.
	[Fact]
	public void Unlocks_HeroByItsFacebookAchievement_LevelsByLifetimeDistance()
	{
		EconMenu.MainMenu(facebook: true);
		Assert.True(CharacterStats.instance.isCharacterLocked("Kulat"));
		var res = new Social.FBWrapper.FBRequestResult();
		Assert.True(GameScene.Run(EconMenu.Social, EconMenu.Social.SubmitAchievement(EconMenu.Ach + "ach_char_kulat.html", res)));
		GlobalStats.instance.mTotalDistanceTraveled = 24999;
		GlobalStats.instance.save();

		MenuHost.Restart();
		EconMenu.Open(facebook: true);
		MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 3f);
		Assert.False(CharacterStats.instance.isCharacterLocked("Kulat"));
		Assert.True(CharacterStats.instance.isCharacterLocked("QiQi"));
		MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 4f);
		Assert.Contains("[abandoned school_L]", MenuHost.Screen());
		Assert.True(LevelStats.instance.isLevelLocked("AbandonedSchool"));

		MenuHost.Tap("CoreController", "BackButtonClicked", settle: 4f);
		GlobalStats.instance.mTotalDistanceTraveled = 25000;
		MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 0.5f);
		Assert.Contains("\"Back to School\"", MenuHost.Screen());
		MenuHost.Run(4f);
		Assert.Contains("[abandoned school]", MenuHost.Screen());
		Assert.Contains("[destroyed city]", MenuHost.Screen());
		Assert.False(LevelStats.instance.isLevelLocked("DestroyedCity"));
		Assert.True(EconMenu.FBHas(EconMenu.Ach + "ach_level_abandonedschool.html"));
		Assert.True(EconMenu.FBHas(EconMenu.Ach + "ach_level_destroyedcity.html"));
	}

	// Steps a run, closing a dialogue as a tap on its bubble does.
	static bool Play(Func<bool> until, float seconds)
	{
		for (float t = 0; t < seconds && !until(); t += 1f / 30)
		{
			if (Dialogue.instance.mDialogueGO.activeSelf) Assert.Null(Player.Tap("Dialogue", "onExit"));
			EngineLoop.Step(1f / 30);
		}
		return until();
	}

	// Job 12's in-game gem store: with too few gems for the revive, the popup opens the store over the
	// run (the revive needs a Facebook login); it lists only the gem packs with their market prices; a purchase blocks it until the billing
	// stand-in answers unpaid; back closes it and the revive offer takes taps again. The store's debug key V
	// leaves the gems alone while the store is hidden.
	[Fact]
	public void InGameStore_FromTheRevivePopup_GemPacksOnly_UnpaidPurchaseUnblocks()
	{
		TestEnv.Fresh();
		UnityEngine.Random.seed = 1;
		Scenes.Register(TestEnv.ServerUrl);
		GlobalSettings.instance.mCharacterSelected = "X";
		foreach (var key in new[] { "trapSeen", "powerupCoin", "powerupMagnet", "powerupRage", "powerupShield", "bikePickup", "rageCharged" }) FirstTimeManager.instance.mark(key);
		Application.LoadLevel("gameplay");
		EngineLoop.Step(1f / 30);
		Assert.True(GameScene.Run(SocialManager.Instance, SocialManager.Instance.Login(new Social.FBWrapper.FBRequestResult())));
		Assert.True(Play(() => GameManager.instance.GameStarted, 3));
		Input.PressKey(KeyCode.V);
		EngineLoop.Step(1f / 30);
		Assert.Equal(5, PlayerManager.instance.gem);
		PlayerManager.instance.minusGem(5);
		var gm = GameManager.instance;
		gm.mGangLeader.transform.position = gm.mHero.transform.position - new Vector3(0.6f, 0, 0);
		var yes = ReviveManager.instance.mReviveBackgroundTransform.Find("YesButton").gameObject;
		Assert.True(Play(() => yes.activeInHierarchy && yes.GetComponent<Collider2D>().enabled, 8));
		Assert.Null(Player.Tap("ReviveManager", "onReviveClicked"));
		EngineLoop.Run(2f);
		Assert.Null(Player.Tap("ReviveManager", "onOpenStoreClicked"));
		var store = InGameStoreController.instance;
		Assert.True(TestEnv.RunUntil(() => store.mStoreMenu.activeSelf, 2));
		EngineLoop.Run(0.5f);

		var rows = store.mStoreItemHolderTransform.GetComponentsInChildren<StoreItem>();
		Assert.Equal(new[] { ("20 Gems", "$0.99"), ("120 Gems", "$4.99"), ("300 Gems", "$9.99") }, rows.Select(r => (r.mTextMeshName.text, r.mTextMeshPurchaseButton.text)));
		Assert.Equal("0 " + Convert.ToChar(182), store.mTextMeshGem.text);
		Assert.Null(Player.Tap("StoreItem", "onPurchaseClicked", "1"));
		Assert.True(store.mInputBlockGO.activeSelf);
		EngineLoop.Step(1f / 30);
		Assert.False(store.mInputBlockGO.activeSelf);
		Assert.Equal(0, PlayerManager.instance.gem);

		Assert.Null(Player.Tap("InGameStoreController", "onBackButtonClicked"));
		EngineLoop.Step(1f / 30);
		Assert.False(store.mStoreMenu.activeSelf);
		Assert.False(ReviveManager.instance.mPopupTransform.gameObject.activeSelf);
		Assert.Null(Player.Tap("ReviveManager", "onReviveClicked"));
		Assert.True(ReviveManager.instance.mPopupTransform.gameObject.activeSelf);
	}
}
