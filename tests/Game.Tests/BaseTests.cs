using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Saves through PlayerPrefs and MiniJSON, read back after a restart, and the update gate's version order.
public class BaseTests
{
	[Fact]
	public void LocalLeaderboard_KeepsTopScoresPerLevelAcrossRestart()
	{
		TestEnv.Fresh();
		var board = new LocalLeaderboard(3);
		Assert.True(board.shouldCreateNewJson());
		foreach (int score in new[] { 50, 90, 70, 60 }) board.AddNewScore("DestroyedTown", score, "p" + score);
		board.AddNewScore("DestroyedCity", 10, "c");
		board.Save();
		TestEnv.Restart();

		board = new LocalLeaderboard(3);
		Assert.False(board.shouldCreateNewJson());
		var town = board.getRankList("DestroyedTown");
		Assert.Equal(new[] { 90, 70, 60 }, town.ConvertAll(r => r.score));
		Assert.Equal(new[] { "p90", "p70", "p60" }, town.ConvertAll(r => r.name));
		Assert.Equal(10, board.getRankList("DestroyedCity")[0].score);
		Assert.Empty(board.getRankList("AbandonedSchool"));
	}

	[Fact]
	public void LocalLeaderboard_UnreadableSaveIsOutdated()
	{
		TestEnv.Fresh();
		PlayerPrefs.SetString("SELDELOR.LocalLeaderboard", "[1,2");
		var board = new LocalLeaderboard(3);
		Assert.True(board.shouldCreateNewJson());
		Assert.Empty(board.getRankList("DestroyedTown"));
	}

	[Fact]
	public void FirstTimeManager_HintIsFirstTimeOnlyUntilMarked()
	{
		TestEnv.Fresh();
		var first = new FirstTimeManager();
		Assert.True(first.isFirstTime("TrapSeen"));
		first.mark("TrapSeen");
		Assert.False(first.isFirstTime("TrapSeen"));
		EngineLoop.Reset();

		var later = new FirstTimeManager();
		Assert.False(later.isFirstTime("TrapSeen"));
		Assert.True(later.isFirstTime("BikePickup"));
	}

	// SplashScreen forces an update when the server's minimum version compares as 1 against the installed one.
	[Fact]
	public void UpdateGate_VersionsCompareByNumberRuns()
	{
		Assert.Equal(1, StringUtils.alphaNumericCompare("1.10", "1.9"));
		Assert.Equal(-1, StringUtils.alphaNumericCompare("1.9", "1.10"));
		Assert.Equal(0, StringUtils.alphaNumericCompare("1.2.3", "1.2.3"));
		Assert.Equal(1, StringUtils.alphaNumericCompare("1.2.1", "1.2"));
		Assert.Equal(-1, StringUtils.alphaNumericCompare("1.2b", "1.2c"));
		Assert.Equal(-1, StringUtils.alphaNumericCompare(null, "1.0"));
	}

	// The cached settings come back from SecuredPlayerPrefs, numbers as double, when the server reports no newer version.
	[Fact]
	public void GlobalSettingsQuery_ServesCacheWhenServerHasNothingNewer()
	{
		TestEnv.Fresh();
		var listener = new HttpListener();
		var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		var bodies = new System.Collections.Generic.List<string>();
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (HttpListenerException) { return; }
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				lock (bodies) bodies.Add(body);
				string reply = body.Contains("\"version\":0")
					? "{\"status\":\"SUCCESS\",\"result\":{\"version\":4,\"StartGameAdsInterval\":2,\"MinPlayableVersion\":\"1.10\"}}"
					: "{\"status\":\"SUCCESS\",\"result\":null}";
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		});
		try
		{
			var query = new GameObject("query").AddComponent<SELDELOR.GlobalSettingsQuery>();
			query.ServerURL = "http://127.0.0.1:" + port + "/lrgleaderboard/query.php";
			Run(query, new SELDELOR.QueryResult());
			TestEnv.Restart();

			query = new GameObject("query").AddComponent<SELDELOR.GlobalSettingsQuery>();
			query.ServerURL = "http://127.0.0.1:" + port + "/lrgleaderboard/query.php";
			var result = Run(query, new SELDELOR.QueryResult());
			Assert.True(result.success);
			var settings = (Hashtable)result.jsonResponse;
			Assert.Equal(2.0, (double)settings["StartGameAdsInterval"]);
			Assert.Equal("1.10", settings["MinPlayableVersion"]);
			Assert.False(settings.ContainsKey("version"));
			Assert.Contains("\"version\":4", bodies[1]);
		}
		finally { listener.Stop(); }
	}

	static SELDELOR.QueryResult Run(SELDELOR.GlobalSettingsQuery query, SELDELOR.QueryResult result)
	{
		bool done = false;
		query.StartCoroutine(Wait(query.getGlobalSettings("game", result), () => done = true));
		for (int i = 0; i < 500 && !done; i++)
		{
			EngineLoop.Step(0.02f);
			System.Threading.Thread.Sleep(10);
		}
		return result;
	}

	static IEnumerator Wait(IEnumerator routine, Action done)
	{
		yield return routine;
		done();
	}
}
