// The "gameplay" scene: the run's world (GameManager, LevelManager and PlatformManager on one object, the
// chase camera under it), the HUD under a UI camera that rides with the chase camera, the revive, in-game
// store, hint, dialogue and game-over panels, and the buttons the player taps.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	static partial void RegisterGameplay()
	{
		EngineLoop.RegisterScene("gameplay", Gameplay);
		foreach (string c in Characters)
		{
			string name = c;
			EngineLoop.RegisterPrefab("heroinfo_" + name, () => Blanks(HeroInfoPrefab(name)));
		}
	}

	static string Loc(string key) { return LanguageManager.Instance.GetTextValue(key) ?? key; }

	// Unity's serialized defaults for the strings and arrays a prefab leaves unset (object links stay null).
	static GameObject Blanks(GameObject root)
	{
		foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
			for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(c) != null || (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				}
		return root;
	}

	static void Gameplay()
	{
		GameplayLayers();
		var parts = new LevelParts();
		PowerupSettings.instance.mPowerupPrefabs = parts.Powerups;

		var world = Root("World");
		var gm = world.AddComponent<GameManager>();
		var levels = world.AddComponent<LevelManager>();
		levels.mLevels = BuildLevels(parts);
		foreach (var l in levels.mLevels) { Blanks(l.mStartSequence); foreach (var s in l.mSequences) Blanks(s.gameObject); }
		world.AddComponent<PlatformManager>();

		var cam = Go("Main Camera", world.transform, 4, 2);
		cam.tag = "MainCamera";
		var camera = cam.AddComponent<Camera>();
		camera.orthographicSize = 5;
		camera.cullingMask = ~(1 << UI);
		gm.mChaseCam = cam.AddComponent<ChaseCamera>();
		var uiCam = Go("UI Camera", cam.transform);
		var ui = uiCam.AddComponent<Camera>();
		ui.orthographicSize = 5;
		ui.cullingMask = 1 << UI;
		// The toaster's pixel-sized layout shows through a tk2d camera of the menus' scale.
		var toastCam = Go("Toast Camera", cam.transform);
		toastCam.transform.localScale = new Vector3(1f / 60, 1f / 60, 1);
		var toast = toastCam.AddComponent<Camera>();
		toast.orthographicSize = 300;
		toast.cullingMask = 1;
		toastCam.AddComponent<tk2dCamera>();

		var audioRoot = Root("Audio");
		var audio = audioRoot.AddComponent<AudioController>();
		audio.mBGMusic = Audio(audioRoot.transform, "BGMusic");
		audio.mButtonSFX = Audio(audioRoot.transform, "ButtonSFX");
		audio.mSlideSFX = Audio(audioRoot.transform, "SlideSFX");
		gm.mAudioController = audio;
		gm.mMusic = new AudioClip { name = "run music", length = 60 };
		gm.mRideSpawnDistanceThreshold = 100;

		var hud = Go("HUD", uiCam.transform);
		hud.AddComponent<InGameUIHelper>().mAudioController = audio;
		Meters(hud.transform);
		Controls(hud.transform);
		Revive(hud.transform);
		InGameStore(hud.transform);
		Hints(hud.transform, cam.transform);
		DialoguePanel(hud.transform);
		GameOver(hud.transform, world);
		SetLayer(hud, UI);

		var services = Services(toastCam);
		Wake(services);
		Wake(audioRoot);
		Wake(world);
	}

	// ------------------------------------------------------------------ HUD
	static void Meters(Transform hud)
	{
		var coins = Go("CoinMeter", hud, -8, 4.4f);
		coins.AddComponent<AudioSource>().clip = new AudioClip { name = "coin", length = 0.3f };
		coins.AddComponent<CoinMeter>();
		Text(coins.transform, "Count", "", 0.6f, 0);
		Animate(Sprite(coins.transform, "CoinSample", "coin"), "coin", "spin");

		var distance = Go("DistanceMeter", hud, 0, 4.4f);
		distance.AddComponent<DistanceMeter>().mTextMesh = Text(distance.transform, "Distance", "");

		var kills = Go("KillMeter", hud, 4, 4.4f);
		var killIcon = Sprite(kills.transform, "Icon", "kill icon");
		Text(kills.transform, "Count", "", 0.6f, 0);
		kills.AddComponent<KillMeter>().mBounceEffectTarget = killIcon.transform;

		var bike = Go("BikeMeter", hud, -4, 4.4f);
		var bikeIcon = Sprite(bike.transform, "Icon", "bike icon");
		Text(bike.transform, "Count", "", 0.6f, 0);
		var crash = Sprite(bike.transform, "Crash", null);
		var b = bike.AddComponent<BikeMeter>();
		b.mBounceEffectTarget = bikeIcon.transform;
		b.mBikeIcon = bikeIcon.gameObject;
		b.mAnimator = Animate(crash, "bike icon", "crash!");

		var rage = Go("RageMeter", hud, -7, -4.3f);
		Sprite<tk2dClippedSprite>(rage.transform, "Bar", "rage bar");
		var r = rage.AddComponent<RageMeter>();
		r.mMaxMeter = Sprite(rage.transform, "Max", "rage max").gameObject;
		r.mGlowEffect = Sprite(rage.transform, "Glow", "rage meter glow");

		var run = Go("RunMeter", hud, 0, 3.6f);
		Sprite(run.transform, "Track", "run meter");
		var rm = run.AddComponent<RunMeter>();
		rm.mStart = new Vector2(-3, 0);
		rm.mEnd = new Vector2(3, 0);
	}

	static void Controls(Transform hud)
	{
		var panel = Go("Controls", hud);
		var controls = panel.AddComponent<GameplayControls>();
		Sprite(Button(panel.transform, "AttackButton", controls, "attack", null, 5.5f, -3.8f).transform, "Image", "attack button");
		var rage = Button(panel.transform, "RageButton", controls, "super", null, 7.5f, -3.8f);
		rage.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "rage ready", length = 1 };
		var handler = rage.gameObject.AddComponent<RageButtonHandler>();
		handler.mUpButton = Sprite(rage.transform, "Image", "rage button");
		handler.mGlowEffect = Sprite(rage.transform, "Glow", "rage button glow");
		handler.mDisabledColor = new Color(0.4f, 0.4f, 0.4f, 1);
		panel.AddComponent<UIStartGameTween>();
	}

	static tk2dUIItem UIButton(Transform parent, string name, Component target, string click, string label, float x, float y)
	{
		return Wire(Button(parent, name, target, click, label, x, y), target, click, "ButtonDown", "ButtonUp");
	}

	static void Revive(Transform hud)
	{
		var go = Go("Revive", hud);
		var r = go.AddComponent<ReviveManager>();
		r.mReviveUIGO = Go("ReviveUI", go.transform);
		var back = Go("Background", r.mReviveUIGO.transform);
		r.mReviveBackgroundTransform = back.transform;
		Sprite(back.transform, "Frame", "revive background");
		r.mTitleTextMesh = Text(back.transform, "Title", Loc("UIRevive"), 0, 1.5f);
		r.mWaitTimerTextMesh = Text(back.transform, "Timer", "", 0, 0.5f);
		r.mButtonYesTextMesh = UIButton(back.transform, "YesButton", r, "onReviveClicked", "", -1.5f, -1).GetComponentInChildren<tk2dTextMesh>(true);
		UIButton(back.transform, "NoButton", r, "onDeclineReviveClicked", Loc("UIGameOver"), 1.5f, -1);
		r.mGemIndicator = Text(r.mReviveUIGO.transform, "Gems", "", 6, 4);
		var popup = Go("Popup", r.mReviveUIGO.transform);
		r.mPopupTransform = popup.transform;
		Sprite(popup.transform, "Frame", "popup frame");
		Text(popup.transform, "Message", Loc("UINotEnoughGems"), 0, 1);
		UIButton(popup.transform, "StoreButton", r, "onOpenStoreClicked", Loc("UIStore"), -1.5f, -1);
		UIButton(popup.transform, "CancelButton", r, "onCancelClicked", Loc("UIBack"), 1.5f, -1);
	}

	static void InGameStore(Transform hud)
	{
		var go = Go("InGameStore", hud);
		var s = go.AddComponent<InGameStoreController>();
		s.mBackgroundSprite = Sprite(go.transform, "Background", "store background");
		s.mStoreMenu = Go("StoreMenu", go.transform);
		var menu = s.mStoreMenu.transform;
		s.mTitleTransform = Text(menu, "Title", Loc("UIStore"), 0, 4).transform;
		s.mCoinIndicatorTransform = Go("Coins", menu, -5, 3.3f).transform;
		s.mTextMeshCoin = Text(s.mCoinIndicatorTransform, "Label", "");
		s.mGemIndicatorTransform = Go("Gems", menu, 5, 3.3f).transform;
		s.mTextMeshGem = Text(s.mGemIndicatorTransform, "Label", "");
		s.mScrollableAreaTransform = Go("ScrollArea", menu, 0, 2).transform;
		s.mScrollableArea = s.mScrollableAreaTransform.gameObject.AddComponent<tk2dUIScrollableArea>();
		s.mStoreItemHolderTransform = Go("Items", s.mScrollableAreaTransform).transform;
		s.mScrollableArea.contentContainer = s.mStoreItemHolderTransform.gameObject;
		s.mScrollableArea.VisibleAreaLength = 6;
		s.mContainerSizer = s.mStoreItemHolderTransform.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		s.mContainerSizer.spacing = 1.2f;
		s.mInputBlockGO = Go("InputBlock", go.transform);
		s.mBackButton = Button(go.transform, "BackButton", s, "onBackButtonClicked", Loc("UIBack"), -7, 4).transform;
		s.mStoreItemPrefab = Row<StoreItem>("StoreRow", (item, p) =>
		{
			var buy = Button(p, "PurchaseButton", item, "onPurchaseClicked", null, 5, 0);
			Wire(buy, item, "onPurchaseClicked", "ButtonDown", "ButtonUp");
			item.mTextMeshPurchaseButton = Text(buy.transform, "Label", "");
			item.mTextMeshName = Text(p, "Name", "", -3, 0);
		});
		Fill(s);
	}

	static void Hints(Transform hud, Transform sceneCamera)
	{
		var go = Go("FirstTimeTutorial", hud);
		var f = go.AddComponent<FirstTimeTutorial>();
		f.mTutorialGameObject = Go("Hint", go.transform, 0, 1.5f);
		Sprite(f.mTutorialGameObject.transform, "Frame", "hint frame");
		f.mTutorialLabel = Text(f.mTutorialGameObject.transform, "Label", "");
		f.mInstructionTextGO = Sprite(go.transform, "TapToContinue", "tap to continue", 0, -1).gameObject;
		f.mTimerTextMesh = Text(go.transform, "Timer", "", 0, -1.8f);
		f.mSceneCameraTransform = sceneCamera;
	}

	static void DialoguePanel(Transform hud)
	{
		var go = Go("Dialogue", hud);
		var d = go.AddComponent<Dialogue>();
		d.mDialogueGO = Go("DialogueBox", go.transform);
		var bubble = Button(d.mDialogueGO.transform, "Bubble", d, "onExit");
		d.mDialogueTransform = bubble.transform;
		Sprite(bubble.transform, "Frame", "dialogue bubble");
		d.mDialogueTextMesh = Text(bubble.transform, "Text", "");
	}

	static void GameOver(Transform hud, GameObject world)
	{
		var go = Go("GameOver", hud);
		var g = go.AddComponent<GameOverPanel>();
		g.mPanel = Go("Panel", go.transform);
		g.mMeters = hud.Cast<Transform>().Where(t => t.name.EndsWith("Meter")).Select(t => t.gameObject).ToArray();
		var p = g.mPanel.transform;
		Sprite(p, "Frame", "game over background");
		Text(p, "Title", Loc("UIGameOver"), 0, 2.5f);
		g.mDistance = Text(p, "Distance", "", 0, 1.5f);
		g.mCoins = Text(p, "Coins", "", 0, 0.8f);
		g.mKills = Text(p, "Kills", "", 0, 0.1f);
		var gm = world.GetComponent<GameManager>();
		Button(p, "RestartButton", gm, "restart", Loc("UIRestart"), -2, -1.5f);
		Button(p, "MainMenuButton", gm, "quit", Loc("UIMainMenu"), 2, -1.5f);
	}
}

// The scene's attack and rage buttons act on the ride of the moment (GameManager.mHero), which the run
// spawns and swaps, so a button can't name it.
public class GameplayControls : MonoBehaviour
{
	static Movable Ride { get { return GameManager.instance != null ? GameManager.instance.mHero : null; } }

	void attack()
	{
		BehaviorAttack a = Ride != null ? Ride.GetComponent<BehaviorAttack>() : null;
		if (a != null) a.attack();
	}

	void super()
	{
		BehaviorSuper s = Ride != null ? Ride.GetComponent<BehaviorSuper>() : null;
		if (s != null) s.execute();
	}
}

// Shown when the run ends (GameManager.EvtOnGameOver, after the revive was declined or timed out): the
// run's distance, coins and kills, with restart and main menu, the HUD's shown meters off meanwhile; hidden again on
// restart, when they come back.
public class GameOverPanel : MonoBehaviour
{
	public GameObject mPanel;
	public GameObject[] mMeters;
	GameObject[] mMetersOff = new GameObject[0];
	public tk2dTextMesh mDistance, mCoins, mKills;

	void Start()
	{
		GameManager.instance.EvtOnGameOver += show;
		GameManager.instance.EvtOnRestart += hide;
		hide();
	}

	void OnDestroy()
	{
		GameManager.instance.EvtOnGameOver -= show;
		GameManager.instance.EvtOnRestart -= hide;
	}

	void show()
	{
		GameManager gm = GameManager.instance;
		mDistance.text = ((int)gm.DistanceTraveled).ToString("#,0m");
		mCoins.text = gm.CoinsCollected.ToString("#,0") + " " + Convert.ToChar(164);
		mKills.text = gm.EnemiesKilled.ToString("#,0");
		mPanel.SetActive(true);
		mMetersOff = mMeters.Where(m => m.activeSelf).ToArray();
		foreach (GameObject meter in mMetersOff) meter.SetActive(false);
	}

	void hide()
	{
		mPanel.SetActive(false);
		foreach (GameObject meter in mMetersOff) meter.SetActive(true);
	}
}
