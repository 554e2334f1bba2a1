using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 25-27: ads, analytics and downloads, against stubs/Server.
public class ServicesTests
{
	// Steps frames in real time, for answers from the server.
	static bool Wait(Func<bool> done, float seconds = 10f)
	{
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end) { EngineLoop.Step(1f / 30); System.Threading.Thread.Sleep(5); }
		return done();
	}

	static HTTPDownload Downloads()
	{
		var dl = new GameObject("HTTPDownload").AddComponent<HTTPDownload>();
		dl.httpDataPathUrl = TestEnv.ServerUrl + "data/";
		return dl;
	}

	static T Part<T>(Transform parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static ScoreContent Row(int rank, string country)
	{
		var go = new GameObject("Row" + rank);
		go.SetActive(false);
		var row = go.AddComponent<ScoreContent>();
		row.mRank = Part<tk2dTextMesh>(go.transform, "Rank");
		row.mName = Part<tk2dTextMesh>(go.transform, "Name");
		row.mScore = Part<tk2dTextMesh>(go.transform, "Score");
		row.mSprite = Part<tk2dSprite>(go.transform, "Flag");
		row.mContentBG = Part<tk2dSprite>(go.transform, "BG");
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
		Assert.True(Wait(() => rows.All(r => r.mSprite.gameObject.activeSelf)));
		Assert.NotNull(rows[0].mSprite.Collection);
		Assert.Same(rows[0].mSprite.Collection, rows[1].mSprite.Collection);
		Assert.Empty(dl.mLoadingList);

		rows[0].gameObject.SetActive(false);
		dl.getSpriteSize("countryflag/MY.png", out int w, out int h);
		Assert.Equal((16, 11), (w, h));
		rows[1].gameObject.SetActive(false);
		dl.getSpriteSize("countryflag/MY.png", out w, out h);
		Assert.Equal((0, 0), (w, h));
		Assert.Empty(EngineLoop.Exceptions);
	}

	static Ads HouseAd()
	{
		new GameObject("Camera").AddComponent<tk2dCamera>();
		new GameObject("AdsManager").AddComponent<AdsManager>();
		var go = new GameObject("Ads");
		go.SetActive(false);
		var ads = go.AddComponent<Ads>();
		ads.mTransparentMaskSprite = Part<tk2dSprite>(go.transform, "Mask");
		ads.mSprite = Part<tk2dSprite>(go.transform, "AdImage");
		foreach (var name in new[] { "adsButton", "exitButton" })
		{
			var item = Part<tk2dUIItem>(go.transform, name);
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
		Assert.True(Wait(() => ads.mSprite.Collection != null));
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
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A download the file host refuses is logged with its name; nothing is called back.
	[Fact]
	public void HouseAd_MissingImageIsLogged()
	{
		TestEnv.Fresh();
		Downloads();
		var ads = HouseAd();
		ads.mAdsImageURL = TestEnv.ServerUrl + "data/none";
		var log = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(log);
		try
		{
			ads.load();
			Assert.True(Wait(() => log.ToString().Contains("ads: 404")));
		}
		finally { Console.SetError(stderr); }
		Assert.Null(ads.mSprite.Collection);
	}
}
