/*
 * Drives the main menu scene through MenuHost's taps and checks what each tap leads to: the screen
 * now shown, the text on screen, saved settings and the replies of the test server. MainMenu is
 * the shared start: a fresh run, the home screen, a way in, then a wait for the main menu. Several
 * tests call MenuHost.Restart to begin a new run on the same PlayerPrefs file, which shows what
 * the game saved.
 */
using System;
using UnityEngine;
using Xunit;

// Jobs 2 to 8: the main menu scene as the host builds it, used with the player's taps.
public class MenuTests : GameTest
{
	/// <summary>
	/// Looked up again on every read, so it follows the CoreController of whichever scene is loaded
	/// now.
	/// </summary>
	static BaseController Current { get { return MenuHost.Find<CoreController>().currentController; } }

	/// <summary>
	/// The tap is given no settle time because the wait for MainMenuController is made in real time
	/// by Until, which the Facebook path needs for the network. The extra 4 seconds let the slide
	/// into the main menu finish.
	/// </summary>
	static void MainMenu(bool facebook = false)
	{
		MenuHost.Fresh();
		MenuHost.Load("main_menu", 2f);
		Assert.IsType<HomeMenuController>(Current);
		MenuHost.Tap("HomeMenuController", facebook ? "FBLoginButtonClicked" : "StartGameOffline", settle: 0f);
		MenuHost.Until(() => Current is MainMenuController);
		MenuHost.Run(4f);
	}

	/// <summary>
	/// Run after the key press checks that nothing the key set off threw an exception.
	/// </summary>
	static void Key(KeyCode key, float settle)
	{
		Input.PressKey(key);
		MenuHost.Run(settle);
	}

	[Fact]
	public void Hub_OpensEachScreen_GoesBack_AndQuitsFromThePopup()
	{
		MainMenu();
		// Each pair is a hub button and the controller it must open; Back must always return to
		// MainMenuController.
		foreach (var (button, screen) in new[] { ("ScoreButtonClicked", typeof(ScoreController)), ("AchievementButtonClicked", typeof(AchievementController)),
			("HelpButtonClicked", typeof(TutorialMenuController)), ("OptionButtonClicked", typeof(SettingController)), ("StartButtonClicked", typeof(CharacterSelectionController)) })
		{
			MenuHost.Tap("MainMenuController", button, settle: 5f);
			Assert.IsType(screen, Current);
			MenuHost.Tap("CoreController", "BackButtonClicked", settle: 5f);
			Assert.IsType<MainMenuController>(Current);
		}
		Key(KeyCode.Escape, 2f);
		Assert.Contains("\"Quit the game?\"", MenuHost.Screen());
		MenuHost.Tap("CoreController", "ResumeGame", settle: 2f);
		Assert.DoesNotContain("Quit the game?", MenuHost.Screen());
		MenuHost.Tap("MainMenuController", "OptionButtonClicked", settle: 5f);
		Assert.IsType<SettingController>(Current);
		// The quit is tapped after two Escapes from the settings screen; the test checks only that
		// the quit was requested.
		Key(KeyCode.Escape, 5f);
		Key(KeyCode.Escape, 2f);
		MenuHost.Tap("CoreController", "QuitGame", settle: 0.1f);
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void Labels_ShowTheSavedLanguage()
	{
		MenuHost.Fresh();
		// Set before Restart so that the language must come from the saved prefs on the new run.
		LanguageManager.Instance.SetDefaultLanguage("zh-CHS");
		MenuHost.Restart();
		MenuHost.Load("main_menu", 2f);
		MenuHost.Tap("HomeMenuController", "StartGameOffline", settle: 5f);
		string screen = MenuHost.Screen();
		Assert.Contains("\"开始\"", screen);
		Assert.Contains("\"设置\"", screen);
		// The raw text UIPlay must not show, so the label really was looked up in the saved
		// language.
		Assert.DoesNotContain("UIPlay", screen);
	}

	[Fact]
	public void Settings_CycleTheLanguage_AndKeepMusicOff()
	{
		MainMenu();
		MenuHost.Tap("MainMenuController", "OptionButtonClicked", settle: 5f);
		Assert.Contains("\"v1.0.0\"", MenuHost.Screen());
		// Starting from English, three taps go round id, then zh-CHS, then back to en; each step
		// checks the button's label and the screen title in that language.
		foreach (var (code, label, title) in new[] { ("id", "Bahasa Melayu", "Tetapan"), ("zh-CHS", "中文", "设置"), ("en", "English", "Options") })
		{
			MenuHost.Tap("SettingController", "LanguageButtonClicked", settle: 0.5f);
			Assert.Equal(code, LanguageManager.Instance.language);
			Assert.Contains("\"" + label + "\"", MenuHost.Screen());
			Assert.Contains("\"" + title + "\"", MenuHost.Screen());
		}
		MenuHost.Tap("SettingController", "ToggleMusicClicked", settle: 0.5f);
		Assert.False(MenuHost.Find<AudioController>().mBGMusic.isPlaying);
		MenuHost.Tap("SettingController", "PolicyButtonClicked", settle: 0.5f);
		Assert.Equal(MenuHost.Find<SettingController>().mPolicyURL, EngineLoop.LastOpenedURL);

		// On the new run the music stays off: the saved flag, the stopped track, and the unticked
		// box on the settings screen.
		MenuHost.Restart();
		MenuHost.Load("main_menu", 2f);
		Assert.False(GlobalSettings.instance.mSound);
		Assert.False(MenuHost.Find<AudioController>().mBGMusic.isPlaying);
		MenuHost.Tap("HomeMenuController", "StartGameOffline", settle: 5f);
		MenuHost.Tap("MainMenuController", "OptionButtonClicked", settle: 5f);
		Assert.Contains("<tap SettingController ToggleMusicClicked> (off)", MenuHost.Screen());
		Assert.Contains("[Checkbox_unticked]", MenuHost.Screen());
	}

	[Fact]
	public void ChangeName_RefusesEmptyAndNonAscii_ThenSendsTheNameAndCanShowAgain()
	{
		// A new numeric id each run, so the server sees a player it has not met. Both variables
		// are cleared in finally so later tests don't inherit them.
		string id = "2" + DateTime.UtcNow.Ticks;
		Environment.SetEnvironmentVariable("GAME_FB_USER_ID", id);
		Environment.SetEnvironmentVariable("GAME_FB_USER_NAME", "Siti Ñurhaliza");
		try
		{
			MenuHost.Fresh();
			MenuHost.Load("main_menu", 2f);
			MenuHost.Tap("HomeMenuController", "FBLoginButtonClicked", settle: 0f);
			// Waits for the dialog to slide in, which is when its y position rises above -1.
			MenuHost.Until(() => ChangeNameDialog.Instance.transform.localPosition.y > -1f);
			// A blank name and one with a non-ASCII letter are refused: the dialog stays up after
			// hideChangeNameDialog.
			foreach (string name in new[] { "  ", "Siti Ñ" })
			{
				Assert.Null(Player.Type("ChangeNameDialog", "mTextInput", name));
				MenuHost.Tap("ChangeNameDialog", "hideChangeNameDialog", settle: 1f);
				Assert.Contains("\"Change name\"", MenuHost.Screen());
			}
			Assert.Null(Player.Type("ChangeNameDialog", "mTextInput", "Siti"));
			MenuHost.Tap("ChangeNameDialog", "hideChangeNameDialog", settle: 0f);
			MenuHost.Until(() => Current is MainMenuController);
			Assert.False(ChangeNameDialog.Instance.gameObject.activeSelf);
			ChangeNameDialog.Instance.showChangeNameDialog();
			MenuHost.Run(2f);
			Assert.Contains("\"Change name\"", MenuHost.Screen());
			// Asks the server for the player to show that the accepted name, not the Facebook one,
			// was sent.
			var registered = new SELDELOR.QueryResult();
			Assert.True(GameScene.Run(Current, SELDELOR.LeaderboardQuery.Instance.isRegistered(id, registered)));
			Assert.Equal("Siti", ((System.Collections.Hashtable)registered.jsonResponse)["first_name"]);
			// After the menu is loaded again the dialog is not shown by itself, but can still be
			// called up.
			LoadingScreen.loadLevel("main_menu");
			MenuHost.Run(4f);
			Assert.IsType<MainMenuController>(Current);
			Assert.DoesNotContain("\"Change name\"", MenuHost.Screen());

			ChangeNameDialog.Instance.showChangeNameDialog();
			MenuHost.Run(2f);
			Assert.Contains("\"Change name\"", MenuHost.Screen());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_FB_USER_ID", null);
			Environment.SetEnvironmentVariable("GAME_FB_USER_NAME", null);
		}
	}

	[Fact]
	public void CharacterSelection_UnlocksWithCoins_AndKeepsTheChoice()
	{
		MainMenu(facebook: true);
		MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 3f);
		MenuHost.Until(() => Social.SocialManager.Instance.AchievementManager.AchievementSynced);
		// Index 2 is the hero Aman, the one the unlock assertions below check.
		MenuHost.Tap("CharacterSelectionController", "CharacterChanged", "2", settle: 1f);
		MenuHost.Tap("CharacterSelectionController", "onCharUnlockButtonClicked", settle: 1.5f);
		Assert.Contains("\"Unlock this hero for 5000 coins?\"", MenuHost.Screen());
		Assert.Contains("onCharacterPurchaseGoToStoreClicked", MenuHost.Screen());
		MenuHost.Tap("CharacterSelectionController", "onCharacterPurchaseBackClicked", settle: 1.5f);

		// With 6000 coins the 5000-coin price is paid: 6000 - 5000 leaves the 1000 checked below.
		PlayerManager.instance.addCoin(6000);
		MenuHost.Tap("CharacterSelectionController", "onCharUnlockButtonClicked", settle: 1.5f);
		MenuHost.Tap("CharacterSelectionController", "onCharacterPurchaseClicked", settle: 1.5f);
		Assert.False(CharacterStats.instance.isCharacterLocked("Aman"));
		Assert.Equal(1000, PlayerManager.instance.coin);
		MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 4f);
		Assert.IsType<LevelSelectionController>(Current);
		Assert.Equal("Aman", GlobalSettings.instance.mCharacterSelected);
	}

	// Without a server the settings come late: a hero's info opened and closed before then leaves the
	// screen still waiting for its unlock prices.
	[Fact]
	public void CharacterSelection_PriceFromLateSettings_AfterTheInfoWasClosed()
	{
		// Nothing listens on port 1, so the server's settings never come and the prices wait for
		// the hand-made settings below.
		MenuHost.Fresh("http://127.0.0.1:1/");
		MenuHost.Load("main_menu", 2f);
		MenuHost.Tap("HomeMenuController", "StartGameOffline", settle: 5f);
		MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 4f);
		MenuHost.Tap("CharacterButton", "onCharacterInfoButtonClicked", "0", settle: 3f);
		MenuHost.Tap("CharacterSelectionController", "onCharacterInfoBack", settle: 2f);
		GlobalSettings.instance.setGlobalSettingsFromQuery(new System.Collections.Hashtable { { "CharAmanUnlockPrice", 6000.0 } });
		MenuHost.Run(0.5f);
		// The price at index 2 takes the late 6000, though the hero info had been opened and
		// closed before.
		Assert.Equal(6000, MenuHost.Find<CharacterSelectionController>().mCharacterDetailsList[2].mUnlockPrice);
	}

	[Fact]
	public void LevelSelection_UnlocksWithCoins_AndStartsTheRun()
	{
		MainMenu(facebook: true);
		MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 3f);
		MenuHost.Until(() => Social.SocialManager.Instance.AchievementManager.AchievementSynced);
		MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 4f);
		// Exactly the 15000-coin price of level 1, so the unlock leaves 0 coins.
		PlayerManager.instance.addCoin(15000);
		MenuHost.Tap("LevelSelectionController", "onLevelChanged", "1", settle: 1.5f);
		Assert.Contains("\"Run 25000m in total to unlock, or unlock now for 15000 coins.\"", MenuHost.Screen());
		MenuHost.Tap("LevelSelectionController", "onLevelUnlockClicked", settle: 1.5f);
		Assert.False(LevelStats.instance.isLevelLocked("AbandonedSchool"));
		Assert.Equal(0, PlayerManager.instance.coin);
		Assert.Equal("AbandonedSchool", GlobalSettings.instance.mLevelSelected);

		bool started = false;
		// The "gameplay" scene is replaced by a callback, so the test sees only that the start
		// button loads it.
		EngineLoop.RegisterScene("gameplay", () => started = true);
		MenuHost.Tap("LevelSelectionController", "onStartButtonClicked", settle: 1f);
		Assert.True(started);
		Assert.Contains("AbandonedSchool", PlayerPrefs.GetString("GlobalSettings"));
	}

	[Fact]
	public void Tutorial_PagesGoForwardAndBackAndWrap()
	{
		MainMenu();
		MenuHost.Tap("MainMenuController", "HelpButtonClicked", settle: 4f);
		Assert.Contains("[tutorial 1]", MenuHost.Screen());
		// Three Nexts from page 1 reach page 4, whose dot is PageDot3, so the dots count from 0.
		for (int i = 0; i < 3; i++) MenuHost.Tap("TutorialMenuController", "NextButtonClicked", settle: 0.1f);
		Assert.Contains("[tutorial 4]", MenuHost.Screen());
		Assert.DoesNotContain("[tutorial page base]", MenuHost.Screen());
		Assert.Contains("PageDot3: [Current page dot]", MenuHost.Screen());
		// Two more go to page 5 and then wrap to page 1; Prev from page 1 wraps back to page 5.
		for (int i = 0; i < 2; i++) MenuHost.Tap("TutorialMenuController", "NextButtonClicked", settle: 0.1f);
		Assert.Contains("[tutorial 1]", MenuHost.Screen());
		MenuHost.Tap("TutorialMenuController", "PrevButtonClicked", settle: 0.1f);
		Assert.Contains("[tutorial 5]", MenuHost.Screen());
	}
}
