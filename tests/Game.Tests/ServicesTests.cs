using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Jobs 25-27 as the program joins them: ads, analytics and downloads, against stubs/Server.
public class ServicesTests : GameTest
{
	static HTTPDownload Downloads()
	{
		var dl = new GameObject("HTTPDownload").AddComponent<HTTPDownload>();
		dl.httpDataPathUrl = TestEnv.ServerUrl + "data/";
		return dl;
	}

	static ScoreContent Row(int rank, string country)
	{
		var go = new GameObject("Row" + rank);
		go.SetActive(false);
		var row = go.AddComponent<ScoreContent>();
		row.mRank = GameScene.Part<tk2dTextMesh>(go.transform, "Rank");
		row.mName = GameScene.Part<tk2dTextMesh>(go.transform, "Name");
		row.mScore = GameScene.Part<tk2dTextMesh>(go.transform, "Score");
		row.mSprite = GameScene.Part<tk2dSprite>(go.transform, "Flag");
		row.mContentBG = GameScene.Part<tk2dSprite>(go.transform, "BG");
		row.SetContent(rank, "p" + rank, 100 - rank, country);
		go.SetActive(true);
		return row;
	}

	// Job 27: two leaderboard rows ask for one flag: one download calls both back, each use counted until unloaded.
	[Fact]
	public void CountryFlag_DownloadedOnceForEveryRowAndCountedUntilUnloaded()
	{
		TestEnv.Fresh();
		var dl = Downloads();
		var rows = new[] { Row(1, "MY"), Row(2, "MY") };
		Assert.False(rows[0].mSprite.gameObject.activeSelf);
		Assert.True(GameScene.Until(() => rows.All(r => r.mSprite.gameObject.activeSelf)));
		Assert.NotNull(rows[0].mSprite.Collection);
		Assert.Same(rows[0].mSprite.Collection, rows[1].mSprite.Collection);
		Assert.Empty(dl.mLoadingList);

		rows[0].gameObject.SetActive(false);
		dl.getSpriteSize("countryflag/MY.png", out int w, out int h);
		Assert.Equal((16, 11), (w, h));
		rows[1].gameObject.SetActive(false);
		dl.getSpriteSize("countryflag/MY.png", out w, out h);
		Assert.Equal((0, 0), (w, h));
	}

	static Ads HouseAd()
	{
		new GameObject("Camera").AddComponent<tk2dCamera>();
		new GameObject("AdsManager").AddComponent<AdsManager>();
		var go = new GameObject("Ads");
		go.SetActive(false);
		var ads = go.AddComponent<Ads>();
		ads.mTransparentMaskSprite = GameScene.Part<tk2dSprite>(go.transform, "Mask");
		ads.mSprite = GameScene.Part<tk2dSprite>(go.transform, "AdImage");
		foreach (var name in new[] { "adsButton", "exitButton" })
		{
			var item = GameScene.Part<tk2dUIItem>(go.transform, name);
			item.gameObject.AddComponent<BoxCollider2D>();
			item.sendMessageTarget = go;
			item.SendMessageOnClickMethodName = name;
			if (name == "adsButton") ads.mAdsButton = item; else ads.mExitButton = item;
		}
		go.SetActive(true);
		EngineLoop.Step(1f / 30);
		return ads;
	}

	// Job 25, the house ad: its image comes from the file host and sizes the overlay; the ad button opens the link, exit unloads it.
	[Fact]
	public void HouseAd_LoadsItsImageFromTheFileHostShowsAndExits()
	{
		TestEnv.Fresh();
		var dl = Downloads();
		var ads = HouseAd();
		Assert.Same(ads, AdsManager.instance.mAds);
		ads.load();
		Assert.True(GameScene.Until(() => ads.mSprite.Collection != null));
		// 32x24 pixels at 100 per meter; the exit button sits on the top-right corner less 0.25 pixels.
		Assert.Equal(0.1575f, ads.mExitButton.transform.localPosition.x, 4);
		Assert.Equal(0.1175f, ads.mExitButton.transform.localPosition.y, 4);
		Assert.Equal(new Vector2(0.32f, 0.24f).ToString(), ((BoxCollider2D)ads.mAdsButton.collider2D).size.ToString());

		ads.showAds();
		Assert.Equal(0.5f, ads.mTransparentMaskSprite.color.a);
		Assert.True(ads.mSprite.gameObject.activeSelf);
		Assert.True(ads.mAdsButton.SimulateClick());
		Assert.Equal(ads.mAdsURL, EngineLoop.LastOpenedURL);
		bool exited = false;
		ads.EvtOnExitButtonClicked += () => exited = true;
		Assert.True(ads.mExitButton.SimulateClick());
		Assert.True(exited);
		Assert.False(ads.gameObject.activeSelf);
		Assert.Null(dl.getSprite("ads"));
	}

	// A download the file host refuses is logged with its name; nothing is called back; a later load tries again.
	[Fact]
	public void HouseAd_MissingImageIsLogged()
	{
		TestEnv.Fresh();
		var dl = Downloads();
		var ads = HouseAd();
		ads.mAdsImageURL = TestEnv.ServerUrl + "data/none";
		var log = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		try
		{
			ads.load();
			Assert.True(GameScene.Until(() => log.ToString().Contains("ads: 404")));
		}
		finally { Console.SetError(stderr); }
		Assert.Null(ads.mSprite.Collection);
		Assert.True(GameScene.Until(() => dl.mLoadingList.Count == 0));
		ads.mAdsImageURL = string.Empty;
		ads.load();
		Assert.True(GameScene.Until(() => ads.mSprite.Collection != null));
	}

	static void MainMenu()
	{
		MenuHost.Fresh();
		MenuHost.Load("main_menu", 2f);
		MenuHost.Tap("HomeMenuController", "StartGameOffline", settle: 0f);
		MenuHost.Until(() => MenuHost.Find<CoreController>().currentController is MainMenuController);
		MenuHost.Run(4f);
	}

	// Job 25: the leaderboard's placement shows every "ScoreAdsInterval" (3) entries, once the screen has slid in;
	// while it shows the overlay blocks input and the screen takes none, and closing it gives input back.
	[Fact]
	public void ScreenAd_EveryThirdEntryBlocksInputUntilClosed()
	{
		MainMenu();
		var ads = AdsManager.instance;
		var score = MenuHost.Find<ScoreController>();
		var data = ads.mAdsDataDictionary[score.mPlacementString];
		Assert.Equal(3, data.mShowAdsInterval);
		int opened = 0;
		data.EvtOnShowAds += () => opened++;
		for (int i = 1; i <= 3; i++)
		{
			MenuHost.Tap("MainMenuController", "ScoreButtonClicked", settle: 0f);
			Assert.True(TestEnv.RunUntil(() => score.isEnabled || opened > 0));
			Assert.Equal(i == 3 ? 1 : 0, opened);
			if (i < 3) MenuHost.Tap("CoreController", "BackButtonClicked", settle: 5f);
		}
		Assert.True(ads.mAds.mTransparentMaskSprite.gameObject.activeInHierarchy);
		Assert.False(score.isEnabled);
		MenuHost.Run(0.1f);
		Assert.False(ads.mAds.gameObject.activeSelf);
		Assert.True(score.isEnabled);
		Assert.True(data.mAdsInCache);
	}

	// Job 26: the menu's analytics: the session (opened at start, closed at quit), each screen entered and an event the menu tracks reach the collector.
	[Fact]
	public void Analytics_MenuScreensAndItsEventReachTheCollector()
	{
		MainMenu();
		string cid = PlayerPrefs.GetString("GAClientId");
		MenuHost.Tap("CoreController", "OpenTalvirioGoLink", settle: 0.1f);
		Assert.Equal(MenuHost.Find<CoreController>().mTalvirioGoURL, EngineLoop.LastOpenedURL);
		Application.Quit();
		EngineLoop.Step(1f / 30);
		List<JsonNode> hits = null;
		using var http = new HttpClient();
		MenuHost.Until(() =>
		{
			hits = http.GetStringAsync(TestEnv.ServerUrl + "collect/hits").Result.Split('\n').Where(l => l.Length > 0)
				.Select(l => JsonNode.Parse(l)).Where(h => (string)h["cid"] == cid).ToList();
			return hits.Count >= 5;
		});
		Assert.Equal(new[] { "event Counter Talvirio Go Clicked", "pageview end", "pageview start", "screenview Home Menu", "screenview Main Menu" },
			hits.Select(h => string.Join(" ", new[] { "t", "sc", "cd", "ec", "ea" }.Select(k => (string)h[k]).Where(v => v != null))).OrderBy(h => h, StringComparer.Ordinal));
	}

	// Job 25, a run's ads: on every third start (StartGameAdsInterval) the menu blocks input and waits for the
	// start-game ad to close before loading the run; every third game over (EndGameAdsInterval) shows the end-game ad.
	// The menu loaded again after each run registers its screens' placements anew, keeping their counts, so character
	// selection's ad opens on the third start too.
	[Fact]
	public void RunAds_EveryThirdStartAndGameOver()
	{
		MainMenu();
		var ads = AdsManager.instance;
		int starts = 0, ends = 0, characterAds = 0;
		ads.mAdsDataDictionary[ads.mStartGamePlacement].EvtOnShowAds += () => starts++;
		ads.mAdsDataDictionary[ads.mEndGamePlacement].EvtOnShowAds += () => ends++;
		for (int i = 1; i <= 3; i++)
		{
			ads.mAdsDataDictionary[MenuHost.Find<CharacterSelectionController>().mPlacementString].EvtOnShowAds += () => characterAds++;
			MenuHost.Tap("MainMenuController", "StartButtonClicked", settle: 3f);
			Assert.Equal(i == 3 ? 1 : 0, characterAds);
			MenuHost.Tap("CharacterSelectionController", "onCharSelectButtonClicked", settle: 4f);
			MenuHost.Tap("LevelSelectionController", "onStartButtonClicked", settle: 0f);
			Assert.Equal(i == 3 ? 1 : 0, starts);
			Assert.Equal(i == 3, ads.mAds.mTransparentMaskSprite.gameObject.activeInHierarchy);
			MenuHost.Until(() => Application.loadedLevelName == "gameplay");
			MenuHost.Run(2f);
			GameManager.instance.notifyGameOver();
			Assert.Equal(i == 3 ? 1 : 0, ends);
			MenuHost.Tap("GameManager", "quit", settle: 0f);
			MenuHost.Until(() => MenuHost.Find<CoreController>()?.currentController is MainMenuController);
			MenuHost.Run(4f);
		}
		Assert.True(ads.mAdsDataDictionary[ads.mEndGamePlacement].mAdsInCache);
	}

	// With the expansion downloader turned on in the settings and no main expansion file, the splash asks
	// for it, fetches it through GooglePlayObbUtil when the player agrees, then goes on to the menu.
	[Fact]
	public void ExpansionData_MissingFileIsFetchedBeforeTheSplashGoesOn()
	{
		var flag = typeof(DaldeTec.Settings).GetField("mUseGooglePlayOBBDownloader", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string dir = Path.Combine(Path.GetTempPath(), "obb-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("GAME_OBB_DIR", dir);
		flag.SetValue(DaldeTec.Settings.Instance, true);
		try
		{
			MenuHost.Fresh();
			PlayerPrefs.SetInt("FirstTime", 1);
			MenuHost.Load("splash");
			Assert.Contains(LanguageManager.Instance.GetTextValue("OBBDownloadNotice"), MenuHost.Screen());
			MenuHost.Run(10);
			Assert.Equal("splash", Application.loadedLevelName);
			MenuHost.Tap("SplashScreen", "onDownloadOBBClicked", settle: 15f);
			Assert.True(File.Exists(Path.Combine(dir, "main.obb")));
			Assert.Equal("main_menu", Application.loadedLevelName);
		}
		finally
		{
			flag.SetValue(DaldeTec.Settings.Instance, false);
			Environment.SetEnvironmentVariable("GAME_OBB_DIR", null);
		}
	}
}
