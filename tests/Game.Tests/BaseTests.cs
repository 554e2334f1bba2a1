/*
 * Most tests start from TestEnv.Fresh, write state through the game's own classes, then simulate a
 * new launch with TestEnv.Restart (EngineLoop.Reset in the hint test) and check what new instances
 * read back. The version test needs no setup because it only calls StringUtils.
 */
using System;
using UnityEngine;
using Xunit;

// Saves through PlayerPrefs and MiniJSON, read back after a restart, and the update gate's version order.
public class BaseTests : GameTest
{
	[Fact]
	public void LocalLeaderboard_KeepsTopScoresPerLevelAcrossRestart()
	{
		TestEnv.Fresh();
		// With 3 as the argument, the four town scores 60, 50, 90 and 70 come back as 90, 70 and
		// 60, so the lowest score, 50, is not kept.
		var board = new LocalLeaderboard(3);
		// Before anything is saved, the board reports that it needs a new JSON.
		Assert.True(board.shouldCreateNewJson());
		foreach (int score in new[] { 60, 50, 90, 70 }) board.AddNewScore("DestroyedTown", score, "p" + score);
		board.AddNewScore("DestroyedCity", 10, "c");
		// Save comes before the restart, so the lists read back afterwards are what it stored.
		board.Save();
		TestEnv.Restart();

		board = new LocalLeaderboard(3);
		Assert.False(board.shouldCreateNewJson());
		var town = board.getRankList("DestroyedTown");
		Assert.Equal(new[] { 90, 70, 60 }, town.ConvertAll(r => r.score));
		Assert.Equal(new[] { "p90", "p70", "p60" }, town.ConvertAll(r => r.name));
		// Ranks are 1-based positions in the descending score order.
		Assert.Equal(new[] { 1, 2, 3 }, town.ConvertAll(r => r.rank));
		Assert.Equal(10, board.getRankList("DestroyedCity")[0].score);
		// A level with no scores gives an empty list, not null.
		Assert.Empty(board.getRankList("AbandonedSchool"));
	}

	[Fact]
	public void LocalLeaderboard_UnreadableSaveIsOutdated()
	{
		TestEnv.Fresh();
		// An unclosed JSON array stands in for corrupt data under the board's key.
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
		// Only the engine loop is reset here, not TestEnv, yet a new FirstTimeManager still sees
		// the mark.
		EngineLoop.Reset();

		var later = new FirstTimeManager();
		Assert.False(later.isFirstTime("TrapSeen"));
		Assert.True(later.isFirstTime("BikePickup"));
	}

	// SplashScreen forces an update when the server's minimum version compares as 1 against the installed one.
	[Fact]
	public void UpdateGate_VersionsCompareByNumberRuns()
	{
		// Digit runs compare as numbers: 10 > 9 gives 1, where a character-by-character comparison
		// would put "1.10" first.
		Assert.Equal(1, StringUtils.alphaNumericCompare("1.10", "1.9"));
		Assert.Equal(-1, StringUtils.alphaNumericCompare("1.9", "1.10"));
		Assert.Equal(0, StringUtils.alphaNumericCompare("1.2.3", "1.2.3"));
		// When the shared prefix is equal, the version with an extra part is greater.
		Assert.Equal(1, StringUtils.alphaNumericCompare("1.2.1", "1.2"));
		// After equal number runs, the letters decide: b is before c.
		Assert.Equal(-1, StringUtils.alphaNumericCompare("1.2b", "1.2c"));
		// A null version sorts below any version.
		Assert.Equal(-1, StringUtils.alphaNumericCompare(null, "1.0"));
	}

	// The device settings go to PlayerPrefs as one JSON string and come back on the next start: music off
	// (AudioController then plays none), the selections, and the last share time to the tick.
	[Fact]
	public void GlobalSettings_SavedAndReadBackAfterRestart()
	{
		TestEnv.Fresh();
		Assert.True(GlobalSettings.instance.mSound);
		Assert.Equal("DestroyedTown", GlobalSettings.instance.mLevelSelected);
		// The extra ticks check that the saved time keeps sub-second precision.
		var shared = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Local).AddTicks(1234567);
		GlobalSettings.instance.mCharacterSelected = "Kulat";
		GlobalSettings.instance.mLevelSelected = "DestroyedCity";
		GlobalSettings.instance.mLastFBShareDateTime = shared;
		var audio = Audio();
		audio.PlayMusic();
		Assert.True(audio.mBGMusic.isPlaying);
		// This is the only music change, and mSound reads false after the restart, so this call is
		// what stores the setting.
		audio.SetMusicOn(false);
		TestEnv.Restart();

		var settings = GlobalSettings.instance;
		Assert.False(settings.mSound);
		Assert.Equal("Kulat", settings.mCharacterSelected);
		Assert.Equal("DestroyedCity", settings.mLevelSelected);
		Assert.Equal(shared, settings.mLastFBShareDateTime);
		audio = Audio();
		audio.PlayMusic();
		// With music saved as off, PlayMusic leaves the source silent even though it has a looping
		// clip.
		Assert.False(audio.mBGMusic.isPlaying);
	}

	/// <summary>
	/// Gives the controller a looping AudioSource with a clip, so PlayMusic has something to start
	/// and isPlaying shows whether it did.
	/// </summary>
	static AudioController Audio()
	{
		var audio = GameScene.Part<AudioController>(null, "Audio");
		audio.mBGMusic = audio.gameObject.AddComponent<AudioSource>();
		audio.mBGMusic.clip = new AudioClip();
		audio.mBGMusic.loop = true;
		return audio;
	}
}
