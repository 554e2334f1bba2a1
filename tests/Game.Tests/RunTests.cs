using System;
using System.Linq;
using Social;
using UnityEngine;
using Xunit;

// A run through the host's "gameplay" scene and the game's own classes (jobs 19-24), and the rules it rests on.
public class RunTests
{
	const float Dt = 1f / 30;
	static readonly string[] Hints = { "trapSeen", "powerupCoin", "powerupMagnet", "powerupRage", "powerupShield", "bikePickup", "rageCharged" };
	static GameManager Gm => GameManager.instance;
	static Movable Hero => Gm.mHero;

	// The run from "gameplay" on, with the selected hero, the first-time hints already seen; once the hero
	// passes the start trigger the run has begun.
	static void StartRun(string character = "X", bool login = false)
	{
		TestEnv.Fresh();
		UnityEngine.Random.seed = 1;
		Scenes.Register(TestEnv.ServerUrl);
		GlobalSettings.instance.mCharacterSelected = character;
		foreach (var key in Hints) FirstTimeManager.instance.mark(key);
		Application.LoadLevel("gameplay");
		EngineLoop.Step(Dt);
		if (login) Assert.True(GameScene.Run(SocialManager.Instance, SocialManager.Instance.Login(new Social.FBWrapper.FBRequestResult())));
		Assert.True(Play(() => Gm.GameStarted, 3));
	}

	// Steps the run; a dialogue is closed as a tap on its bubble does.
	static bool Play(Func<bool> until, float seconds)
	{
		for (float t = 0; t < seconds; t += Dt)
		{
			if (until()) return true;
			if (Dialogue.instance.mDialogueGO.activeSelf) Assert.Null(Player.Tap("Dialogue", "onExit"));
			EngineLoop.Step(Dt);
		}
		return until();
	}

	static void Play(float seconds) { Play(() => false, seconds); }

	// A piece of the level (as the sequences hold it) placed ahead of the ride.
	static GameObject Spawn(string piece, float ahead)
	{
		var prefab = LevelManager.instance.mLevels[0].mSequences.SelectMany(s => s.GetComponentsInChildren<Transform>(true)).First(t => t.name == piece).gameObject;
		return Spawn(prefab, ahead);
	}

	static GameObject Spawn(GameObject prefab, float ahead)
	{
		var go = ObjectPool.instance.GetObjectForType(prefab, PlatformManager.instance._Transform);
		go.transform.localPosition = Hero.transform.localPosition + new Vector3(ahead, 0, 0);
		return go;
	}

	// The active object at the end of a path of names (the parents named, nearest last).
	static GameObject Find(string path)
	{
		var names = path.Split('/');
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go =>
		{
			var t = go.transform;
			for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != names[i]) return false;
			return true;
		});
	}

	static string Text(string path) { return Find(path).GetComponent<tk2dTextMesh>().text; }

	static int FlyingCoins() { return Find("CoinMeter").GetComponentsInChildren<Transform>().Count(t => t.name == "CoinSample(Clone)"); }

	// The gang leader catches up: only its hit kills the hero.
	static void Caught()
	{
		Gm.mGangLeader.transform.position = Hero.transform.position - new Vector3(0.6f, 0, 0);
		Assert.True(Play(() => Hero is DeadHero, 2));
	}

	static string Offer()
	{
		var yes = ReviveManager.instance.mReviveBackgroundTransform.Find("YesButton").gameObject;
		Assert.True(Play(() => yes.activeInHierarchy && yes.GetComponent<Collider2D>().enabled, 6));
		return ReviveManager.instance.mButtonYesTextMesh.text;
	}

	[Fact]
	public void Run_StartsStreamsTheLevelAndTheDistanceGrows()
	{
		StartRun();
		Assert.Equal(Gm.mChaseCam.transform, Hero.transform.parent.Find("Main Camera"));
		Play(10);
		Assert.InRange(Gm.DistanceTraveled, 50, 80);
		Assert.Equal(((int)Gm.DistanceTraveled).ToString("#,0m"), Text("DistanceMeter/Distance"));
		// Stretches beyond the start one were streamed in ahead of the camera.
		Assert.Contains(PlatformManager.instance._Transform.Cast<Transform>(), t => t.gameObject.activeSelf && t.name == "Ground" && t.localPosition.x > Hero.transform.localPosition.x);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>(), t => t.text == "50m!");
	}

	[Fact]
	public void Jump_SpaceJumpsTwiceInTheAirAndLands()
	{
		StartRun();
		Input.PressKey(KeyCode.Space);
		Assert.True(Play(() => Hero.transform.localPosition.y > 1, 1));
		Input.PressKey(KeyCode.Space);
		Play(0.2f);
		Assert.True(Play(() => Hero.IsGrounded, 3));
		Assert.Equal(2, Gm.JumpsExecuted);
		Assert.Equal(1, Gm.DoubleJumpsExecuted);
		Assert.Equal(0f, Hero.transform.localPosition.y, 1);
	}

	[Fact]
	public void Coins_TheStartStretchsFiveCoinsFlyToTheMeter()
	{
		StartRun();
		Assert.True(Play(() => Gm.CoinsCollected == 5, 3));
		Assert.True(Play(() => Text("CoinMeter/Count") == "5", 2));
	}

	[Fact]
	public void Powerup_PickedUpShowsOnTheHerosIndicator()
	{
		StartRun();
		Spawn(PowerupSettings.instance.mPowerupPrefabs[0], 2);
		Assert.True(Play(() => Gm.PowerupPickedUp == 1, 1));
		Play(0.1f);
		var indicator = Hero.GetComponent<BehaviorBuff>().mBuffIndicator;
		Assert.True(indicator.gameObject.activeInHierarchy);
		Assert.Equal("Shield_0", indicator.mSprite.CurrentSprite.name);
		Assert.Equal("1", indicator.mTextMesh.text);
	}

	[Fact]
	public void Fight_AttackKillsABanditAndAGunnersShotIsParried()
	{
		StartRun();
		Spawn("Bandit", 2.5f);
		Assert.Null(Player.Tap("GameplayControls", "attack"));
		Assert.True(Play(() => Gm.EnemiesKilled == 1, 1));
		Assert.Equal("1", Text("KillMeter/Count"));
		Assert.Equal(0.1f, Gm.RageLevel, 3);
		// A gunner ahead shoots; the shot is parried (the hero is slowed, gains rage) and bounces off.
		Spawn("Gunner", 7);
		Assert.True(Play(() => Gm.RageLevel > 0.15f, 4));
		Assert.False(Hero is DeadHero);
	}

	// A shot that kills the first of two bandits in one place is spent: the second lives.
	[Fact]
	public void Shot_KillsOneOfTwoBanditsAndIsSpent()
	{
		StartRun("QiQi");
		Spawn("Bandit", 3);
		Spawn("Bandit", 3);
		Assert.Null(Player.Tap("GameplayControls", "attack"));
		Assert.True(Play(() => Gm.EnemiesKilled == 1, 1));
		Play(0.2f);
		Assert.Equal(1, Gm.EnemiesKilled);
	}

	// A bandit under a roof with a wall at its right is walled, and still comes left at the hero.
	[Fact]
	public void Bandit_WalledOnTheRightComesLeftAtTheHero()
	{
		StartRun();
		var bandit = Spawn("Bandit", 12);
		Play(0.1f);
		Spawn("Ground", 0).transform.position = bandit.transform.position + new Vector3(-10, 2.3f, 0);
		Play(0.1f);
		Spawn("Ground", 0).transform.position = bandit.transform.position + new Vector3(0.35f, 1, 0);
		Play(0.1f);
		Assert.True(bandit.GetComponent<Movable>().IsWalled);
		float x = bandit.transform.position.x;
		Assert.True(Play(() => bandit.transform.position.x < x - 0.5f, 2));
	}

	[Fact]
	public void Rage_FullMeterEnablesTheRageButtonAndTheSuperDashes()
	{
		StartRun("X");
		Assert.Equal("not tappable (disabled)", Player.Tap("GameplayControls", "super"));
		for (int i = 0; i < 10; i++) Gm.increaseRage(InGameSettings.instance.mMortalRageIncrement);
		Assert.NotNull(Find("RageMeter/Max"));
		Assert.Null(Player.Tap("GameplayControls", "super"));
		Assert.Equal(1, Gm.SuperExecuted);
		Assert.Equal(0f, Gm.RageLevel);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Play(() => Time.timeScale == 1, 2));
		Play(0.5f);
		Assert.True(Hero.GetComponent<BehaviorMortal>().mImmortalMode);
		Assert.Equal(10f, Hero._RigidBody.velocity.x, 0);
		// A restart (R) during the next super's banner lets time run again.
		Assert.True(Play(() => !Gm.mDisableRageRecharge, 6));
		Gm.increaseRage(1);
		Assert.Null(Player.Tap("GameplayControls", "super"));
		Input.PressKey(KeyCode.R);
		Assert.True(Play(() => Time.timeScale == 1 && Gm.GameStarted, 3));
	}

	// Each hero's super (HeroInfo's foot prefab) reaches a bandit ahead: Slash's wave, Aman's clone strike,
	// Kulat's thorns after an attack, QiQi's homing shots.
	[Theory]
	[InlineData("SeriGala")]
	[InlineData("Aman")]
	[InlineData("Kulat")]
	[InlineData("QiQi")]
	public void Super_EachHerosSuperKillsTheBanditAhead(string character)
	{
		StartRun(character);
		Gm.increaseRage(1);
		Spawn("Bandit", 4);
		Assert.Null(Player.Tap("GameplayControls", "super"));
		Assert.True(Play(() => Time.timeScale == 1, 2));
		if (character == "Kulat") Assert.Null(Player.Tap("GameplayControls", "attack"));
		Assert.True(Play(() => Gm.EnemiesKilled == 1, 3));
		Assert.Equal(1, Gm.SuperExecuted);
	}

	[Fact]
	public void EndOfRun_DeathReviveOfferDeclinedGameOverThenMainMenu()
	{
		StartRun(login: true);
		Play(3);
		Caught();
		Assert.Equal("1 " + Convert.ToChar(182), Offer());
		Assert.Null(Player.Tap("ReviveManager", "onDeclineReviveClicked"));
		Assert.True(Play(() => Find("GameOver/Panel") != null, 2));
		Assert.Equal(((int)Gm.DistanceTraveled).ToString("#,0m"), Text("GameOver/Panel/Distance"));
		Assert.Equal(1, GlobalStats.instance.mTotalPlaythrough);
		Assert.Null(Player.Tap("GameManager", "quit"));
		Assert.True(TestEnv.RunUntil(() => Application.loadedLevelName == "main_menu", 2));
	}

	[Fact]
	public void Coins_MagnetPullsFromAfarAndMultiplierCountsEachTwice()
	{
		StartRun();
		var buffs = Hero.GetComponent<BehaviorBuff>();
		buffs.setActiveBuff(PowerupType.CoinMultiplier);
		Assert.True(Play(() => Gm.CoinsCollected == 10, 3));
		buffs.setActiveBuff(PowerupType.CoinMagnet);
		var prefab = LevelManager.instance.mLevels[0].mStartSequence.transform.Find("Coin").gameObject;
		var coin = Spawn(prefab, 4.5f);
		Play(0.1f);
		Assert.False(coin.activeSelf);
		Assert.InRange(coin.transform.position.x - Hero.transform.position.x, 3.5f, 5);
		// A restart (R) with the next magnet coin in flight: the meter starts from 0, and two coins fly as two.
		Play(2);
		Spawn(prefab, 4.5f);
		Play(0.1f);
		Input.PressKey(KeyCode.R);
		Play(1.5f);
		Assert.Equal("0", Text("CoinMeter/Count"));
		Spawn(prefab, 1);
		Spawn(prefab, 1.2f);
		Assert.True(Play(() => Gm.CoinsCollected == 2, 1));
		Assert.Equal(2, FlyingCoins());
	}

	[Fact]
	public void Shield_TakesTheMinesHitThenTheNextMineKills()
	{
		StartRun();
		Hero.GetComponent<BehaviorBuff>().setActiveBuff(PowerupType.Shield);
		Spawn("Mine", 2);
		Play(1);
		Assert.False(Hero is DeadHero);
		Assert.Null(Hero.GetComponent<BehaviorBuff>().getActiveBuff<PowerupShield>());
		Spawn("Mine", 2);
		Assert.True(Play(() => Hero is DeadHero, 1));
	}

	[Fact]
	public void Bike_PickedUpThenOneCrashEjectsTheHero()
	{
		StartRun("SeriGala");
		// The hero rides off while immortal (as after a revive); on foot again it can be hit.
		Hero.GetComponent<BehaviorMortal>().immortalForSeconds(2);
		Spawn(Gm.mRidePickups[0], 2);
		Assert.True(Play(() => Hero.mType == Movable.Type.Bike, 1));
		Assert.Equal("1", Text("HUD/BikeMeter/Count"));
		Spawn("Crate", 3);
		Assert.True(Play(() => Hero.mType == Movable.Type.Foot, 1));
		Assert.Equal(1, Gm.BikeCrashedCount);
		Assert.Same(Gm.mChaseCam.mTarget, Hero.transform);
		Assert.False(Hero.GetComponent<BehaviorMortal>().mImmortalMode);
	}

	[Fact]
	public void Revive_CostDoublesAndTooFewGemsOpensThePopup()
	{
		StartRun(login: true);
		Assert.Equal(5, PlayerManager.instance.gem);
		foreach (var cost in new[] { 1, 2 })
		{
			Caught();
			Assert.Equal(cost + " " + Convert.ToChar(182), Offer());
			Assert.Null(Player.Tap("ReviveManager", "onReviveClicked"));
			Assert.True(Play(() => !(Hero is DeadHero), 3));
			float clock = Gm.TimeElapsedSinceGameStarted;
			Play(2.5f);
			Assert.True(Gm.TimeElapsedSinceGameStarted > clock + 2);
		}
		Assert.Equal(2, Gm.RevivedCount);
		Assert.Equal(2, PlayerManager.instance.gem);
		Caught();
		Assert.Equal("4 " + Convert.ToChar(182), Offer());
		Assert.Null(Player.Tap("ReviveManager", "onReviveClicked"));
		Assert.True(Play(() => Player.Tap("ReviveManager", "onCancelClicked") == null, 2));
		Assert.Equal(2, PlayerManager.instance.gem);
	}

	[Fact]
	public void LifetimeStats_EachRunAddedOnceAndSaved()
	{
		StartRun();
		float total = 0;
		for (int run = 1; run <= 2; run++)
		{
			Play(4);
			Gm.incrementEnemiesKilledCounter();
			Gm.incrementDestructibleDestroyedCounter();
			Caught();
			Assert.True(Play(() => Find("GameOver/Panel") != null, 6));
			total += Gm.DistanceTraveled;
			Play(1);
			Assert.Equal(run, GlobalStats.instance.mTotalPlaythrough);
			Assert.Null(Player.Tap("GameManager", "restart"));
			Assert.True(Play(() => Gm.GameStarted, 3));
			Assert.Equal("0", Text("KillMeter/Count"));
			Assert.Equal(0, Gm.DestructibleDestroyed);
			Assert.Null(Find("HUD/BikeMeter"));
		}
		TestEnv.Restart();
		Assert.Equal(2, GlobalStats.instance.mTotalPlaythrough);
		Assert.Equal(total, GlobalStats.instance.mTotalDistanceTraveled, 1);
	}
}
