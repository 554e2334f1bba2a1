// The scenes the code loads by name and the prefabs it loads or instantiates, built from the game's own
// components with only the inspector values the code reads; server addresses point at the stand-in server.
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// Base for every server address below; Register replaces it before any scene is built.
	/// </summary>
	public static string ServerUrl = "http://127.0.0.1:8080/";
	/// <summary>
	/// Order matters: the index picks each hero's price and ratings in BuildCharacters, its x
	/// position on the main menu, and whether it gets an achievement id (index 0 gets none).
	/// </summary>
	static readonly string[] Characters = { "X", "SeriGala", "Aman", "Kulat", "QiQi" };
	/// <summary>
	/// Index 0 gets no achievement id, index 1 costs 15000 and the others 30000; the count also
	/// sets how many page dots the leaderboard gets.
	/// </summary>
	static readonly string[] Levels = { "DestroyedTown", "AbandonedSchool", "DestroyedCity" };
	/// <summary>
	/// Prefix of the achievement ids given to heroes and levels past the first; a file name such as
	/// ach_char_kulat.html is appended.
	/// </summary>
	const string AchievementUrl = "http://achievements.example/achievements_2/";

	public static void Register(string serverUrl)
	{
		// Normalised so paths can be appended directly: a server given without the final slash
		// gets one, and the data path is then ServerUrl plus "data/".
		ServerUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
		// Scenes are registered under the names Application.LoadLevel is given, as Program does
		// with "splash".
		EngineLoop.RegisterScene("splash", Splash);
		EngineLoop.RegisterScene("main_menu", MainMenu);
		RegisterGameplay();
		// Toaster is registered as a prefab under that name, not as a scene.
		EngineLoop.RegisterPrefab("Toaster", ToasterPrefab);
	}

	// The run's issue adds the "gameplay" scene (EngineLoop.RegisterScene("gameplay", ...)) in its own file.
	static partial void RegisterGameplay();

	// Roots are built inactive and woken together at the end, as a loaded scene wakes.
	static GameObject Root(string name) { return Go(name, null, 0, 0, false); }
	/// <summary>
	/// Activates each root in the order given; both scenes wake the camera first, then the
	/// services, then the screen.
	/// </summary>
	static void Wake(params GameObject[] roots) { foreach (var r in roots) r.SetActive(true); }

	/// <summary>
	/// Both scenes build their own camera, tagged MainCamera so Camera.main, and with it Player's
	/// on-screen test, finds it.
	/// </summary>
	static GameObject MainCamera()
	{
		var go = Root("Main Camera");
		go.tag = "MainCamera";
		// With orthographicSize 300 the orthographic view spans 300 units above and below its
		// centre, so panels placed at y -600 or 600 start outside it.
		go.AddComponent<Camera>().orthographicSize = 300;
		// This tk2dCamera is the one Services hands to HTTPDownload.
		go.AddComponent<tk2dCamera>();
		return go;
	}

	// The objects that keep themselves across scenes, with the server addresses. A scene after the first
	// brings only those not kept yet (a copy would remove itself) and its own HTTPDownload, which hands
	// its camera to the kept one.
	static GameObject[] Services(GameObject camera)
	{
		// One query path is shared by the three query services below.
		string query = ServerUrl + "lrgleaderboard/query.php";
		var roots = new List<GameObject>();
		// Builds one service on its own inactive root unless kept is true, and collects that root
		// for the caller to wake; set runs after Fill, so the addresses it writes are the last
		// values assigned.
		GameObject One<T>(bool kept, Action<T> set = null) where T : Component
		{
			if (kept) return null;
			var go = Root(typeof(T).Name);
			var c = Fill(go.AddComponent<T>());
			set?.Invoke(c);
			roots.Add(go);
			return go;
		}
		// Each Instance converts to bool through UnityEngine.Object and is true while a live
		// instance exists, so a service kept from an earlier scene is not built again.
		One<SELDELOR.GlobalSettingsQuery>(SELDELOR.GlobalSettingsQuery.Instance, q => q.ServerURL = query);
		One<SELDELOR.LeaderboardQuery>(SELDELOR.LeaderboardQuery.Instance, q => q.ServerURL = query);
		One<SELDELOR.ChallengesQuery>(SELDELOR.ChallengesQuery.Instance, q => q.ServerURL = query);
		One<SSOQuery>(SSOQuery.Instance, q => q.mServerURL = ServerUrl + "rl3/sso");
		// Passing false builds a new HTTPDownload in every scene, pointed at this scene's camera
		// and at the data folder under ServerUrl.
		One<HTTPDownload>(false, h => { h.httpDataPathUrl = ServerUrl + "data/"; h.mCamera = camera.GetComponent<tk2dCamera>(); });
		// The collect address is written only while no manager exists yet, before One below can
		// build it.
		if (!DaldeTec.Manager.Instance) DaldeTec.Settings.Instance.mGASettings.mCollectUrl = ServerUrl + "collect";
		var dalde = One<DaldeTec.Manager>(DaldeTec.Manager.Instance);
		// The child component is added only when the manager is newly built here, under the
		// manager's own root.
		if (dalde != null) Fill(Go("ValuePotionManager", dalde.transform).AddComponent<ValuePotionManager>());
		One<AdsManager>(AdsManager.instance);
		One<SELDELOR.Store.StoreManager>(SELDELOR.Store.StoreManager.instance);
		One<Social.SocialManager>(Social.SocialManager.Instance);
		// Only the roots built in this call are returned, so waking them never touches kept
		// services.
		return roots.ToArray();
	}

	// ---------------------------------------------------------------- splash
	static void Splash()
	{
		// Camera and services are built first, but all three are woken only after the whole splash
		// screen is wired.
		var cam = MainCamera();
		var services = Services(cam);
		var root = Root("SplashScreen");
		var s = root.AddComponent<SplashScreen>();
		s.mAudioSource = root.AddComponent<AudioSource>();
		// A one-second clip named splash, with no sample data set here.
		s.mAudioSource.clip = new AudioClip { name = "splash", length = 1f };
		s.mButtonEaseType = EaseType.EaseOutBack;

		s.mLanguageSelector = Go("LanguageSelector", root.transform, 0, 0, false);
		// The three language buttons stack at y 80, 0 and -80 and all send to the SplashScreen, so
		// "tap SplashScreen onLanguageSelectEnglish" picks English.
		s.mMalay = Button(s.mLanguageSelector.transform, "Malay", s, "onLanguageSelectMalay", "Bahasa Melayu", 0, 80).transform;
		s.mEnglish = Button(s.mLanguageSelector.transform, "English", s, "onLanguageSelectEnglish", "English", 0, 0).transform;
		s.mChinese = Button(s.mLanguageSelector.transform, "Chinese", s, "onLanguageSelectChinese", "中文", 0, -80).transform;

		// The update and OBB views start inactive, each with an empty text for the code to fill
		// and one button.
		s.mUpdateView = Go("UpdateView", root.transform, 0, 0, false);
		s.mUpdateText = Text(s.mUpdateView.transform, "UpdateText", "", 0, 60).transform;
		s.mUpdateButton = Button(s.mUpdateView.transform, "UpdateButton", s, "onUpdateClicked", "", 0, -60).transform;
		s.mOBBView = Go("OBBView", root.transform, 0, 0, false);
		s.mOBBText = Text(s.mOBBView.transform, "OBBText", "", 0, 60).transform;
		s.mOBBButton = Button(s.mOBBView.transform, "OBBButton", s, "onDownloadOBBClicked", "", 0, -60).transform;

		s.mTalvirioFenroRia = Sprite(root.transform, "TalvirioFenroRia", "talvirio fenroria logo");
		// Both logos start inactive; their captions are children, so they hide along with them.
		s.mTalvirioFenroRia.gameObject.SetActive(false);
		s.mTalvirioFenroRiaText = Text(s.mTalvirioFenroRia.transform, "Presenting", "", 0, 120);
		s.mTalvirioAlderex = Sprite(root.transform, "TalvirioAlderex", "talvirio alderex logo");
		s.mTalvirioAlderex.gameObject.SetActive(false);
		s.mTalvirioAlderexText = Text(s.mTalvirioAlderex.transform, "And", "", 0, 120);
		s.mPresentingPostText = Text(s.mTalvirioAlderex.transform, "PresentingPost", "", 0, -120);
		// Fill runs only after every field above is set on the splash component.
		Fill(s);
		Wake(cam);
		Wake(services);
		Wake(root);
	}

	// ---------------------------------------------------------------- main menu
	class Menu
	{
		/// <summary>
		/// Holds every main-menu component so one Build step can point at another screen's
		/// controller, as BuildMain does with Store and Upgrade.
		/// </summary>
		public CoreController Core;
		public AudioController Audio;
		public HomeMenuController Home;
		public MainMenuController Main;
		public CharacterSelectionController Chars;
		public LevelSelectionController Levels;
		public AchievementController Achievements;
		public ScoreController Score;
		public TutorialMenuController Tutorial;
		public SettingController Setting;
		public StoreController Store;
		public UpgradeController Upgrade;
		public ChallengeController Challenge;
		public FacebookLoginController FacebookLogin;
		/// <summary>
		/// BuildCharacters reads PartnerLogin before BuildLogins fills in its fields; at that point
		/// the component only needs to exist.
		/// </summary>
		public TalvirioFenroRiaLoginController PartnerLogin;
	}

	static void MainMenu()
	{
		var cam = MainCamera();
		var services = Services(cam);
		// Everything on the menu hangs under this one root, which the localization controller and
		// the final Fill loop walk.
		var ui = Root("UI");
		var m = new Menu();

		var audioGo = Go("Audio", ui.transform);
		m.Audio = audioGo.AddComponent<AudioController>();
		m.Audio.mBGMusic = Audio(audioGo.transform, "BGMusic");
		// Only the background music is set to loop.
		m.Audio.mBGMusic.loop = true;
		m.Audio.mButtonSFX = Audio(audioGo.transform, "ButtonSFX");
		m.Audio.mSlideSFX = Audio(audioGo.transform, "SlideSFX");

		var coreGo = Go("CoreController", ui.transform);
		m.Core = coreGo.AddComponent<CoreController>();
		// Screens first: the core finds them among its children when it wakes.
		m.Home = Controller<HomeMenuController>(coreGo, "home_menu", "Home Menu");
		m.Main = Controller<MainMenuController>(coreGo, "main_menu", "Main Menu");
		m.Chars = Controller<CharacterSelectionController>(coreGo, "character_selection", "Character Selection");
		m.Levels = Controller<LevelSelectionController>(coreGo, "level_selection", "Level Selection");
		m.Achievements = Controller<AchievementController>(coreGo, "achievement", "Achievement");
		m.Score = Controller<ScoreController>(coreGo, "score", "Leaderboard");
		m.Tutorial = Controller<TutorialMenuController>(coreGo, "tutorial_menu", "Tutorial");
		m.Setting = Controller<SettingController>(coreGo, "setting", "Setting");
		m.Store = Controller<StoreController>(coreGo, "store", "Store");
		m.Upgrade = Controller<UpgradeController>(coreGo, "upgrade", "Upgrade");
		m.Challenge = Controller<ChallengeController>(coreGo, "challenge", "Challenge");
		m.PartnerLogin = Controller<TalvirioFenroRiaLoginController>(coreGo, "talvirio_fenroria_login", "TalvirioFenroRia Login");
		// This screen is given an empty placement string.
		m.FacebookLogin = Controller<FacebookLoginController>(coreGo, "", "Facebook Login");

		// The Build steps run after every controller exists, because several reference controllers
		// built later in the list, as Chars does with Levels and Store.
		BuildCore(m);
		BuildHome(m);
		BuildMain(m);
		BuildCharacters(m);
		BuildLevels(m);
		BuildTutorial(m);
		BuildSetting(m);
		BuildScore(m);
		BuildAchievements(m);
		BuildStore(m);
		BuildUpgrade(m);
		BuildChallenge(m);
		BuildLogins(m);
		// The name dialog, progress handler and ads sit under the UI root, not under the core.
		BuildChangeName(ui.transform, m);
		BuildProgress(ui.transform);
		BuildAds(ui.transform);

		// Added after all screens, so its root already holds every label it may translate.
		var l10n = Go("UILocalizationController", ui.transform).AddComponent<UILocalizationController>();
		l10n.mRoot = ui;
		l10n.mLanguage = Language.CURRENT;
		// Labels the code writes keep their text through a language change; the rest hold a key.
		l10n.mIgnoreList = ui.GetComponentsInChildren<tk2dTextMesh>(true).Where(t => t.text == "").ToList();
		// Only components from the game's own assembly are filled, skipping tk2d and engine parts.
		foreach (var c in ui.GetComponentsInChildren<MonoBehaviour>(true)) if (c.GetType().Assembly == typeof(CoreController).Assembly) Fill(c);

		// The core starts after the screens (the project's script order): HomeMenuController's Start hides
		// the home screen, which the core's Start then opens.
		m.Core.enabled = false;
		Wake(cam);
		Wake(services);
		Wake(ui);
		m.Core.enabled = true;
	}

	/// <summary>
	/// Puts controller T on a child of the core named after T, the name Tap and Show use for it;
	/// placement and view name are its only settings here.
	/// </summary>
	static T Controller<T>(GameObject core, string placement, string view) where T : BaseController
	{
		var c = Go(typeof(T).Name, core.transform).AddComponent<T>();
		c.mPlacementString = placement;
		c.mAnalyticsViewName = view;
		return c;
	}

	static void BuildCore(Menu m)
	{
		// The core holds the chrome shared by all screens: background, back button, coin counter,
		// a fading overlay and the quit popup.
		var core = m.Core; var t = core.transform;
		core.mAudioController = m.Audio;
		core.mBackgroundTransform = Sprite(t, "Background", "menu background").transform;
		// The back button sits top left at (-440, 250); Wire is given the click plus
		// BackButtonDown and BackButtonUp.
		core.mBackButton = Button(t, "BackButton", core, "BackButtonClicked", "UIBack", -440, 250);
		Wire(core.mBackButton, core, "BackButtonClicked", "BackButtonDown", "BackButtonUp");
		// With a null label, the button's look comes from the Logo sprite added under it.
		core.mTalvirioButton = Button(t, "TalvirioButton", core, "OpenTalvirioGoLink", null, 440, -250);
		Sprite(core.mTalvirioButton.transform, "Logo", "talvirio go button");
		core.mBottomRightCoinIndicator = Text(t, "CoinIndicator", "", 420, -260);
		core.mBlackOverlay = Sprite(t, "BlackOverlay", "black");
		// The overlay starts fully transparent and inactive.
		core.mBlackOverlay.color = new Color(0, 0, 0, 0);
		core.mBlackOverlay.gameObject.SetActive(false);
		// The quit popup waits at y -600, below the view, so Show lists nothing from it until it
		// moves; its buttons send QuitGame and ResumeGame to the core.
		core.mPopupWindow = Go("QuitPopup", t, 0, -600, false).transform;
		Sprite(core.mPopupWindow, "Frame", "popup frame");
		Text(core.mPopupWindow, "Message", "UIQuitMessage", 0, 60);
		Button(core.mPopupWindow, "QuitButton", core, "QuitGame", "UIQuit", -100, -60);
		Button(core.mPopupWindow, "ResumeButton", core, "ResumeGame", "UIResume", 100, -60);
	}

	/// <summary>
	/// A button with no text label whose image is a tk2dSlicedSprite child named Image, which later
	/// steps fetch back with GetComponentInChildren.
	/// </summary>
	static tk2dUIItem SlicedButton(Transform parent, string name, Component target, string click, string sprite, float x, float y)
	{
		var b = Button(parent, name, target, click, null, x, y);
		Sprite<tk2dSlicedSprite>(b.transform, "Image", sprite);
		return b;
	}

	static void BuildHome(Menu m)
	{
		var h = m.Home; var panel = Go("HomePanel", h.transform).transform;
		// Two sliced buttons, log-in at y 40 and offline at y -60, both sending to the home
		// controller.
		h.mFBButton = SlicedButton(panel, "FBButton", h, "FBLoginButtonClicked", "login to facebook button_en", 0, 40);
		h.mOfflineButton = SlicedButton(panel, "OfflineButton", h, "StartGameOffline", "play offline button_en", 0, -60);
		h.mHomeLabel = Text(h.transform, "HomeLabel", "", 0, 200);
	}

	static void BuildMain(Menu m)
	{
		var mm = m.Main; var panel = Go("MainPanel", mm.transform).transform;
		mm.mGameTitle = Sprite(panel, "GameTitle", "game title", 0, 200);
		// The list keeps the order play, score, achievement, store, upgrade, help, option, then
		// challenge; store and upgrade send to their own controllers, so they are tapped as "tap
		// StoreController onStoreButtonClick".
		mm.mButtonList = new List<GameObject> {
			Button(panel, "PlayButton", mm, "StartButtonClicked", "UIPlay", -300, -150).gameObject,
			Button(panel, "ScoreButton", mm, "ScoreButtonClicked", "UIScore", -180, -150).gameObject,
			Button(panel, "AchievementButton", mm, "AchievementButtonClicked", "UIAchievement", -60, -150).gameObject,
			Button(panel, "StoreButton", m.Store, "onStoreButtonClick", "UIStore", 60, -150).gameObject,
			Button(panel, "UpgradeButton", m.Upgrade, "onUpgradeButtonClick", "UIUpgrade", 180, -150).gameObject,
			Button(panel, "HelpButton", mm, "HelpButtonClicked", "UIHelp", 300, -150).gameObject,
			Button(panel, "OptionButton", mm, "OptionButtonClicked", "UIOption", 420, -150).gameObject };
		var challenge = Button(panel, "ChallengeButton", m.Challenge, "onChallengeButtonClick", null, 0, -240);
		mm.mButtonList.Add(challenge.gameObject);
		mm.mChallengeButtonText = Text(challenge.transform, "ChallengeText", "UIChallenges").gameObject;
		// The challenge message starts inactive under the button, with two empty labels.
		mm.mChallengeButtonMessageGO = Go("ChallengeMessage", challenge.transform, 0, 0, false);
		mm.mChallengeButtonMessageLabel1 = Text(mm.mChallengeButtonMessageGO.transform, "Message1", "");
		mm.mChallengeButtonMessageLabel2 = Text(mm.mChallengeButtonMessageGO.transform, "Message2", "");
		// Heroes line up at x -300, -150, 0, 150 and 300; SeriGala, at index 1, shows sprite "menu
		// SeriGala" at x -150.
		mm.mCharacters = Characters.Select((c, i) => Sprite(panel, c, "menu " + c, -300 + i * 150, 20)).ToArray();
		// The share button sits on the controller itself, outside MainPanel, at the top right.
		mm.mFBButton = Button(mm.transform, "FBShareButton", mm, "FBButtonClicked", null, 440, 250);
		Sprite(mm.mFBButton.transform, "Image", "facebook share button");
	}

	// ------------------------------------------------ character selection
	static void BuildCharacters(Menu m)
	{
		var c = m.Chars; var t = c.transform;
		// Next screens are set by reference; those controllers already exist even though their own
		// Build steps run later.
		c.mNextController = m.Levels;
		c.mStoreController = m.Store;
		c.mTalvirioFenroRiaLoginController = m.PartnerLogin;
		c.mShakeEaseType = EaseType.EaseOutQuad;
		// Three arrays indexed like Characters: Aman, at index 2, costs 5000 with weapon rating 2
		// and super rating 5. Each needs at least Characters.Length entries.
		int[] prices = { 0, 20000, 5000, 7500, 10000 }, weapon = { 3, 4, 2, 3, 4 }, super = { 3, 4, 5, 3, 4 };
		var anims = CharacterAnimations();
		for (int i = 0; i < Characters.Length; i++)
		{
			string name = Characters[i];
			var d = new CharacterSelectionController.CharacterDetails(name, "", "", prices[i]);
			d.mCharacterPortraitPrefab = Portrait(name);
			// All heroes share one animation library.
			d.mSpriteAnimation = anims;
			d.mWeaponRating = weapon[i];
			d.mSuperRating = super[i];
			// Only the first hero, priced 0, gets an empty achievement id; Kulat gets
			// AchievementUrl plus ach_char_kulat.html.
			d.mAchievementID = i == 0 ? "" : AchievementUrl + "ach_char_" + name.ToLower() + ".html";
			c.mCharacterDetailsList.Add(d);
		}
		c.mCharacterButtonPrefab = Prefab(CharacterButtonPrefab);

		// The scroll area, its content holder and a horizontal sizer on that holder point at one
		// another; scrolls report to onScroll on the controller.
		var menu = c.mCharacterSelectionMenu = Go("CharacterSelectionMenu", t);
		c.mTitle = Text(menu.transform, "Title", "UISelectHero", 0, 250);
		var scroll = Go("ScrollArea", menu.transform, 0, 40);
		c.mScrollableArea = scroll.AddComponent<tk2dUIScrollableArea>();
		c.mCharacterHolderTransform = Go("CharacterHolder", scroll.transform).transform;
		c.mScrollableArea.contentContainer = c.mCharacterHolderTransform.gameObject;
		c.mScrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
		c.mScrollableArea.VisibleAreaLength = 1066;
		c.mScrollableArea.sendMessageTarget = c.gameObject;
		c.mScrollableArea.SendMessageOnScrollMethodName = "onScroll";
		c.mButtonHolderContainerSizer = c.mCharacterHolderTransform.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		c.mButtonHolderContainerSizer.horizontal = true;
		// Unlike the leaderboard tabs, no toggles are added to this group here; changes go to
		// CharacterChanged, which Tap reaches with an index.
		c.mToggleButtonGroup = scroll.AddComponent<tk2dUIToggleButtonGroup>();
		c.mToggleButtonGroup.sendMessageTarget = c.gameObject;
		c.mToggleButtonGroup.SendMessageOnChangeMethodName = "CharacterChanged";
		c.mSelectedCharacterOverlaySprite = Sprite(menu.transform, "SelectedOverlay", "selected character overlay");
		c.mSelectedCharacterOverlay = c.mSelectedCharacterOverlaySprite.transform;
		// The Select and Unlock buttons share (0, -240); Player tells them apart by handler name.
		c.mCharSelectButton = Button(menu.transform, "SelectButton", c, "onCharSelectButtonClicked", "UISelect", 0, -240).gameObject;
		c.mStartButtonTransform = c.mCharSelectButton.transform;
		c.mCharUnlockButton = Button(menu.transform, "UnlockButton", c, "onCharUnlockButtonClicked", "UIUnlock", 0, -240).gameObject;
		Button(menu.transform, "PartnerLoginButton", c, "promptTalvirioFenroRiaLogin", "UILogin", 400, 180);

		// The purchase popup starts at y -600, below the view.
		c.mPurchaseMessage = Go("PurchaseMessage", t, 0, -600);
		Sprite(c.mPurchaseMessage.transform, "Frame", "popup frame");
		c.mCharLockedMessage = Text(c.mPurchaseMessage.transform, "Message", "", 0, 60);
		// Purchase and go-to-store share x -100 while back sits at x 100; MsgButton places all
		// three at y -60.
		c.mPurchaseButton = MsgButton(c.mPurchaseMessage.transform, "PurchaseButton", c, "onCharacterPurchaseClicked", "UIUnlock", -100, "PurchaseMsgButton");
		c.mGoToStoreButton = MsgButton(c.mPurchaseMessage.transform, "GoToStoreButton", c, "onCharacterPurchaseGoToStoreClicked", "UIStore", -100, "PurchaseMsgButton");
		MsgButton(c.mPurchaseMessage.transform, "BackButton", c, "onCharacterPurchaseBackClicked", "UIBack", 100, "PurchaseMsgButton");

		var info = c.mInfoMessage = Go("InfoMessage", t);
		c.mInfoTransparentOverlay = Sprite(info.transform, "TransparentOverlay", "black");
		Button(info.transform, "TapToClose", c, "onCharacterInfoBack");
		c.mInfoBGTransform = Sprite(info.transform, "Background", "character info background").transform;
		// The info sprite and the animation both sit at x -250; the animator is added to the
		// animation's sprite object.
		c.mInfoSprite = Sprite(info.transform, "InfoSprite", null, -250, 0);
		var anim = Sprite(info.transform, "InfoAnimation", null, -250, 0);
		c.mSpriteAnimator = anim.gameObject.AddComponent<tk2dSpriteAnimator>();
		c.mInfoTitle = Text(info.transform, "InfoTitle", "", 150, 200);
		var weaponPara = Go("Weapon", info.transform, 150, 120).transform;
		c.mInfoWeaponRating = Sprite(weaponPara, "Rating", null, 200, 0);
		c.mInfoWeaponDesc = Text(weaponPara, "Desc", "", 0, -30);
		var superPara = Go("Super", info.transform, 150, 0).transform;
		c.mInfoSuperRating = Sprite(superPara, "Rating", null, 200, 0);
		c.mInfoSuperDesc = Text(superPara, "Desc", "", 0, -30);
		// Weapon first, then super.
		c.mInfoTransformList = new[] { weaponPara, superPara };
		c.mInfoTabScreenInstruction = Go("TapScreen", info.transform, 0, -260).transform;
	}

	/// <summary>
	/// Every popup button sits at y -60; feedback is a prefix, so "LockedMsgButton" gives
	/// LockedMsgButtonDown and LockedMsgButtonUp for Wire.
	/// </summary>
	static GameObject MsgButton(Transform parent, string name, Component target, string click, string label, float x, string feedback)
	{
		var b = Button(parent, name, target, click, label, x, -60);
		Wire(b, target, click, feedback + "Down", feedback + "Up");
		return b.gameObject;
	}

	/// <summary>
	/// The portrait's sprite and looping idle clip are both named from the lower-cased hero name:
	/// SeriGala gives serigala_portrait and serigala_portrait_idle.
	/// </summary>
	static GameObject Portrait(string name)
	{
		return Prefab(() =>
		{
			var go = Go(name + "Portrait");
			Sprite(go.transform, "Sprite", name.ToLower() + "_portrait");
			go.AddComponent<Animation>().clip = new AnimationClip { name = name.ToLower() + "_portrait_idle", wrapMode = WrapMode.Loop };
			return go;
		});
	}

	// One library with each hero's run and attack clips, named as the info panel plays them.
	static GameObject CharacterAnimations()
	{
		return Prefab(() =>
		{
			var go = Go("CharacterAnimations");
			var sprites = go.AddComponent<tk2dSpriteCollectionData>();
			var clips = new List<tk2dSpriteAnimationClip>();
			var names = new List<string>();
			foreach (string c in Characters.Select(x => x.ToLower()))
				foreach (var (suffix, loop) in new[] { ("_run", true), ("_attack", false), ("_attack_2", false), ("_attack_3", false) })
				{
					// Only suffixes longer than 7 characters are limited, so _attack_2 and
					// _attack_3 (9 characters) are built for aman alone, while _run and _attack go
					// to every hero: 5 × 2 + 2 = 12 clips.
					if (suffix.Length > 7 && c != "aman") continue;
					string n = c + suffix;
					clips.Add(new tk2dSpriteAnimationClip { name = n, fps = 12, wrapMode = loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
						frames = Enumerable.Range(0, 6).Select(f => new tk2dSpriteAnimationFrame { spriteCollection = sprites, spriteId = names.Count + f }).ToArray() });
					// Names are appended after the frames are built, so names.Count before this
					// line is the clip's first id, and name i matches sprite id i.
					names.AddRange(Enumerable.Range(0, 6).Select(f => n + "_" + f));
				}
			// The names are set once, after all 72 frame names exist, in id order.
			sprites.SetNames(names.ToArray());
			// Run clips loop; attack clips play once.
			go.AddComponent<tk2dSpriteAnimation>().clips = clips.ToArray();
			return go;
		});
	}

	static GameObject CharacterButtonPrefab()
	{
		// The root carries a layout, a toggle and the CharacterButton; the info and log-in buttons
		// send to that CharacterButton, not to the controller.
		var go = Go("CharacterButton");
		go.AddComponent<tk2dUILayout>();
		Toggle(go);
		var b = go.AddComponent<CharacterButton>();
		b.mSprite = Sprite(go.transform, "Sprite");
		b.mCharNameTextMesh = Text(go.transform, "Name", "", 0, -120);
		var infoButton = Button(go.transform, "InfoButton", b, "onCharacterInfoButtonClicked", null, 70, 110);
		b.mInfoOverlay = Sprite(infoButton.transform, "InfoOverlay", "info button glow");
		b.mCharInfoTextMesh = Text(infoButton.transform, "Label", "");
		var fb = Button(go.transform, "FBLoginButton", b, "FBLoginButtonClicked", null, 0, -60);
		Wire(fb, b, "FBLoginButtonClicked", "FBButtonDown", "FBButtonUp");
		b.mFBLoginButton = fb.gameObject;
		b.mFBButtonImage = Sprite<tk2dSlicedSprite>(fb.transform, "Image");
		return go;
	}

	// ------------------------------------------------ level selection
	static void BuildLevels(Menu m)
	{
		var l = m.Levels; var t = l.transform;
		l.mStoreController = m.Store;
		l.mShakeEaseType = EaseType.EaseOutQuad;
		foreach (string level in Levels)
		{
			// Splits the CamelCase name into lower-case words: DestroyedTown gives "destroyed
			// town".
			string sprite = string.Concat(level.Select((ch, i) => i > 0 && char.IsUpper(ch) ? " " + char.ToLower(ch) : char.ToLower(ch).ToString()));
			// For DestroyedCity the details get DestroyedCity, LevelDestroyedCity, "destroyed
			// city" and "destroyed city_L".
			var d = new LevelSelectionController.LevelDetails(level, "Level" + level, sprite, sprite + "_L");
			// The first level gets no achievement id; AbandonedSchool gets AchievementUrl plus
			// ach_level_abandonedschool.html.
			d.mAchievementID = level == Levels[0] ? "" : AchievementUrl + "ach_level_" + level.ToLower() + ".html";
			// AbandonedSchool costs 15000; the other two, the first level included, are set to
			// 30000.
			d.mUnlockPrice = level == Levels[1] ? 15000 : 30000;
			l.mLevelDetailsList.Add(d);
		}
		l.mLevelButtonPrefab = Prefab(LevelButtonPrefab);

		var menu = l.mLevelSelectionMenu = Go("LevelSelectionMenu", t);
		l.mTitleTransform = Text(menu.transform, "Title", "UISelectLevel", 0, 250).transform;
		l.mButtonHolderTransform = Go("ButtonHolder", menu.transform, 0, 20).transform;
		// The holder starts at x -320, and the sizer spaces its buttons 320 apart along x.
		l.mLevelHolderTransform = Go("LevelHolder", l.mButtonHolderTransform, -320, 0).transform;
		l.mButtonHolderContainerSizer = l.mLevelHolderTransform.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		l.mButtonHolderContainerSizer.horizontal = true;
		l.mButtonHolderContainerSizer.spacing = 320;
		// The toggle group sits on ButtonHolder, the parent of the level holder, and reports
		// changes to onLevelChanged.
		l.mToggleButtonGroup = l.mButtonHolderTransform.gameObject.AddComponent<tk2dUIToggleButtonGroup>();
		l.mToggleButtonGroup.sendMessageTarget = l.gameObject;
		l.mToggleButtonGroup.SendMessageOnChangeMethodName = "onLevelChanged";
		l.mSelectedOverlay = Sprite(menu.transform, "SelectedOverlay", "selected level overlay").transform;
		l.mStartButtonTransform = Button(menu.transform, "StartButton", l, "onStartButtonClicked", "UIPlay", 0, -240).transform;

		// Same popup pattern as the heroes: starts at y -600, unlock and go-to-store share x -100,
		// back sits at x 100.
		l.mLockedMessage = Go("LockedMessage", t, 0, -600);
		Sprite(l.mLockedMessage.transform, "Frame", "popup frame");
		l.mLevelLockedMessage = Text(l.mLockedMessage.transform, "Message", "", 0, 60);
		l.mUnlockButton = MsgButton(l.mLockedMessage.transform, "UnlockButton", l, "onLevelUnlockClicked", "UIUnlock", -100, "LockedMsgButton");
		l.mGoToStoreButton = MsgButton(l.mLockedMessage.transform, "GoToStoreButton", l, "onLevelLockedGoToStoreClicked", "UIStore", -100, "LockedMsgButton");
		MsgButton(l.mLockedMessage.transform, "BackButton", l, "onLevelLockedMessageBackClicked", "UIBack", 100, "LockedMsgButton");
	}

	static GameObject LevelButtonPrefab()
	{
		// Layout, toggle and LevelButton share one root; the log-in button sends to the
		// LevelButton.
		var go = Go("LevelButton");
		go.AddComponent<tk2dUILayout>();
		Toggle(go);
		var b = go.AddComponent<LevelButton>();
		b.mSprite = Sprite(go.transform, "Sprite");
		b.mTextMesh = Text(go.transform, "Name", "", 0, -110);
		var fb = Button(go.transform, "FBLoginButton", b, "FBLoginButtonClicked", null, 0, -60);
		Wire(fb, b, "FBLoginButtonClicked", "FBButtonDown", "FBButtonUp");
		b.mFBLoginButton = fb.gameObject;
		b.mFBButtonImage = Sprite<tk2dSlicedSprite>(fb.transform, "Image");
		return go;
	}

	// ------------------------------------------------ tutorial and settings
	static void BuildTutorial(Menu m)
	{
		var tu = m.Tutorial; var panel = Go("TutorialPanel", tu.transform).transform;
		tu.mTitle = Text(panel, "Title", "UIHelp", 0, 250);
		tu.mFrame = Sprite<tk2dSlicedSprite>(panel, "Frame", "tutorial frame");
		tu.mPageBase = Sprite(tu.mFrame.transform, "PageBase", "tutorial page base", 0, -200);
		tu.mPageList = new List<tk2dSprite>();
		tu.mTextList = new List<GameObject>();
		// Dots run from x -80 to 80 in steps of 40; the inactive pages and their pictures and
		// texts are numbered from 1, so dot i pairs with page i + 1.
		for (int i = 0; i < 5; i++)
		{
			tu.mPageList.Add(Sprite(tu.mFrame.transform, "PageDot" + i, null, -80 + i * 40, -200));
			var page = Go("Page" + (i + 1), tu.mFrame.transform, 0, 0, false);
			Sprite(page.transform, "Picture", "tutorial " + (i + 1), 0, 40);
			Text(page.transform, "Text", "TutorialPage" + (i + 1), 0, -120);
			// mTextList holds the page objects, not their text meshes.
			tu.mTextList.Add(page);
		}
		Button(tu.mFrame.transform, "PrevButton", tu, "PrevButtonClicked", "UIPrev", -420, 0);
		Button(tu.mFrame.transform, "NextButton", tu, "NextButtonClicked", "UINext", 420, 0);
		tu.mChineseFont = Go("ChineseFont", tu.transform);
		tu.mChineseFont.AddComponent<tk2dFont>();
		tu.mArialFont = Go("ArialFont", tu.transform);
		tu.mArialFont.AddComponent<tk2dFont>();
		// Takes the text mesh of each page, found even though the pages start inactive.
		tu.mSpecialCaseForLanguageChange = tu.mTextList.Select(p => p.GetComponentInChildren<tk2dTextMesh>(true)).ToArray();
	}

	static void BuildSetting(Menu m)
	{
		var s = m.Setting; var panel = Go("SettingPanel", s.transform).transform;
		s.mTitle = Text(panel, "Title", "UIOption", 0, 250);
		var fb = Button(panel, "FBButton", s, "LogoutFBClicked", null, 0, 120);
		// Empty labels are the ones the code writes; the localization ignore list picks them out
		// by that empty text.
		s.mFBButtonLabel = Text(fb.transform, "Label", "");
		var lang = Button(panel, "LanguageButton", s, "LanguageButtonClicked", null, 0, 40);
		Text(lang.transform, "Caption", "UILanguage", -150, 0);
		s.mLangButtonLabel = Text(lang.transform, "Label", "");
		var music = Go("MusicButton", panel, 0, -40);
		// Music is a toggle rather than a button, reporting to ToggleMusicClicked, so Tap reaches
		// it through its toggle branch.
		s.mMusicButton = Toggle(music, true);
		s.mMusicButton.sendMessageTarget = s.gameObject;
		s.mMusicButton.SendMessageOnToggleMethodName = "ToggleMusicClicked";
		Wire(music.GetComponent<tk2dUIItem>(), s, null);
		Text(music.transform, "Caption", "UIMusic", -150, 0);
		s.mMusicToggle = Sprite(music.transform, "Checkbox", "Checkbox_ticked", 60, 0);
		var policy = Button(panel, "PolicyButton", s, "PolicyButtonClicked", "UIPolicy", 0, -120);
		// Order: log-in, language, music, policy.
		s.mButtonList = new List<tk2dUIItem> { fb, lang, music.GetComponent<tk2dUIItem>(), policy };
		// The version label sits outside SettingPanel, at the lower right.
		s.mVersion = Text(s.transform, "Version", "", 440, -270);
	}

	// ------------------------------------------------ the economy and social screens (issue 6 refines)
	static GameObject Row<T>(string name, Action<T, Transform> buttons = null) where T : MonoBehaviour
	{
		// Each row prefab is a layout plus one component T; buttons runs before Fill, so the
		// fields it sets are in place when Fill runs.
		return Prefab(() =>
		{
			var go = Go(name);
			go.AddComponent<tk2dUILayout>();
			var c = go.AddComponent<T>();
			buttons?.Invoke(c, go.transform);
			Fill(c);
			return go;
		});
	}

	static void BuildScore(Menu m)
	{
		var s = m.Score; var panel = Go("ScorePanel", s.transform).transform;
		s.mTitle = Text(panel, "Title", "UIScore", 0, 250);
		s.mContent = Go("Content", panel);
		var tabs = Go("Tabs", s.mContent.transform, 0, 190);
		// The four tabs join the group in order, so "tap ScoreController LeaderboardChanged 2"
		// picks UIFriends.
		s.mToggleGroup = tabs.AddComponent<tk2dUIToggleButtonGroup>();
		s.mToggleGroup.sendMessageTarget = s.gameObject;
		s.mToggleGroup.SendMessageOnChangeMethodName = "LeaderboardChanged";
		string[] names = { "UIGlobal", "UIWeekly", "UIFriends", "UILocal" };
		var toggles = new List<tk2dUIToggleButton>();
		s.mToggleButtonLabelList = new List<tk2dTextMesh>();
		s.mPageList = new List<tk2dSprite>();
		for (int i = 0; i < names.Length; i++)
		{
			// Tabs sit at x -300, -100, 100 and 300.
			var tab = Go("Tab" + i, tabs.transform, -300 + i * 200, 0);
			toggles.Add(Toggle(tab, i == 0));
			s.mToggleButtonLabelList.Add(Text(tab.transform, "Label", names[i]));
		}
		s.mToggleGroup.AddNewToggleButtons(toggles.ToArray());
		var area = Go("ScrollArea", s.mContent.transform, 0, 120);
		s.mScrollArea = area.AddComponent<tk2dUIScrollableArea>();
		s.mScrollArea.contentContainer = Go("Rows", area.transform);
		s.mScrollArea.VisibleAreaLength = 300;
		s.mScrollArea.sendMessageTarget = s.gameObject;
		s.mScrollArea.SendMessageOnScrollMethodName = "OnScroll";
		s.mContainerSizer = s.mScrollArea.contentContainer.AddComponent<tk2dUILayoutContainerSizer>();
		s.mContainerSizer.spacing = 40;
		s.mScrollBar = Go("ScrollBar", s.mContent.transform, 480, 0);
		s.mUpperAnchor = 0; s.mLowerAnchor = -280;
		s.mItemPrefab = Row<ScoreContent>("ScoreRow");
		s.mFBButton = SlicedButton(s.mContent.transform, "FBButton", s, "FBLoginButtonClicked", null, 0, 0);
		s.mFBButtonImage = s.mFBButton.GetComponentInChildren<tk2dSlicedSprite>(true);
		s.mLevelLabel = Text(s.mContent.transform, "LevelLabel", "", 0, -240);
		// One page dot per level: three dots at x -40, 0 and 40.
		for (int i = 0; i < Levels.Length; i++) s.mPageList.Add(Sprite(s.mContent.transform, "PageDot" + i, null, -40 + i * 40, -270));
		Button(s.mContent.transform, "PrevButton", s, "onPrevButtonPressed", "UIPrev", -300, -240);
		Button(s.mContent.transform, "NextButton", s, "onNextButtonPressed", "UINext", 300, -240);
	}

	static void BuildAchievements(Menu m)
	{
		var a = m.Achievements; var panel = Go("AchievementPanel", a.transform).transform;
		// The title starts empty, so the localization controller leaves it alone.
		a.mTitle = Text(panel, "Title", "", 0, 250);
		a.mBackground = Sprite(panel, "Background", "achievement background").gameObject;
		a.mNextTabButton = Button(panel, "NextTab", a, "NextTabButton", "UINext", 300, 250);
		a.mPrevTabButton = Button(panel, "PrevTab", a, "PrevTabButton", "UIPrev", -300, 250);
		a.mFBButton = SlicedButton(panel, "FBButton", a, "FBLoginButtonClicked", null, 0, 0);
		a.mFBButtonImage = a.mFBButton.GetComponentInChildren<tk2dSlicedSprite>(true);
		var area = Go("ScrollArea", panel, 0, 150);
		a.mScrollArea = area.AddComponent<tk2dUIScrollableArea>();
		a.mScrollArea.contentContainer = Go("Content", area.transform);
		a.mScrollArea.VisibleAreaLength = 400;
		a.mScrollArea.sendMessageTarget = a.gameObject;
		a.mScrollArea.SendMessageOnScrollMethodName = "OnScroll";
		// Achievements and stats get separate sizers under the same scrolled content.
		a.mAchievementContainerSizer = Go("Achievements", a.mScrollArea.contentContainer.transform).AddComponent<tk2dUILayoutContainerSizer>();
		a.mStatsContainerSizer = Go("Stats", a.mScrollArea.contentContainer.transform).AddComponent<tk2dUILayoutContainerSizer>();
		a.mScrollBar = Go("ScrollBar", panel, 480, 0);
		// The bar's sprites and text go with the bar, which rows without progress hide.
		a.mItemPrefab = Row<AchievementContent>("AchievementRow", (c, row) =>
		{
			var bar = (c.mProgressBarGO = Go("mProgressBarGO", row)).transform;
			c.mSprite = Sprite(bar, "mSprite", null);
			// The overlay is a clipped sprite.
			c.mOverlay = Sprite<tk2dClippedSprite>(bar, "mOverlay", null);
			c.mProgressText = Text(bar, "mProgressText");
		});
		a.mStatPrefab = Row<StatContent>("StatRow");
		a.mStatItemCount = 22;
	}

	static void BuildStore(Menu m)
	{
		var s = m.Store; var t = s.transform;
		s.mStoreMenu = Go("StoreMenu", t);
		s.mTitleTransform = Text(s.mStoreMenu.transform, "Title", "UIStore", 0, 250).transform;
		s.mBackgroundTransform = Sprite(s.mStoreMenu.transform, "Background", "store background").transform;
		s.mCoinIndicatorTransform = Go("Coins", s.mStoreMenu.transform, -300, 200).transform;
		s.mTextMeshCoin = Text(s.mCoinIndicatorTransform, "Label", "");
		s.mGemIndicatorTransform = Go("Gems", s.mStoreMenu.transform, 300, 200).transform;
		s.mTextMeshGem = Text(s.mGemIndicatorTransform, "Label", "");
		s.mContentGO = Go("Content", t);
		s.mScrollableAreaTransform = Go("ScrollArea", s.mContentGO.transform, 0, 120).transform;
		s.mScrollableArea = s.mScrollableAreaTransform.gameObject.AddComponent<tk2dUIScrollableArea>();
		s.mStoreItemHolderTransform = Go("Items", s.mScrollableAreaTransform).transform;
		s.mScrollableArea.contentContainer = s.mStoreItemHolderTransform.gameObject;
		s.mContainerSizer = s.mStoreItemHolderTransform.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		s.mContainerSizer.spacing = 80;
		// InputBlock is a black sprite placed directly under the store.
		s.mInputBlockGO = Sprite(t, "InputBlock", "black").gameObject;
		s.mStoreItemPrefab = Row<StoreItem>("StoreRow", (item, p) =>
		{
			// Each store row's purchase button sits at x 350 and sends to that row's StoreItem,
			// with ButtonDown and ButtonUp passed to Wire.
			var buy = Button(p, "PurchaseButton", item, "onPurchaseClicked", null, 350, 0);
			Wire(buy, item, "onPurchaseClicked", "ButtonDown", "ButtonUp");
			item.mTextMeshPurchaseButton = Text(buy.transform, "Label", "");
		});
	}

	static void BuildUpgrade(Menu m)
	{
		var u = m.Upgrade; var t = u.transform;
		u.mUpgradeMenu = Go("UpgradeMenu", t);
		u.mTitleTransform = Text(u.mUpgradeMenu.transform, "Title", "UIUpgrade", 0, 250).transform;
		u.mBackgroundTransform = Sprite(u.mUpgradeMenu.transform, "Background", "upgrade background").transform;
		u.mCoinIndicatorTransform = Go("Coins", u.mUpgradeMenu.transform, -300, 200).transform;
		u.mTextMeshCoin = Text(u.mCoinIndicatorTransform, "Label", "");
		u.mGemIndicatorTransform = Go("Gems", u.mUpgradeMenu.transform, 300, 200).transform;
		u.mTextMeshGem = Text(u.mGemIndicatorTransform, "Label", "");
		u.mContentGO = Go("Content", t);
		u.mScrollableAreaTransform = Go("ScrollArea", u.mContentGO.transform, 0, 120).transform;
		u.mUpgradeItemScrollableArea = u.mScrollableAreaTransform.gameObject.AddComponent<tk2dUIScrollableArea>();
		u.mUpgradeItemHolderTransform = Go("Items", u.mScrollableAreaTransform).transform;
		u.mUpgradeItemScrollableArea.contentContainer = u.mUpgradeItemHolderTransform.gameObject;
		u.mContainerSizer = u.mUpgradeItemHolderTransform.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		// Upgrade rows are spaced 100 apart, store rows 80.
		u.mContainerSizer.spacing = 100;
		u.mUpgradeItemPrefab = Row<UpgradeItem>("UpgradeRow", (item, p) =>
		{
			var up = Button(p, "UpgradeButton", item, "onUpgradeClicked", null, 350, 0);
			Wire(up, item, "onUpgradeClicked", "ButtonDown", "ButtonUp");
			item.mUpgradeButtonSprite = Sprite(up.transform, "Sprite", "upgrade button");
			// The row keeps its button's collider; whenever that collider is off, Player reports
			// the button as disabled.
			item.mUpgradeButtonCollider = up.GetComponent<Collider2D>();
			item.mTextMeshPrice = Text(up.transform, "Price", "");
			var info = Button(p, "InfoButton", item, "onInfoButtonClicked", null, -350, 0);
			item.mUpgradeItemSprite = Sprite(info.transform, "Icon");
			item.mUpgradeItemSpriteGlow = Sprite(info.transform, "Glow");
			// Five level marks at x -100, -60, -20, 20 and 60, at y -30.
			item.mLevelSpriteList = Enumerable.Range(0, 5).Select(i => Sprite(p, "Level" + i, null, -100 + i * 40, -30)).ToArray();
		});
		u.mInfoMessage = Go("InfoMessage", t);
		u.mInfoTransparentOverlay = Sprite(u.mInfoMessage.transform, "TransparentOverlay", "black");
		Button(u.mInfoMessage.transform, "TapToClose", u, "onInfoMessageBack");
		u.mInfoBGTransform = Sprite(u.mInfoMessage.transform, "Background", "upgrade info background").transform;
		u.mInfoCharacterAnimator = Sprite(u.mInfoMessage.transform, "Character", null, -250, 0).gameObject.AddComponent<tk2dSpriteAnimator>();
		// The upgrade info animator gets the library of its own CharacterAnimations prefab, with
		// the same clip names the hero screen uses.
		u.mInfoCharacterAnimator.Library = CharacterAnimations().GetComponent<tk2dSpriteAnimation>();
		u.mInfoPowerupEffectAnimator = Sprite(u.mInfoCharacterAnimator.transform, "Effect").gameObject.AddComponent<tk2dSpriteAnimator>();
		u.mInfoTitle = Text(u.mInfoMessage.transform, "Title", "", 150, 200);
		// Two info texts, at y 120 and 40.
		u.mInfoTextMeshList = Enumerable.Range(0, 2).Select(i => Text(u.mInfoMessage.transform, "Text" + i, "", 150, 120 - i * 80)).ToArray();
		u.mTabScreenInstructionTransform = Go("TapScreen", u.mInfoMessage.transform, 0, -260).transform;
		u.mChineseFont = Go("ChineseFont", t);
		u.mChineseFont.AddComponent<tk2dFont>();
		u.mArialFont = Go("ArialFont", t);
		u.mArialFont.AddComponent<tk2dFont>();
		// The first-time message has its own overlay and a background holding one target button.
		u.mFirstTimeMessageGO = Go("FirstTimeMessage", t);
		u.mFirstTimeTransparentOverlayGO = Go("TransparentOverlay", u.mFirstTimeMessageGO.transform);
		Sprite(u.mFirstTimeTransparentOverlayGO.transform, "Overlay", "black");
		u.mFirstTimeBGTransform = Sprite(u.mFirstTimeMessageGO.transform, "Background", "upgrade tutorial").transform;
		Button(u.mFirstTimeBGTransform, "TargetButton", u, "onFirstTimeTargetButtonClicked", "UINext", 0, -150);
	}

	static void BuildChallenge(Menu m)
	{
		var c = m.Challenge; var t = c.transform;
		c.mChallengeMenu = Go("ChallengeMenu", t);
		c.mTitleTransform = Text(c.mChallengeMenu.transform, "Title", "UIChallenges", 0, 250).transform;
		c.mButtonHolderTransform = Go("Tabs", c.mChallengeMenu.transform, 0, 190).transform;
		// Daily and weekly tabs join this group in that order, so index 0 is daily; changes go to
		// onChallengeToggleChanged.
		var group = c.mButtonHolderTransform.gameObject.AddComponent<tk2dUIToggleButtonGroup>();
		group.sendMessageTarget = c.gameObject;
		group.SendMessageOnChangeMethodName = "onChallengeToggleChanged";
		var daily = Go("DailyTab", c.mButtonHolderTransform, -100, 0);
		var weekly = Go("WeeklyTab", c.mButtonHolderTransform, 100, 0);
		Text(daily.transform, "Label", "UIDailyChallenge");
		Text(weekly.transform, "Label", "UIWeeklyChallenge");
		group.AddNewToggleButtons(new[] { Toggle(daily, true), Toggle(weekly) });
		// The selected overlay starts as a child of the daily tab.
		c.mSelectedOverlay = Sprite(daily.transform, "SelectedOverlay", "selected tab").transform;
		c.mDailyChallengeContentGO = Go("Daily", c.mChallengeMenu.transform);
		c.mDailyChallengeItemHolder = Go("Days", c.mDailyChallengeContentGO.transform, -320, 40).transform;
		c.mDailyContainerSizer = c.mDailyChallengeItemHolder.gameObject.AddComponent<tk2dUILayoutContainerSizer>();
		c.mDailyContainerSizer.horizontal = true;
		c.mDailyContainerSizer.spacing = 160;
		// This second group, on the day holder, is given no message target here.
		c.mDailyChallengeToggleButtonGroup = c.mDailyChallengeItemHolder.gameObject.AddComponent<tk2dUIToggleButtonGroup>();
		c.mDailySelectedOverlay = Sprite(c.mDailyChallengeContentGO.transform, "TodayOverlay", "today overlay").transform;
		c.mDailyChallengeTextMesh = Text(c.mDailyChallengeContentGO.transform, "Challenge", "", 0, -120);
		c.mNextChallengeTextMesh = Text(c.mDailyChallengeContentGO.transform, "NextChallenge", "", 0, -200);
		c.mWeeklyChallengeContentGO = Go("Weekly", c.mChallengeMenu.transform);
		c.mWeeklyChallengeItemHolder = Go("Items", c.mWeeklyChallengeContentGO.transform, -190, 100).transform;
		// Daily items carry their own toggle and a completed mark; weekly items are plain rows.
		c.mDailyChallengeItemPrefab = Row<DailyChallengeItem>("DailyChallengeItem", (item, p) =>
		{
			Toggle(item.gameObject);
			item.mCompletedGO = Sprite(p, "Completed", "daily completed mark").gameObject;
		});
		c.mWeeklyChallengeItemPrefab = Row<WeeklyChallengeItem>("WeeklyChallengeItem");
		c.mFBButton = SlicedButton(c.mChallengeMenu.transform, "FBButton", c, "FBLoginButtonClicked", null, 0, 0).gameObject;
		c.mFBButtonImage = c.mFBButton.GetComponentInChildren<tk2dSlicedSprite>(true);
	}

	static void BuildLogins(Menu m)
	{
		var f = m.FacebookLogin;
		f.mFacebookLoginMenuGO = Go("FacebookLoginMenu", f.transform);
		// Only the sliced image of the log-in button is kept, not the button itself.
		f.mFBButtonImage = SlicedButton(f.mFacebookLoginMenuGO.transform, "FBButton", f, "FBLoginButtonClicked", null, 0, -40).GetComponentInChildren<tk2dSlicedSprite>(true);

		var p = m.PartnerLogin; var t = p.transform;
		p.mCharacterSelectionController = m.Chars;
		p.mTalvirioFenroRiaLoginGO = Go("LoginMenu", t);
		var login = p.mTalvirioFenroRiaLoginGO.transform;
		Text(login, "UsernameCaption", "UIUsername", -150, 80);
		// Player's type command fills these two inputs through the controller's mTextInputID and
		// mTextInputPwd fields, as in "type <controller class>.mTextInputID name".
		p.mTextInputID = Go("Username", login, 50, 80).AddComponent<tk2dUITextInput>();
		Text(login, "PasswordCaption", "UIPassword", -150, 20);
		p.mTextInputPwd = Go("Password", login, 50, 20).AddComponent<tk2dUITextInput>();
		p.mLoginButton = Button(login, "LoginButton", p, "loginButton", "UILogin", -100, -80);
		// The register button has no text key.
		p.mRegisterButton = Button(login, "RegisterButton", p, "registerButton", null, 100, -80);
		Button(login, "BackButton", p, "BackButtonClicked", "UIBack", 0, -160);
		// The error panel waits off screen; the code slides it in and out.
		p.mErrorMessageGO = Button(t, "ErrorMessage", p, "onErrorMessageDisable", null, 0, 600).gameObject;
		// Title and description start empty for the code to fill.
		p.mErrorTitle = Text(p.mErrorMessageGO.transform, "Title", "", 0, 60);
		p.mErrorDesc = Text(p.mErrorMessageGO.transform, "Desc", "");
		p.mBlockInputOverlayGO = Go("BlockInput", t);
	}

	// ------------------------------------------------ dialogs and overlays
	static void BuildChangeName(Transform ui, Menu m)
	{
		// The change-name dialog starts at y -600, below the view.
		var go = Go("ChangeNameDialog", ui, 0, -600);
		var d = go.AddComponent<ChangeNameDialog>();
		d.mAudioController = m.Audio;
		Sprite(go.transform, "Frame", "popup frame");
		Text(go.transform, "Title", "UIChangeName", 0, 100);
		Text(go.transform, "Prompt", "UIEnterName", 0, 50);
		d.mTextInput = Go("NameInput", go.transform).AddComponent<tk2dUITextInput>();
		// Only the OK button's Collider2D is kept; while it is disabled, Player answers "not
		// tappable (disabled)".
		d.mOKButton = Button(go.transform, "OKButton", d, "hideChangeNameDialog", "OK", 0, -80).GetComponent<Collider2D>();
	}

	static void BuildProgress(Transform ui)
	{
		// The handler turns its own object off when it wakes: the overlay and icon it shows live beside it.
		var go = Go("ProgressHandler", ui);
		var p = go.AddComponent<ProgressHandler>();
		p.mBlackOverlay = Sprite(ui, "ProgressOverlay", "black");
		// The overlay starts fully transparent, and both it and the icon start inactive.
		p.mBlackOverlay.color = new Color(0, 0, 0, 0);
		p.mProgressIcon = Sprite(ui, "ProgressIcon", "progress icon");
		p.mBlackOverlay.gameObject.SetActive(false);
		p.mProgressIcon.gameObject.SetActive(false);
	}

	static void BuildAds(Transform ui)
	{
		var go = Go("Ads", ui);
		var a = go.AddComponent<Ads>();
		a.mTransparentMaskSprite = Sprite(go.transform, "Mask", "black");
		a.mSprite = Sprite(go.transform, "AdImage");
		a.mAdsButton = Button(go.transform, "AdsButton", a, "adsButton");
		a.mExitButton = Button(go.transform, "ExitButton", a, "exitButton", "X");
		// Only the children are hidden; the Ads root itself stays active.
		foreach (Transform child in go.transform) child.gameObject.SetActive(false);
	}

	// ---------------------------------------------------------------- prefabs loaded by path
	static GameObject ToasterPrefab()
	{
		var go = Go("Toaster");
		go.AddComponent<tk2dCameraAnchor>();
		var t = go.AddComponent<Toaster>();
		t.mTarget = Go("Target", go.transform, 0, 230).transform;
		// The hidden position is y 420, above the view's top at 300; the target sits at y 230.
		t.mHidePosition = new Vector3(0, 420, 0);
		t.mToastLayoutList = new List<global::Toaster.ToastLayout>();
		// 0: icon (achievements, challenges), 1 (ONLYTEXT): text, 2: icon with a number (upgrade levels).
		foreach (string name in new[] { "IconLayout", "TextLayout", "IconTextLayout" })
		{
			var layout = Go(name, t.mTarget);
			var l = new global::Toaster.ToastLayout { mLayoutGO = layout };
			// Every layout gets an icon at x -200, a title at y 20 and a label at y -20.
			l.mIcon = Sprite(layout.transform, "Icon", null, -200, 0);
			l.mTitle = Text(layout.transform, "Title", "", 0, 20);
			l.mLabel = Text(layout.transform, "Label", "", 0, -20);
			// Only the third layout gets a number over its icon.
			if (name == "IconTextLayout") l.mIconText = Text(l.mIcon.transform, "IconText", "");
			t.mToastLayoutList.Add(l);
		}
		return go;
	}
}
