using System;
using System.Linq;
using Social;
using UnityEngine;
using Xunit;

// Jobs 13 and 15-18 through the host's menu scene, against stubs/Server and the Facebook stand-in.
public class SocialTests : GameTest
{
	static SocialManager Social { get { return SocialManager.Instance; } }

	// Sharing from the main menu logs in first; the share pays the server's reward (5 gems) once a day,
	// with a toast. Logged out from the options, the next start is at the home screen; logged in, the
	// next start restores the session and goes to the main menu.
	[Fact]
	public void Facebook_ShareRewardOnceADay_LogoutAndSessionRestore()
	{
		EconMenu.MainMenu(facebook: false);
		Assert.False(Social.IsLoggedIn);
		MenuHost.Tap("MainMenuController", "FBButtonClicked", settle: 0f);
		MenuHost.Until(() => PlayerManager.instance.gem == 10);
		MenuHost.Run(0.5f);
		Assert.Contains("\"+5 " + Convert.ToChar(182) + "\"", MenuHost.Screen());
		Assert.True(Social.IsLoggedIn);
		MenuHost.Run(4f);
		MenuHost.Tap("MainMenuController", "FBButtonClicked", settle: 4f);
		Assert.Equal(10, PlayerManager.instance.gem);

		MenuHost.Restart();
		MenuHost.Load("main_menu", 2f);
		MenuHost.Until(() => EconMenu.Current is MainMenuController && Social.AchievementManager.AchievementSynced);
		MenuHost.Run(4f);
		MenuHost.Tap("MainMenuController", "OptionButtonClicked", settle: 4f);
		Assert.Contains("\"Log out\"", MenuHost.Screen());
		MenuHost.Tap("SettingController", "LogoutFBClicked", settle: 1f);
		Assert.Contains("\"Log in\"", MenuHost.Screen());
		Assert.False(Social.IsLoggedIn);

		MenuHost.Restart();
		MenuHost.Load("main_menu", 4f);
		Assert.IsType<HomeMenuController>(EconMenu.Current);
	}

	// A tap that refetches the board, then the wait for the server's answer.
	static ScoreContent[] Board(ScoreController s, string method, string arg = null)
	{
		MenuHost.Tap("ScoreController", method, arg, settle: 0f);
		MenuHost.Until(() => s.mScrollArea.gameObject.activeSelf);
		MenuHost.Run(0.5f);
		return s.mScrollArea.contentContainer.GetComponentsInChildren<ScoreContent>();
	}

	static ScoreContent Pinned(ScoreController s)
	{
		return (ScoreContent)typeof(ScoreController).GetField("mAnchoredItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(s);
	}

	// Global, Weekly and Facebook tabs come from the server for the level of the page, with the rows'
	// flags from the file host; the player's row is marked and, out of view, pinned at the edge; the
	// Local tab is the device's board; the pages go round the levels.
	[Fact]
	public void Leaderboard_TabsFilledPerLevelPage_PlayerRowPinned_LocalBoard()
	{
		using var server = new StandInServer(null);
		EconMenu.MainMenu(facebook: true, server: server.Url);
		var q = SELDELOR.LeaderboardQuery.Instance;
		for (int i = 1; i <= 11; i++)
		{
			string id = "9000" + i;
			Assert.True(GameScene.Run(q, q.register(id, "Rival", i.ToString(), "", "", "ms_MY", "", new SELDELOR.QueryResult())));
			Assert.True(GameScene.Run(q, q.submitScore(id, "app", "DestroyedCity", 1000 + i, new SELDELOR.QueryResult())));
		}
		Assert.True(GameScene.Run(Social, Social.SubmitScore("DestroyedCity", 950, new Social.FBWrapper.FBRequestResult())));

		MenuHost.Tap("MainMenuController", "ScoreButtonClicked", settle: 0f);
		var screen = MenuHost.Find<ScoreController>();
		MenuHost.Until(() => MenuHost.Screen().Contains("\"Siti Aminah\""));
		MenuHost.Run(3f);
		Board(screen, "onPrevButtonPressed");
		Assert.Contains("\"Destroyed City\"", MenuHost.Screen());
		foreach (int tab in new[] { 0, 1 })
		{
			var rows = Board(screen, "LeaderboardChanged", tab.ToString());
			Assert.Equal(new[] { "Rival 11", "Rival 10", "Rival 9" }, rows.Take(3).Select(r => r.mName.text));
			Assert.Equal("1,011", rows[0].mScore.text);
			Assert.Equal(("12", "Local Player", "950"), (rows[11].mRank.text, rows[11].mName.text, rows[11].mScore.text));
			MenuHost.Until(() => rows[0].mSprite.gameObject.activeSelf);
			Assert.True(Pinned(screen).gameObject.activeSelf);
			Assert.Equal(("12", "Local Player"), (Pinned(screen).mRank.text, Pinned(screen).mName.text));
			Assert.Equal(screen.mLowerAnchor, Pinned(screen).transform.localPosition.y);
		}
		// The Facebook stand-in's user has no friends: as a login with two friends playing would, the
		// query gets their ids; the board is theirs and the player's, flags by the server's country codes.
		q.setFriendList(new System.Collections.Generic.List<string> { "90001", "90002" });
		var board = Board(screen, "LeaderboardChanged", "2");
		Assert.Equal(new[] { "Rival 2", "Rival 1", "Local Player", "" }, board.Take(4).Select(r => r.mName.text));
		Assert.Equal(new[] { "my", "my", "us" }, board.Take(3).Select(r => r.mCountryCode));
		MenuHost.Until(() => board[1].mSprite.gameObject.activeSelf);
		Assert.False(Pinned(screen).gameObject.activeSelf);
		Board(screen, "LeaderboardChanged", "3");
		board = Board(screen, "onNextButtonPressed");
		Assert.Contains("\"Destroyed Town\"", MenuHost.Screen());
		Assert.Equal(("1", "-", "900"), (board[0].mRank.text, board[0].mName.text, board[0].mScore.text));
	}

	// A run's counters as GameManager holds them while it runs (set here without the run's scene).
	static void RunCounters(int coins, float distance, int kills, int destroyed)
	{
		var gm = GameManager.instance;
		if (gm == null)
		{
			var go = new GameObject("GameManager");
			go.SetActive(false);
			gm = go.AddComponent<GameManager>();
			typeof(GameManager).GetProperty("instance").SetValue(null, gm);
		}
		foreach (var (name, value) in new (string, object)[] { ("CoinsCollected", coins), ("DistanceTraveled", distance), ("EnemiesKilled", kills), ("DestructibleDestroyed", destroyed) })
			typeof(GameManager).GetProperty(name).SetValue(gm, value);
	}

	// Today's challenge (any of the server's set) met during a run is paid and toasted at once, and only
	// once; weekly progress is kept only at the end of the run. The next challenge day (server time)
	// continues the streak: day 2 pays 500; a day missed starts it over. The challenge screen shows the
	// daily track and the weekly grid; the main menu's ticker shows today's challenge, and starts over
	// on the open ones when the menu is entered again after a weekly challenge is done.
	[Fact]
	public void Challenges_DailyPaidOnce_WeeklyKeptAtTheEnd_StreakDayAndScreen()
	{
		EconMenu.MainMenu(facebook: true);
		var daily = Social.dailyChallengeList[0];
		var weekly = Social.weeklyChallengeList;
		Assert.Contains("\"Today: " + daily.description + "\"", MenuHost.Screen());
		Assert.Equal((global::Social.Challenge.RewardType.Coin, 250), (daily.mReward.mType, daily.mReward.mAmount));

		RunCounters(700, 3100, 25, 12);
		Social.onValidate(false);
		MenuHost.Until(() => daily.isComplete());
		MenuHost.Run(0.5f);
		Assert.Contains("\"+250 " + Convert.ToChar(164) + "\"", MenuHost.Screen());
		Assert.Equal(250, PlayerManager.instance.coin);
		Assert.All(weekly, w => Assert.Equal(0, w.mCurrentValue));

		Social.onValidate(true);
		MenuHost.Until(() => weekly.Any(w => w.mCurrentValue > 0));
		Assert.Equal(250, PlayerManager.instance.coin);
		Assert.All(weekly, w => Assert.False(w.isComplete()));

		Social.forceNextDay();
		MenuHost.Until(() => Social.challengeDay == 1);
		Assert.Equal(500, Social.dailyChallengeList[0].mReward.mAmount);
		Assert.False(Social.dailyChallengeList[0].isComplete());
		MenuHost.Tap("ChallengeController", "onChallengeButtonClick", settle: 3f);
		string screen = MenuHost.Screen();
		Assert.Contains("\"" + Social.dailyChallengeList[0].description + "\"", screen);
		Assert.Contains("\"Next challenge in ", screen);
		var days = MenuHost.Find<ChallengeController>().GetComponentsInChildren<DailyChallengeItem>();
		Assert.Equal(new[] { true, false, false, false, false }, days.Select(d => d.mCompletedGO.activeSelf));
		Assert.Equal((500, "Day 2"), (days[1].mData.mRewardAmount, days[1].mDay.text));
		Assert.Equal("daily_reward_unknown", days[4].mFrameSprite.CurrentSprite.name);
		MenuHost.Tap("ChallengeController", "onChallengeToggleChanged", "1", settle: 2f);
		Assert.Contains("\"" + weekly[0].description + "\"", MenuHost.Screen());
		Assert.Contains("\"" + weekly[0].mCurrentValue.ToString("#,0") + "\"", MenuHost.Screen());

		Social.forceNextDay();
		MenuHost.Until(() => Social.challengeDay == 0);

		MenuHost.Tap("CoreController", "BackButtonClicked", settle: 4f);
		var menu = MenuHost.Find<MainMenuController>();
		Assert.True(TestEnv.RunUntil(() => menu.mChallengeButtonMessageLabel2.text.StartsWith("Weekly #3:"), 600));
		Social.weeklyChallengeList[0].mCurrentValue = Social.weeklyChallengeList[0].mTargetValue;
		MenuHost.Tap("MainMenuController", "OptionButtonClicked", settle: 5f);
		MenuHost.Tap("CoreController", "BackButtonClicked", settle: 5f);
		Assert.StartsWith("Today: ", menu.mChallengeButtonMessageLabel1.text);
	}

	// A lifetime stat reaching its target earns the achievement at the run's end check: toasted, sent
	// to Facebook, and after a restart synced back from there; the achievement screen shows it earned
	// and the statistics tab shows the stat. The rules hold when first looked at before the social manager
	// exists; one earned just before the app closes is sent at the next start.
	[Fact]
	public void Achievements_EarnedFromAStat_SentToFacebookAndSyncedBack_BothTabs()
	{
		MenuHost.Fresh();
		AchievementRuleHandler.instance.validateActiveAchievments(false);
		EconMenu.Open(facebook: true);
		MenuHost.Tap("MainMenuController", "AchievementButtonClicked", settle: 4f);
		Assert.Contains("[achievement_coin 1]", MenuHost.Screen());
		Assert.Contains("\"0 / 1,000\"", MenuHost.Screen());
		Assert.DoesNotContain("\"0 / 0\"", MenuHost.Screen());
		GlobalStats.instance.mTotalCoinsCollected = 1000;
		GlobalStats.instance.save();
		AchievementRuleHandler.instance.validateActiveAchievments(false);
		MenuHost.Run(0.5f);
		Assert.Contains("\"Achievement unlocked!\"", MenuHost.Screen());
		Assert.Contains("\"Coin Collector\"", MenuHost.Screen());
		MenuHost.Until(() => EconMenu.FBHas(EconMenu.Ach + "ach_coin_1.html"));
		Assert.False(EconMenu.FBHas(EconMenu.Ach + "ach_distance_1.html"));
		Social.AchievementManager.EarnAchievement(EconMenu.Ach + "ach_kill_1.html");

		MenuHost.Restart();
		EconMenu.Open(facebook: true);
		Assert.True(Social.AchievementList.Single(a => a.mId == EconMenu.Ach + "ach_coin_1.html").mEarned);
		MenuHost.Until(() => EconMenu.FBHas(EconMenu.Ach + "ach_kill_1.html"));
		MenuHost.Tap("MainMenuController", "AchievementButtonClicked", settle: 4f);
		Assert.Contains("[achievement_coin]", MenuHost.Screen());
		Assert.Contains("[achievement_distance 1]", MenuHost.Screen());
		MenuHost.Tap("AchievementController", "NextTabButton", settle: 2f);
		string stats = MenuHost.Screen();
		Assert.Contains("\"Statistics\"", stats);
		Assert.Contains("\"Coins collected\"", stats);
		Assert.Contains("\"1,000\"", stats);
	}

	// The partner sign-in opens by name from character selection; a wrong password slides in the error
	// panel with the server's message, a tap slides it away, the account's password passes.
	[Fact]
	public void PartnerSignIn_FromCharacterSelection_ErrorPanelThenPass()
	{
		EconMenu.MainMenu(facebook: false);
		MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 4f);
		MenuHost.Tap("CharacterSelectionController", "promptTalvirioFenroRiaLogin", settle: 2f);
		Assert.DoesNotContain("Invalid username", MenuHost.Screen());
		Assert.Null(Player.Type("TalvirioFenroRiaLoginController", "mTextInputID", "tester"));
		Assert.Null(Player.Type("TalvirioFenroRiaLoginController", "mTextInputPwd", "wrong"));
		MenuHost.Tap("TalvirioFenroRiaLoginController", "loginButton", settle: 0f);
		MenuHost.Until(() => MenuHost.Screen().Contains("\"Invalid username or password.\""));
		MenuHost.Run(2f);
		MenuHost.Tap("TalvirioFenroRiaLoginController", "onErrorMessageDisable", settle: 2f);
		Assert.DoesNotContain("Invalid username", MenuHost.Screen());
		Assert.Null(Player.Type("TalvirioFenroRiaLoginController", "mTextInputPwd", "letmein1"));
		MenuHost.Tap("TalvirioFenroRiaLoginController", "loginButton", settle: 0f);
		var screen = MenuHost.Find<TalvirioFenroRiaLoginController>();
		MenuHost.Until(() => PlayerPrefs.GetInt(screen.mPrefsKey_FirstPressSeriGala) == 1);
		MenuHost.Run(2f);
		Assert.DoesNotContain("Username", MenuHost.Screen());
		Assert.IsType<CharacterSelectionController>(EconMenu.Current);
		MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 4f);
		Assert.IsType<LevelSelectionController>(EconMenu.Current);
	}
}
