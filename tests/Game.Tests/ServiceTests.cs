using System.Linq;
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
	}

	// A submitted score is ranked by the server among the others on that level's global board.
	[Fact]
	public void Leaderboard_SubmittedScoreIsRankedOnTheGlobalBoard()
	{
		TestEnv.Fresh();
		var social = LoggedIn();
		var res = new Social.FBWrapper.FBRequestResult();
		Assert.True(GameScene.Run(social, social.SubmitScore("DestroyedTown", 5000, res)));
		Assert.True(res.Success, res.ErrorMessage);

		Assert.True(GameScene.Run(social, social.GetLeaderboard("DestroyedTown", 10, SELDELOR.LeaderboardMode.GLOBAL, res)));
		var board = social.GlobalRankList;
		Assert.Equal(new[] { social.UserId, "100001", "100002", "100003" }, board.Select(r => r.fb_userid));
		Assert.Equal(new[] { 1, 2, 3, 4 }, board.Select(r => r.rank));
		Assert.Equal(5000, board[0].score);
		Assert.Equal("Local Player", board[0].name);
		Assert.Equal("Siti Aminah", board[1].name);
		Assert.Equal("my", board[1].countryCode);
	}

	// The partner sign-in screen sends Login5 (DES-encrypted password, SHA-256 signature): a wrong password
	// shows the server's message on the error panel; the account's password passes and the screen leaves.
	[Fact]
	public void PartnerSignIn_FailsWithTheServersMessageAndPassesForTheAccount()
	{
		TestEnv.Fresh();
		GameScene.Analytics();
		GameScene.Progress();
		var screen = GameScene.PartnerLogin(GameScene.Core());
		EngineLoop.Step(1f / 30);
		screen.OnMenuEnter();
		EngineLoop.Run(0.6f);
		var error = screen.mErrorMessageGO;

		screen.mTextInputID.Text = "tester";
		screen.mTextInputPwd.Text = "wrong";
		Assert.True(screen.mLoginButton.SimulateClick());
		Assert.True(screen.mBlockInputOverlayGO.activeSelf);
		Assert.True(ProgressHandler.instance.mProgressIcon.gameObject.activeSelf);
		Assert.True(GameScene.Until(() => !screen.mBlockInputOverlayGO.activeSelf));
		EngineLoop.Run(0.6f);
		Assert.Equal("Error", screen.mErrorTitle.text);
		Assert.Equal("Invalid username or password.", screen.mErrorDesc.text);
		Assert.Equal(0f, error.transform.localPosition.y, 2);
		Assert.True(error.GetComponent<Collider2D>().enabled);
		Assert.False(ProgressHandler.instance.mProgressIcon.gameObject.activeSelf);
		Assert.False(PlayerPrefs.HasKey(screen.mPrefsKey_FirstPressSeriGala));

		screen.onErrorMessageDisable();
		EngineLoop.Run(0.6f);
		Assert.Equal(600f, error.transform.localPosition.y, 2);
		Assert.False(error.GetComponent<Collider2D>().enabled);
		screen.mTextInputPwd.Text = "letmein1";
		Assert.True(screen.mLoginButton.SimulateClick());
		Assert.True(GameScene.Until(() => !screen.mBlockInputOverlayGO.activeSelf));
		Assert.Equal(1, PlayerPrefs.GetInt(screen.mPrefsKey_FirstPressSeriGala));
		EngineLoop.Run(0.6f);
		Assert.False(screen.mTalvirioFenroRiaLoginGO.activeSelf);
		Assert.Equal(600f, error.transform.localPosition.y, 2);
	}
}
