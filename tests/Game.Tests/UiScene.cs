using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

// The pieces of the game's scenes these tests need, built as a scene loads them: components added and
// the inspector values the code reads set before Awake; the server addresses point at stubs/Server.
public static class GameScene
{
	public static T Make<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		var c = go.AddComponent<T>();
		set?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	public static T Part<T>(Transform parent, string name) where T : Component { return Build.Go(name, parent).AddComponent<T>(); }

	// Steps the loop (a frame of 1/30 s every 2 ms of real time) until the condition holds; for waits on the network.
	public static bool Until(Func<bool> done, float realSeconds = 15f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > realSeconds) return false;
			EngineLoop.Step(1f / 30);
			System.Threading.Thread.Sleep(2);
		}
		return true;
	}

	// Runs a coroutine of the game on owner and waits for its end.
	public static bool Run(MonoBehaviour owner, IEnumerator routine)
	{
		bool done = false;
		owner.StartCoroutine(Then(routine, () => done = true));
		return Until(() => done);
	}

	static IEnumerator Then(IEnumerator routine, Action done) { yield return routine; done(); }

	// DaldeTec's manager (analytics and the ad SDK) with the collector of stubs/Server.
	public static void Analytics()
	{
		DaldeTec.Settings.Instance.mGASettings.mCollectUrl = TestEnv.ServerUrl + "collect";
		Make<DaldeTec.Manager>("DaldeTecManager", m => Part<ValuePotionManager>(m.transform, "ValuePotion"));
	}

	// The game's JSON queries to stubs/Server and the SocialManager that uses them.
	public static Social.SocialManager Social()
	{
		string url = TestEnv.ServerUrl + "lrgleaderboard/query.php";
		Make<SELDELOR.GlobalSettingsQuery>("GlobalSettingsQuery", q => q.ServerURL = url);
		Make<SELDELOR.LeaderboardQuery>("LeaderboardQuery", q => q.ServerURL = url);
		Make<SELDELOR.ChallengesQuery>("ChallengesQuery", q => q.ServerURL = url);
		return Make<Social.SocialManager>("SocialManager");
	}

	// The store with the catalogue loaded (StoreManager starts on the first frame).
	public static SELDELOR.Store.StoreManager Store()
	{
		var store = Make<SELDELOR.Store.StoreManager>("StoreManager");
		EngineLoop.Step(1f / 30);
		return store;
	}

	public static ProgressHandler Progress()
	{
		return Make<ProgressHandler>("ProgressHandler", p =>
		{
			p.mBlackOverlay = Part<tk2dSprite>(null, "BlackOverlay");
			p.mProgressIcon = Part<tk2dSprite>(null, "ProgressIcon");
			p.mFadeDuration = 0.5f;
		});
	}

	// The menu's CoreController as its screens use it: audio, back and partner buttons, slide timings.
	// It stays inactive: its own Awake wires all seven menu screens, which the host's scene builds.
	public static CoreController Core()
	{
		var go = new GameObject("CoreController");
		go.SetActive(false);
		var core = go.AddComponent<CoreController>();
		var audio = Part<AudioController>(null, "AudioController");
		audio.mBGMusic = audio.gameObject.AddComponent<AudioSource>();
		audio.mButtonSFX = audio.gameObject.AddComponent<AudioSource>();
		audio.mSlideSFX = audio.gameObject.AddComponent<AudioSource>();
		core.mAudioController = audio;
		core.mBackButton = Part<tk2dUIItem>(null, "BackButton");
		core.mTalvirioButton = Part<tk2dUIItem>(null, "TalvirioButton");
		core.mSlideInDuration = 0.5f;
		return core;
	}

	// The partner sign-in screen with its SSOQuery pointing at stubs/Server.
	public static TalvirioFenroRiaLoginController PartnerLogin(CoreController core)
	{
		Make<SSOQuery>("SSOQuery", q => q.mServerURL = TestEnv.ServerUrl + "rl3/sso");
		return Make<TalvirioFenroRiaLoginController>("TalvirioFenroRiaLoginController", c =>
		{
			var t = c.transform;
			c.mCore = core;
			c.mAnalyticsViewName = "TalvirioFenroRiaLogin";
			c.mTalvirioFenroRiaLoginGO = Build.Go("Panel", t);
			c.mErrorMessageGO = Build.Go("ErrorMessage", t);
			c.mErrorMessageGO.AddComponent<BoxCollider2D>();
			c.mErrorMessageGO.transform.localPosition = new Vector3(0, 600, 0);
			c.mErrorTitle = Part<tk2dTextMesh>(c.mErrorMessageGO.transform, "Title");
			c.mErrorDesc = Part<tk2dTextMesh>(c.mErrorMessageGO.transform, "Desc");
			c.mBlockInputOverlayGO = Build.Go("BlockInput", t);
			var panel = c.mTalvirioFenroRiaLoginGO.transform;
			c.mTextInputID = Part<tk2dUITextInput>(panel, "ID");
			c.mTextInputPwd = Part<tk2dUITextInput>(panel, "Password");
			c.mLoginButton = Part<tk2dUIItem>(panel, "Login");
			c.mLoginButton.sendMessageTarget = c.gameObject;
			c.mLoginButton.SendMessageOnClickMethodName = "loginButton";
		});
	}
}

// Fails a test when the game's code threw inside the loop (a message, coroutine or Invoke).
public abstract class GameTest : IDisposable
{
	public void Dispose()
	{
		if (EngineLoop.Exceptions.Count > 0)
			throw new Xunit.Sdk.XunitException(string.Join("\n", EngineLoop.Exceptions));
	}
}
