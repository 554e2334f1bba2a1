/*
 * GameManager is a scene singleton that keeps the state of one run: distance, coins, rage,
 * difficulty level and many counters. It raises events so other components can react to rides,
 * coins, kills and the run's end. Gameplay objects call its increment and notify methods, and
 * FixedUpdate adds distance from the hero's horizontal velocity each physics step, which drives
 * distance toasts and difficulty. mEndGameTime stays infinite while a run is live and becomes
 * finite at death, which freezes the elapsed time and ends the achievement loop until a revive or
 * restart.
 */
using UnityEngine;
using System.Collections;
using DaldeTec;
using LitJson;

public class GameManager : MonoBehaviour
{
    [HideInInspector]
    public bool mDisableRageRecharge;

    /// <summary>
    /// Receives the new Movable, or null when swapRide(null) runs during restart and game over.
    /// </summary>
    public event System.Action<Movable> EvtOnRideChanged;
    public event System.Action<float> EvtOnRageChanged;
    public event System.Action<Vector2, float> EvtOnCoinCollected;
    public event System.Action<Vector2, Transform> EvtOnCoinMagnetCollected;
    /// <summary>
    /// Passes the running total after the increment, not the amount just added.
    /// </summary>
    public event System.Action<int> EvtOnEnemyKilled;
    public event System.Action<int> EvtOnDestructibleDestroyed;
    /// <summary>
    /// The bike pickup and collide events pass the caller's count straight through; nothing is
    /// counted here.
    /// </summary>
    public event System.Action<int> EvtOnBikePickup;
    public event System.Action<int> EvtOnBikeCollide;
    public event System.Action<PowerupType> EvtOnPowerupPickup;
    public event System.Action EvtOnRestart;

    public event System.Action EvtOnHeroDied;
    public event System.Action EvtOnHeroRevive;
    public event System.Action EvtOnGameOver;

    public AudioClip mMusic;
    public ChaseCamera mChaseCam;
    public Movable mHero;
    public Movable mGangLeader;
    public GameObject mFoot;
    public GameObject[] mRidePickups;
    public AudioController mAudioController;

    public bool mUseBanditGetHitAudioClip;
    public AudioClip[] mAudioClipWhenBanditGetHit;

    [HideInInspector]
    public float mRageChargeRate = 1.0f;

    /// <summary>
    /// Awake, restart and setDifficultyIncrementThreshold set CurrentLevel to max(mDebugLevel - 1,
    /// -1) before updateDifficulty, so the default -1 starts at level 0, and 3 starts at level 3.
    /// </summary>
    public int mDebugLevel = -1;
    public float mRideSpawnDistanceThreshold         = 500f;
    float   mNextToastDistance;
    /// <summary>
    /// PositiveInfinity while the run is live; notifyHeroDied sets it to the time of death.
    /// </summary>
    float   mEndGameTime                             = float.PositiveInfinity;
    /// <summary>
    /// Holds gaps between difficulty steps, not absolute distances; while empty, the first
    /// updateDifficulty reaches level 0 and sets the next step to infinity.
    /// </summary>
    float[] mDifficultyIncrementThreshold            = new float[] { };

    public float GameStartTime { get; private set; }
    /// <summary>
    /// After death the value is frozen: started at 10 and died at 70 gives 60, however much later
    /// it is read.
    /// </summary>
    public float TimeElapsedSinceGameStarted
    {
        get
        {
            if (mEndGameTime != float.PositiveInfinity)
                return mEndGameTime - GameStartTime;
            return Time.time - GameStartTime;
        }
    }
    public float DistanceTraveled { get; private set; }

    public int CoinsCollected { get; private set; }

    public float RageLevel { get; private set; }

    public int EnemiesKilled { get; private set; }
    public int DestructibleDestroyed { get; private set; }
    public int JumpsExecuted { get; private set; }
    public int PowerupPickedUp { get; private set; }
    public int BulletDeflected { get; private set; }
    public int DoubleJumpsExecuted { get; private set; }
    public int FireBarrelDestroyed { get; private set; }
    public int PillarTrapDestroyed { get; private set; }
    public int MineDestroyed { get; private set; }
    public int TrapTriggered { get; private set; }
    public int SuperExecuted { get; private set; }
    public int RevivedCount { get; private set; }
    public int GetBurnedCount { get; private set; }
    public int DieToLavaCount { get; private set; }
    public int BikeCrashedCount { get; private set; }
        
    /// <summary>
    /// Each cycle waits a second, validates active achievements, waits another second, then asks
    /// the social manager to validate only if it exists, is logged in and has finished its server
    /// check.
    /// </summary>
    IEnumerator achievementChecker()
    {
        // Stops after the hero dies, because notifyHeroDied sets mEndGameTime to a finite value;
        // resetStats starts a new loop on restart, onHeroRevive on a revive.
        while (mEndGameTime == float.PositiveInfinity)
        {
            yield return new WaitForSeconds(1.0f);
            AchievementRuleHandler.instance.validateActiveAchievments(true);

            yield return new WaitForSeconds(1.0f);
            if (Social.SocialManager.Instance != null
            && Social.SocialManager.Instance.IsLoggedIn
            && Social.SocialManager.Instance.finishedCheckedServer)
            {
                Social.SocialManager.Instance.onValidate(false);
            }
        }
    }

    /// <summary>
    /// Zeroes the stats and restarts the clock; callers set CurrentLevel, difficulty and ride spawn
    /// distance afterwards.
    /// </summary>
    void resetStats()
    {
        GameStartTime  = Time.time;

        DistanceTraveled        = 0.0f;
        CoinsCollected          = 0;
        RageLevel               = 0.0f;

        EnemiesKilled           = 0;
        DestructibleDestroyed   = 0;
        JumpsExecuted           = 0;
        PowerupPickedUp         = 0;
        BulletDeflected         = 0;
        DoubleJumpsExecuted     = 0;
        FireBarrelDestroyed     = 0;
        PillarTrapDestroyed     = 0;
        MineDestroyed           = 0;
        TrapTriggered           = 0;
        SuperExecuted           = 0;
        RevivedCount            = 0;
        GetBurnedCount          = 0;
        DieToLavaCount          = 0;
        BikeCrashedCount        = 0;

        // Must come before StartCoroutine, because the loop tests this field at once and would
        // exit if it were still finite.
        mEndGameTime = float.PositiveInfinity;

        StartCoroutine(achievementChecker());
    }

    /// <summary>
    /// A magnet pickup counts one coin, the same as coinCollected.
    /// </summary>
    public void coinMagnetCollected(Vector2 where, Transform heroTransform)
    {
        CoinsCollected++;
        if (EvtOnCoinMagnetCollected != null)
            EvtOnCoinMagnetCollected(where, heroTransform);
    }

    public void coinCollected(Vector2 where, float delay = 0.0f)
    {
        CoinsCollected++;
        if (EvtOnCoinCollected != null)
            EvtOnCoinCollected(where, delay);
    }

    public void pickupPowerup(PowerupType powerupType)
    {
        // The event fires before the counter rises, so listeners that read PowerupPickedUp see the
        // old value.
        if (EvtOnPowerupPickup != null)
            EvtOnPowerupPickup(powerupType);

        PowerupPickedUp++;
    }

    public void deflectBullet()
    {
        BulletDeflected++;
    }

    public void increaseDoubleJumpCounter()
    {
        DoubleJumpsExecuted++;
    }

    public void destroyFireBarrel()
    {
        FireBarrelDestroyed++;
    }

    public void destroyPillarTrap()
    {
        PillarTrapDestroyed++;
    }

    public void destroyMine()
    {
        MineDestroyed++;
    }

    public void triggerTrap()
    {
        TrapTriggered++;
    }

    public void executeSuper()
    {
        SuperExecuted++;
    }

    public void onRevive()
    {
        RevivedCount++;
    }

    public void onGetBurned()
    {
        GetBurnedCount++;
    }

    public void onDieToLava()
    {
        DieToLavaCount++;
    }

    public void onBikeCrashed()
    {
        BikeCrashedCount++;
    }

    public void onBikePickup(int count)
    {
        if (EvtOnBikePickup != null)
            EvtOnBikePickup(count);
    }

    public void onBikeCollide(int count)
    {
        if (EvtOnBikeCollide != null)
            EvtOnBikeCollide(count);
    }

    public void resetRageChargeRate()
    {
        mRageChargeRate = 1.0f;
    }
    /// <summary>
    /// Ignored until a ride has been set. The result is clamped to 0..1: RageLevel 0.9 plus 0.2 at
    /// rate 1 gives 1.0, and further calls at full rage raise no event because the value no longer
    /// changes.
    /// </summary>
    public void increaseRage(float value)
    {
        if (!GameStarted)
            return;

        if (mDisableRageRecharge)
            return;

        float oldValue = RageLevel;
        RageLevel = Mathf.Clamp01(oldValue + value * mRageChargeRate);
        if (RageLevel != oldValue
        && EvtOnRageChanged != null)
        {
            EvtOnRageChanged(RageLevel);
        }
    }

    public void resetRage()
    {
        // Unlike increaseRage, this is not gated by GameStarted, and it fires the event only when
        // there was rage to clear.
        if (RageLevel != 0.0f)
        {
            RageLevel = 0.0f;
            if (EvtOnRageChanged != null)
                EvtOnRageChanged(0.0f);
        }
    }

    public void incrementEnemiesKilledCounter()
    {
        // Kills are not counted, and the event does not fire, before a ride is set.
        if (!GameStarted)
            return;

        EnemiesKilled++;
        if (EvtOnEnemyKilled != null)
            EvtOnEnemyKilled(EnemiesKilled);
    }

    public void incrementDestructibleDestroyedCounter()
    {
        if (!GameStarted)
            return;

        DestructibleDestroyed++;
        if (EvtOnDestructibleDestroyed != null)
            EvtOnDestructibleDestroyed(DestructibleDestroyed);
    }

    public void incrementJumpCounter()
    {
        JumpsExecuted++;
    }

    /// <summary>
    /// Set by the first instance's Awake; later copies destroy their own GameObject.
    /// </summary>
    public static GameManager instance { get; private set; }
    public int CurrentLevel             { get; private set; }
    public float NextDifficultyIncrement{ get; private set; }
    public float NextRideSpawnDistance  { get; private set; }
    /// <summary>
    /// True only while the hero is of foot type and has passed the next spawn distance.
    /// </summary>
    public bool CanSpawnRide            { get { return mHero.mType == Movable.Type.Foot && DistanceTraveled >= NextRideSpawnDistance; } }
    public bool GameStarted             { get; private set; }
    /// <summary>
    /// True from restart until death, even before a ride is given.
    /// </summary>
    public bool GameStartedOrInIntro    { get { return mEndGameTime == float.PositiveInfinity; } }
    
    public GameObject getRandomRidePickupPrefab()
    {
        // The next spawn distance moves forward before the null check, so a null result still
        // delays the next spawn: distance 620 with threshold 500 gives 1120.
        NextRideSpawnDistance = DistanceTraveled + mRideSpawnDistanceThreshold;

        if (mRidePickups == null)
            return null;

        return mRidePickups[Random.Range(0, mRidePickups.Length)];
    }

    /// <summary>
    /// GameStarted follows whether a ride was given; with null, rage and kill counting stop, and
    /// FixedUpdate stops adding distance because mHero is null.
    /// </summary>
    public void swapRide(Movable newRide)
    {
        GameStarted = newRide != null;

        mHero = newRide;
        mChaseCam.mTarget = newRide != null
            ? newRide.transform
            : null;

        if (EvtOnRideChanged != null)
            EvtOnRideChanged(newRide);
    }

    /// <summary>
    /// Replaces the ride with a pooled foot character placed at ejectPoint in the platform
    /// manager's local space. It keeps the horizontal velocity and drops the vertical one, so (12,
    /// -5) becomes (12, 0), then it jumps and pushes the next ride spawn back. GameStarted is left
    /// unchanged.
    /// </summary>
    public void resetRide(Vector2 ejectPoint)
    {
        ObjectPool objectPool = ObjectPool.instance;
        GameObject newFootGO = objectPool.GetObjectForType(mFoot, PlatformManager.instance._Transform, false);

        Vector2 oldVelocity = mHero.Velocity;
        oldVelocity.y       = 0.0f;
        mHero               = newFootGO.GetComponent<Movable>();
        mHero._RigidBody.velocity = oldVelocity;

        Transform newFootTransform = newFootGO.transform;
        mChaseCam.mTarget    = newFootTransform;

        newFootTransform.localPosition = ejectPoint;

        BehaviorJump jump = newFootGO.GetComponent<BehaviorJump>();
        if (jump != null)
            jump.jump(false);

        NextRideSpawnDistance = DistanceTraveled + mRideSpawnDistanceThreshold;

        if (EvtOnRideChanged != null)
            EvtOnRideChanged(mHero);
    }

    public void restart()
    {
        // mIsEnabled stops a second restart or quit from running while one is already in progress.
        if (!mIsEnabled)
            return;

        mIsEnabled = false;

        mAudioController.PlayButtonSFX();

        swapRide(null);
        mGangLeader = null;

        // The camera is detached first so the child pooling loop does not take it.
        mChaseCam.transform.parent = null;

        Transform myTransform  = transform;
        int       childCount   = myTransform.childCount;
        // Counting down keeps the remaining indices valid if pooling takes a child out of this
        // transform.
        while (childCount-- > 0)
        {
            Transform child = myTransform.GetChild(childCount);
            ObjectPool.instance.PoolObject(child.gameObject, true);
        }

        mChaseCam.transform.parent = myTransform;

        resetStats();
        CurrentLevel = Mathf.Max(mDebugLevel - 1, -1);
        NextDifficultyIncrement = 0;
        updateDifficulty();

        // The first ride can spawn once the hero has covered one full threshold from the start.
        NextRideSpawnDistance = mRideSpawnDistanceThreshold;

        PowerupSettings.instance.initialize();

        if (EvtOnRestart != null)
        {
            EvtOnRestart();
        }

        BGMusicManager.instance.play(mMusic);

        mNextToastDistance = mDistanceToastThreshold;
        
        mIsEnabled         = true;
    }

    public void onHeroRevive()
    {
        onRevive();
        // Shifts the start by the time spent dead, so it is not counted: started 10, died 70 and
        // revived 85 gives a start of 25, so elapsed time at 85 is still 60.
        GameStartTime += Time.time - mEndGameTime;
        mEndGameTime = float.PositiveInfinity;
        // mEndGameTime is cleared first so that the new loop does not exit at once.
        StartCoroutine(achievementChecker());
        
        if (EvtOnHeroRevive != null)
        {
            EvtOnHeroRevive();
        }
    }

    /// <summary>
    /// With {100, 200} at distance 0, the level goes to 0 with the next step at 100, then to 1 at
    /// 100 with the next step at 300, then to 2 at 300, where the array runs out and the next step
    /// becomes infinite.
    /// </summary>
    public void setDifficultyIncrementThreshold(float[] difficultyIncrementThreshold)
    {
        mDifficultyIncrementThreshold   = difficultyIncrementThreshold;
        CurrentLevel                    = Mathf.Max(mDebugLevel - 1, -1);
        NextDifficultyIncrement         = 0;
        updateDifficulty();
    }

    public void setBGM(AudioClip bgm)
    {
        mMusic = bgm;
        BGMusicManager.instance.play(mMusic);
    }

    bool mIsEnabled = true;

    public void quit()
    {
        if (!mIsEnabled)
            return;

        mIsEnabled = false;

        mAudioController.PlayButtonSFX();

        // Children are destroyed, not pooled, only once the main menu load calls back.
        LoadingScreen.loadLevel("main_menu", delegate()
        {
            Transform myTransform = transform;
            int       childCount  = myTransform.childCount;
            while (childCount-- > 0)
            {
                Transform child = myTransform.GetChild(childCount);
                Destroy(child.gameObject);
            }
        });
    }

    public void notifyHeroDied()
    {
        // Freezes the run clock and ends the achievement loop until a revive; stats stay readable
        // until the next restart.
        mEndGameTime = Time.time;

        if (EvtOnHeroDied != null)
            EvtOnHeroDied();
    }

    public void notifyGameOver()
    {
        // The run and its coins are recorded before the ride is cleared; the counters stay as they
        // are until the next restart.
        GlobalStats.instance.addRun(this);
        PlayerManager.instance.addCoin(CoinsCollected);
        AchievementRuleHandler.instance.validateActiveAchievments(false);
        if (Social.SocialManager.Instance != null && Social.SocialManager.Instance.IsLoggedIn && Social.SocialManager.Instance.finishedCheckedServer)
            Social.SocialManager.Instance.onValidate(true);

        swapRide(null);
        mGangLeader = null;

        // As in restart, the camera is detached so the pooling loop leaves it alone, then
        // reattached.
        mChaseCam.transform.parent = null;

        Transform myTransform  = transform;
        int       childCount   = myTransform.childCount;
        while (childCount-- > 0)
        {
            Transform child = myTransform.GetChild(childCount);
            ObjectPool.instance.PoolObject(child.gameObject, true);
        }

        mChaseCam.transform.parent = myTransform;

        AdsManager.instance.onGameOver();
        AdsManager.instance.showGameOverAds();
        if (EvtOnGameOver != null)
            EvtOnGameOver();
    }

    /// <summary>
    /// Advances at most one level per call; FixedUpdate calls it every step, so a large jump in
    /// distance is caught up one level per step.
    /// </summary>
    void updateDifficulty()
    {
        if (DistanceTraveled < NextDifficultyIncrement)
            return;
        
        if (mDifficultyIncrementThreshold.Length <= ++CurrentLevel)
            NextDifficultyIncrement = float.PositiveInfinity;
        else
            NextDifficultyIncrement += mDifficultyIncrementThreshold[CurrentLevel];
    }

    void Awake() 
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Volume is set globally from the saved sound setting: full or muted.
        AudioListener.volume = GlobalSettings.instance.mSound ? 1.0f : 0.0f;

        if (GoogleAnalytics.Instance != null)
        {
            GoogleAnalytics.Instance.trackScreenView("Game", true);
        }
        
        // The character is chosen by appending the saved selection to the resource name; its
        // HeroInfo supplies the foot prefab, ride pickups and hit audio settings.
        GameObject selectedCharacterPrefab = Resources.Load<GameObject>("heroinfo_" + GlobalSettings.instance.mCharacterSelected);
        HeroInfo   selectedCharacterInfo   = selectedCharacterPrefab.GetComponent<HeroInfo>();

        mFoot                       = selectedCharacterInfo.mFoot;
        mRidePickups                = selectedCharacterInfo.mRidePickups;
        mUseBanditGetHitAudioClip   = selectedCharacterInfo.mUseBanditGetHitAudioClip;
        mAudioClipWhenBanditGetHit  = selectedCharacterInfo.mAudioClipWhenBanditGetHit;
        
        resetStats();
        CurrentLevel = Mathf.Max(mDebugLevel - 1, -1);
        // NextDifficultyIncrement is not set here, so the first step relies on its default of 0.
        updateDifficulty();
        NextRideSpawnDistance = mRideSpawnDistanceThreshold;
        mNextToastDistance    = mDistanceToastThreshold;
        PowerupSettings.instance.initialize();
        mIsEnabled            = true;
    }

    void Update()
    {
        // A debug key shows a sample achievement toast.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Debug.Log("TOAST!");
            Toaster.toast(new AchievementData
            {
                mIconName = "Achievement1_Pahlawan Muda",
                mTitle = "A Warrior is Born"
            });
        }
    }

    void FixedUpdate() 
    {
        if (mHero == null)
            return;

        // Time.deltaTime returns the fixed step inside FixedUpdate: velocity 10 with a 0.02 step
        // adds 0.2, and negative x velocity lowers the distance.
        DistanceTraveled += mHero._RigidBody.velocity.x * Time.deltaTime;
        if (DistanceTraveled >= mNextToastDistance)
        {
            // At most one toast per step; if more than one threshold is crossed at once, later
            // steps catch up one at a time.
            toastDistance(mNextToastDistance);

            mNextToastDistance += mDistanceToastThreshold;
        }

        updateDifficulty();
    }

    //=========================================================================================
    //
    // RewardToast
    //

    public float mDistanceToastThreshold = 50;

    void toastDistance(float distance)
    {
        Toaster.ToastData toast = new Toaster.ToastData();

        // The localized template receives the threshold that was crossed, such as 150, not the
        // exact distance traveled.
        string title    = string.Format(LanguageManager.Instance.GetTextValue("ToastDistance"), distance);
        string spriteName    = "Persistant Jogger";
        string desc     = string.Empty;
        
        toast.mToastLayout = Toaster.ToastLayout.ONLYTEXT;
        toast.mTitle       = title;
        toast.mSpriteName  = spriteName;
        toast.mDesc        = desc;

        Toaster.toast(toast);
    }
}
