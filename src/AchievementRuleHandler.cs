using System;
using System.Collections.Generic;
using Social;
using Social.Achievement;
using UnityEngine;
/// <summary>
/// Achievement rule handler.
/// </summary>
public class AchievementRuleHandler
{
	#region Static Members
	
	/// <summary>
	/// Single shared handler, rebuilt by the instance getter whenever the social manager changes.
	/// </summary>
	private static AchievementRuleHandler sAchievementRuleHandler;
	
	#endregion

	/// <summary>
	/// The social manager the rules and the logout listener were set up with (null if none existed yet).
	/// </summary>
	private SocialManager mSocialManager;

	#region Constructor 
	
	///	<summary>
	///	Initializes a new instance of the <see cref="AchievementRuleHandler"/> class.
	/// Initialize all the achievement rules
	/// </summary>
	private AchievementRuleHandler()
	{
		// Stored even when null, so the getter can notice a manager appearing later and rebuild
		// the handler.
		mSocialManager = SocialManager.Instance;

        // Initialize rules.
        if (SocialManager.Instance != null)
        {
            // Without a manager there is nothing to build rules from, so the handler stays empty
            // with no logout listener until the getter replaces it.
            initializeRule();
        }

		if (SocialManager.Instance == null)
			return;
		
		// A logout empties the active rules and clears mInitialized, so the next validation
		// rebuilds them from the achievement manager.
		SocialManager.Instance.EvtFBLogout += onFBLogout;
		
		// Returns false while achievements are not synced; validateActiveAchievments then retries
		// on each call until it succeeds.
		initialize();
	}

    #endregion

    #region Getters

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static AchievementRuleHandler instance
	{
		get 
		{
			// Built again when the social manager is not the one it was built with, e.g. none existed yet.
			if (sAchievementRuleHandler == null || sAchievementRuleHandler.mSocialManager != SocialManager.Instance) {
				// The old handler is dropped and every rule is built again from the current
				// manager's list.
				sAchievementRuleHandler = new AchievementRuleHandler ();
			}
			return sAchievementRuleHandler; 
		}
	}

	/// <summary>
	/// Initializes the rule.
	/// </summary>
	private  void initializeRule()
	{
		// Local achievements.
		foreach(AchievementData achData in SocialManager.Instance.AchievementList)
		{
			// Ignored achievements get no rule, so a lookup in mAllRules by their id throws
			// KeyNotFoundException.
			if(!achData.mIgnoreCheck)
			{
				addRule(new Rule(achData));
			}
		}
	}

    /// <summary>
    /// Resets the achievement rules so config changes can be reloaded
    /// </summary>
    public void resetAchievementRules()
    {
        // Cleared first because addRule uses Dictionary.Add, which throws on an id that is already
        // present.
        mAllRules.Clear();
        mActiveRules.Clear();
        mInitialized = false;

        // Reinitialize rules.
        initializeRule();
        // If achievements are not synced, this leaves mInitialized false and validation retries
        // later.
        initialize();
    }

    #endregion

    #region Invoke methods

    Dictionary<string, Rule> mAllRules = new Dictionary<string, Rule>();

	/// <summary>
	/// Adds the rule.
	/// </summary>
	/// <param name='rule'>
	/// Rule.
	/// </param>
	private void addRule(Rule rule)
	{
		// Throws ArgumentException when two achievements share an id.
		mAllRules.Add(rule.AchievementID, rule);
	}

    /// <summary>
    /// Raises the FB logout event.
    /// </summary>
    private void onFBLogout()
    {
        // mAllRules is kept; only the active set depends on the logged-in account.
        mInitialized = false;
        mActiveRules.Clear();
    }

    #endregion

    #region Rule class

    /// <summary>
    /// Rule class.
    /// </summary>
    private class Rule 
	{
		/// <summary>
		/// The m validate callback.
		/// </summary>
		private Func<bool> mValidateCallback;

		/// <summary>
		/// The m get current value callback.
		/// </summary>
		private Func<float> mCurrentValueCallback = () => {
            return 0.0f;
		};
		
		/// <summary>
		/// The m achievement data.
		/// </summary>
		public AchievementData mAchievementData;

		/// <summary>
		/// The m show progress bar.
		/// </summary>
		public bool mShowProgressBar;	

		/// <summary>
		/// The target value.
		/// </summary>
		private float mTargetValue = 0.0f;

		#region Constructors
		#region AchievementRuleHandler.Rule
	
		///	<summary>
		///	Initializes a new instance of the <see cref="AchievementRuleHandler.Rule"/> class.
		///	</summary>
		///	<param name='id'>
		///	Identifier.
		///	</param>
		///	<param name='isGlobalRule'>
		///	Is global rule.
		///	</param>
		///	<param name='validateFunc'>
		///	Validate func.
		///	</param>
		///	<param name='getCurrentValueFunc'>
		///	Get current value func.
		///	</param>
		///	<param name='showProgressBar'>
		///	Show progress bar.
		///	</param>
		///	<param name='targetValue'>
		///	Target value.
		///	</param>
		public Rule(string id, 
		            bool isGlobalRule,
		            Func<bool> validateFunc, 
		            bool showProgressBar = false, 
		            float targetValue = 0,
		            Func<float> getCurrentValueFunc = null)
		{
			AchievementID = id;
			IsGlobalRule = isGlobalRule;
			mValidateCallback = validateFunc;
			mShowProgressBar = showProgressBar;
			mTargetValue = targetValue;
			
			// A null callback keeps the default, which always reports 0.
			if(getCurrentValueFunc != null)
				mCurrentValueCallback = getCurrentValueFunc;		
		}
		
		#endregion
		#region AchievementRuleHandler.Rule
	
		///	<summary>
		///	Initializes a new instance of the <see cref="AchievementRuleHandler.Rule"/> class.
		///	</summary>
		///	<param name='achievementData'>
		///	Achievement data.
		///	</param>
		public Rule(AchievementData achievementData)
		{
			// Current count callback.
			mCurrentValueCallback = () => {
				// Stays 0 for the unlock rule types, which the switch gives no value callback.
				return 0;
			};
			
			// Base data
			AchievementID = achievementData.mId;	
			// Per-session rules are the local ones that validateActiveAchievments(true) still
			// checks.
			IsGlobalRule = !achievementData.mPerSession;
			
			// Per-session rules show no progress bar and pass once the current value reaches the
			// target.
			if(!IsGlobalRule)
			{
				this.mShowProgressBar = false;
				mTargetValue = Convert.ToSingle(achievementData.mTargetValue);
    			// The lambda reads mCurrentValueCallback when it runs, so it uses the callback the
    			// switch below assigns.
    			mValidateCallback = () => { return mCurrentValueCallback() >= mTargetValue; };
			}
	        else if (achievementData.mRuleType == AchievementData.RuleType.CharacterUnlocked
		        || achievementData.mRuleType == AchievementData.RuleType.LevelUnlocked)
	        {
		        // Unlock rules keep a target of 0; their validation is set in the switch.
		        this.mShowProgressBar = false;
	        }
	        else
	        {
		        // Global counting rules show progress against a numeric target.
		        this.mShowProgressBar = true;
		        mTargetValue = Convert.ToSingle(achievementData.mTargetValue);
		        mValidateCallback = () => { return mCurrentValueCallback() >= mTargetValue; };
	        }
			
			// Specific behaviour
			switch (achievementData.mRuleType)
			{								
				// Global rules read lifetime totals from GlobalStats. Per-session rules read the
				// running GameManager counts and report 0 while no GameManager exists. A counting
				// type not listed keeps the zero callback, so it passes only when its target is 0
				// or less.
				case AchievementData.RuleType.CoinCollected:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalCoinsCollected; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.CoinsCollected; });
				}
				break;
				
				case AchievementData.RuleType.DistanceTravelled:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalDistanceTraveled; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0.0f : GameManager.instance.DistanceTraveled; });
				}
				break;
				
				case AchievementData.RuleType.EnemiesKilled:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalEnemiesKilled; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.EnemiesKilled; });
				}
				break;
				
				case AchievementData.RuleType.DestructibleDestroyed:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalDestructiblesDestroyed; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.DestructibleDestroyed; });
				}
				break;
				case AchievementData.RuleType.CharacterUnlocked:
	            {
                    // Here mTargetValue is used as a character name. A name CharacterStats does
                    // not know counts as locked, so the rule never passes.
                    mValidateCallback = () => { return !CharacterStats.instance.isCharacterLocked(achievementData.mTargetValue); };
	            }
	            break;
	            case AchievementData.RuleType.LevelUnlocked:
	            {
		            // Here mTargetValue is used as a level name.
		            mValidateCallback = () => { return !LevelStats.instance.isLevelLocked(achievementData.mTargetValue); };
	            }
	            break;
				case AchievementData.RuleType.JumpCount:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalJump; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.JumpsExecuted; });
				}
				break;
				case AchievementData.RuleType.SuperExecuted:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalSuperExecuted; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.SuperExecuted; });
				}
				break;
				case AchievementData.RuleType.BarrelDestroyed:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalFireBarrelDestroyed; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.FireBarrelDestroyed; });
				}
				break;
				case AchievementData.RuleType.PillarDestroyed:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalPillarTrapDestroyed; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.PillarTrapDestroyed; });
				}
				break;
				case AchievementData.RuleType.TrapTriggered:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalTrapTriggered; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.TrapTriggered; });
				}
				break;
				case AchievementData.RuleType.PowerupActivated:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalPowerupPickedUp; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.PowerupPickedUp; });
				}
				break;
				case AchievementData.RuleType.Revive:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalRevive; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.RevivedCount; });
				}
				break;
				case AchievementData.RuleType.GetBurned:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalGetBurned; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.GetBurnedCount; });
				}
				break;
				case AchievementData.RuleType.DieToLava:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalDieToLava; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.DieToLavaCount; });
				}
				break;
				case AchievementData.RuleType.BikeCrashed:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalBikeCrashed; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.BikeCrashedCount; });
				}
				break;
				case AchievementData.RuleType.DoubleJumpCount:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalDoubleJump; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.DoubleJumpsExecuted; });
				}
				break;
				case AchievementData.RuleType.BulletDeflected:
				{
					if (!achievementData.mPerSession)
						mCurrentValueCallback = () => { return GlobalStats.instance.mTotalBulletDeflected; };
					else
						mCurrentValueCallback = (() => { return GameManager.instance == null ? 0 : GameManager.instance.BulletDeflected; });
				}
				break;
			}
		}

		#endregion
		#endregion

		#region Getters

		/// <summary>
		/// Gets a value indicating whether this <see cref="AchievementRuleHandler.Rule"/> is global rule.
		/// </summary>
		/// <value>
		/// <c>true</c> if is global rule; otherwise, <c>false</c>.
		/// </value>
		public bool IsGlobalRule { get; private set; }

		/// <summary>
		/// Gets the achievement I.
		/// </summary>
		/// <value>
		/// The achievement I.
		/// </value>
		public string AchievementID { get; private set; }

		#endregion

		/// <summary>
		/// Validate this instance.
		/// </summary>
		public bool validate()
		{
			return mValidateCallback();
		}

		/// <summary>
		/// Gets the current progress.
		/// </summary>
		/// <returns>
		/// The current progress.
		/// </returns>
		public float getCurrentProgress()
		{
			// For example, 30 of a 120 target gives 0.25, and 150 gives 1.
			return Mathf.Clamp01(mCurrentValueCallback() / mTargetValue);
		}

		/// <summary>
		/// Gets the current value.
		/// </summary>
		/// <returns>
		/// The current value.
		/// </returns>
		public float getCurrentValue()
		{
			// Capped at the target, so 150 against 120 reports 120.
			return Mathf.Min(mCurrentValueCallback(), mTargetValue);
		}

		/// <summary>
		/// Gets the target value.
		/// </summary>
		/// <returns>
		/// The target value.
		/// </returns>
		public float getTargetValue()
		{
			return mTargetValue;
		}
	}

    #endregion

    /// <summary>
    /// Whether the active rules have been set up.
    /// </summary>
    private bool mInitialized = false;

	/// <summary>
	/// The m active rules.
	/// </summary>
	private List<Rule> mActiveRules = new List<Rule>();

    private bool initialize()
    {
        // mInitialized is left false so a later call can retry after the sync.
        if (!SocialManager.Instance.AchievementManager.AchievementSynced)
            return false;

        List<AchievementData> achList = SocialManager.Instance.AchievementManager.AchievementList;

        foreach (AchievementData achData in achList)
        {
            // Each remaining id must have a rule in mAllRules, or the lookup below throws
            // KeyNotFoundException.
            if (achData.mEarned == true || achData.mIgnoreCheck == true)
                continue;

	        var rule = mAllRules[achData.mId];
	        // The synced data is attached here because the toast and the analytics event read it.
	        rule.mAchievementData = achData;
            // Appends without clearing. Every path that clears mInitialized also empties
            // mActiveRules first, so no rule is listed twice.
            mActiveRules.Add(rule);
        }

        mInitialized = true;

        return true;
    }

    /// <summary>
    /// Validates the active achievements list
    /// </summary>
    public void validateActiveAchievments(bool localRulesOnly)
	{
        if (SocialManager.Instance == null) return;

        // Active rules are built lazily, on the first call after achievements are synced.
        if (!mInitialized && !initialize())
            return;

		AchievementManager achMgr = SocialManager.Instance.AchievementManager;
		bool isAchieved = false;

		int activeRuleCount = mActiveRules.Count;
		
		// i only advances on a skip or a failure. After a removal, whatever now sits at i is
		// checked, and activeRuleCount shrinks with the list.
		for(int i = 0; i < activeRuleCount;)
		{			
			Rule activeRule = mActiveRules[i];
			
			// Global rules stay active for a later full pass.
			if(localRulesOnly && activeRule.IsGlobalRule)
			{
				++i;
				continue;
			}
			
			// If the rule is satisfied, add to achievement.
			if(activeRule.validate())
			{
				// Submit.
				achMgr.EarnAchievement(activeRule.AchievementID);
				// Facebook submission happens once per call, and only if something was earned.
				isAchieved = true;
				
				// Toaster.
				Toaster.toast(activeRule.mAchievementData);
				
				// Log to GA as an custom event
				DaldeTec.GoogleAnalytics.Instance.trackEvent("Achievements", activeRule.mAchievementData.mTitle, string.Empty, -1, true);
				
				// Remove from the list of active achievements.
				CollectionHelper.FastRemove(mActiveRules, i);
				activeRuleCount--;
			}
			else
			{
				++i;
			}
		}
		
		if(!isAchieved)
			return;
		
		// Submit achievements to FB.
		achMgr.submitPendingAchievementsToFB();
	}

    /// <summary>
    /// These lookups throw KeyNotFoundException for ignored or unknown ids, which have no rule.
    /// </summary>
    public bool isAchievementShowProgressBar(string achievementID)
    {
        return mAllRules[achievementID].mShowProgressBar;
    }

    public float getAchievementProgress(string achievementID)
    {
        return mAllRules[achievementID].getCurrentProgress();
    }
 
    public float getCurrentValue(string achievementID)
    {
        return mAllRules[achievementID].getCurrentValue();
    }
    
    public float getTargetValue(string achievementID)
    {
        return mAllRules[achievementID].getTargetValue();
    }
}
