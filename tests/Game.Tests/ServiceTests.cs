using UnityEngine;
using Xunit;

// The game's services against stubs/Server: JSON queries (JsonQueryWWW), partner sign-in (SOAP), analytics, ads.
public class ServiceTests : GameTest
{
	static Social.SocialManager LoggedIn()
	{
		var social = GameScene.Social();
		EngineLoop.Step(1f / 30);
		Assert.True(GameScene.Run(social, social.Login(new Social.FBWrapper.FBRequestResult())));
		Assert.True(social.IsLoggedIn);
		return social;
	}

	// SocialManager asks for the settings at start and applies them; the next start sends the cached
	// version, the server answers nothing newer, and the settings come from the cache.
	[Fact]
	public void GlobalSettings_ComeFromTheServerThenFromTheCacheWhileCurrent()
	{
		TestEnv.Fresh();
		var social = GameScene.Social();
		Assert.True(GameScene.Until(() => GlobalSettings.instance.globalSettingsFromQuery != null));
		Assert.Equal("1.0", GlobalSettings.instance.minPlayableVersion);
		Assert.True(social.mFBShareRewardEnable);
		Assert.Equal(5000.0, GlobalSettings.instance.globalSettingsFromQuery["CharAmanUnlockPrice"]);
		Assert.False(GlobalSettings.instance.globalSettingsFromQuery.ContainsKey("version"));

		TestEnv.Restart();
		social = GameScene.Social();
		Assert.Null(GlobalSettings.instance.minPlayableVersion);
		Assert.True(GameScene.Until(() => GlobalSettings.instance.globalSettingsFromQuery != null));
		Assert.Equal(1, SecuredPlayerPrefs.getInt("_global_settings_ver", 0));
		Assert.Equal("1.0", GlobalSettings.instance.minPlayableVersion);
		Assert.True(social.mFBShareRewardEnable);
		Assert.Equal(3, GlobalSettings.instance.endGameAdsInterval);
	}

	// A Facebook login checks the player with the server (registering if new), then fetches the daily
	// and weekly challenge sets and sets today's challenges from them.
	[Fact]
	public void FacebookLogin_RegistersWithTheServerAndSetsTheChallenges()
	{
		TestEnv.Fresh();
		var social = LoggedIn();
		var known = new SELDELOR.QueryResult();
		Assert.True(GameScene.Run(social, SELDELOR.LeaderboardQuery.Instance.isRegistered(social.UserId, known)));
		Assert.True(known.success);
		Assert.Equal("Local", ((System.Collections.Hashtable)known.jsonResponse)["first_name"]);

		Assert.True(GameScene.Until(() => social.finishedCheckedServer && !social.isUpdatingChallenge && social.dailyChallengeList.Count > 0));
		var daily = Assert.Single(social.dailyChallengeList);
		Assert.Equal(Social.Challenge.ChallengeType.Daily, daily.mChallengeType);
		Assert.Contains(daily.mTargetValue, new[] { 300, 1500, 20, 10, 600, 3000 });
		Assert.Equal(3, social.weeklyChallengeList.Count);
		Assert.All(social.weeklyChallengeList, c => Assert.Equal(Social.Challenge.ChallengeType.Extra, c.mChallengeType));
		Assert.Equal(0, social.challengeDay);

		// Logged out, a login the server can't register fails and leaves Facebook logged out.
		social.Logout();
		SELDELOR.LeaderboardQuery.Instance.ServerURL = TestEnv.ServerUrl + "none";
		var failed = new Social.FBWrapper.FBRequestResult();
		Assert.True(GameScene.Run(social, social.Login(failed)));
		Assert.False(failed.Success || social.IsLoggedIn);
	}
}
