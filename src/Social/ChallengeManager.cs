/*
 * Tracks one daily challenge and a set of weekly challenges, with their progress and a five-day
 * daily streak, persisted as one Hashtable under "Challenge" in SecuredPlayerPrefs. The
 * constructor loads the saved state and hooks server checks to the EvtFBLogin and
 * FBSessionFoundCallback events. A check fetches definitions through ChallengesQuery, and
 * checkDateImp then uses server time to roll the daily challenge at 06:00 and the weekly set on a
 * new week before updateChallengeData rebuilds the lists. onValidate applies one run's GameManager
 * statistics to the active challenges and grants rewards on completion. All coroutines run on
 * SocialManager.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SELDELOR;

namespace Social
{
    namespace Challenge
    {
        public class ChallengeManager
        {
            const string SAVE_KEY = "Challenge";

            private class DailyChallengeData
            {
                /// <summary>
                /// Set 100 days back so a fresh state never falls in the previous daily period, and
                /// the first refresh resets the streak to 0.
                /// </summary>
                public DateTime mLastCompleteTime = DateTime.Now.AddDays(-100);
                /// <summary>
                /// Definitions are filled from the server on each check and are not written by
                /// toHashtable, so after load they are null until _checkServer succeeds.
                /// </summary>
                public DailyChallenges mChallenges;
                public int mIndex = 0;
                /// <summary>
                /// Streak position from 0 to 4, advanced modulo 5 by checkDateImp; the reward day
                /// used is mDay + 1.
                /// </summary>
                public int mDay = 0;

                public DailyChallengeData()
                {
                }

                /// <summary>
                /// Unknown keys are ignored and missing ones keep their defaults. Convert.ToInt32
                /// accepts the int written by toHashtable or a double if the value comes back as a
                /// JSON number, rounding the double.
                /// </summary>
                public DailyChallengeData( Hashtable hashtable )
                {
                    mLastCompleteTime = DateTime.Now.AddDays(-100);
                    foreach( string key in hashtable.Keys )
                    {
                        switch( key )
                        {
                        case "index": 
                            mIndex = Convert.ToInt32( hashtable[ key ] );
                            break;
                        case "lastCompleteTime":
                            // Parsed with the current culture, matching the ToString in
                            // toHashtable; a parse failure propagates to load, which then resets
                            // all state.
                            mLastCompleteTime = DateTime.Parse( (string)hashtable[ key ] );
                            break;
                        case "day":
                            mDay = Convert.ToInt32( hashtable[ key ] );
                            break;
                        }
                    }
                }

                public Hashtable toHashtable()
                {
                    Hashtable hashtable = new Hashtable();
                    hashtable[ "index" ] = mIndex;
                    hashtable[ "lastCompleteTime" ] = mLastCompleteTime.ToString();
                    hashtable[ "day"] = mDay;
                    return hashtable;
                }
            }

            private class WeeklyChallengeData
            {
                /// <summary>
                /// -1 never equals a week number, so the first daily refresh also refreshes the
                /// weekly set.
                /// </summary>
                public int mLastRefreshWeek = -1;
                public WeeklyChallenges mChallenges;
                public int mIndex = 0;

                public WeeklyChallengeData()
                {
                }

                public WeeklyChallengeData( Hashtable hashtable )
                {
                    foreach( string key in hashtable.Keys )
                    {
                        switch( key )
                        {
                        case "index": 
                            mIndex = Convert.ToInt32(hashtable[ key ] );
                            break;
                        case "lastRefreshWeek":
                            mLastRefreshWeek = Convert.ToInt32( hashtable[ key ] );
                            break;
                        }
                    }
                }

                public Hashtable toHashtable()
                {
                    Hashtable hashtable = new Hashtable();
                    hashtable[ "index" ] = mIndex;
                    hashtable[ "lastRefreshWeek" ] = mLastRefreshWeek;
                    return hashtable;
                }
            }

            /// <summary>
            /// Set once both server fetches succeed; from then on _checkServer returns at once for
            /// the life of this instance.
            /// </summary>
            public bool mCheckedServer;
            public bool mIsCheckingServer;
            bool mIsUpdatingChallenge;
            /// <summary>
            /// Set ten years back so the first checkDateImp sees a 06:00 boundary already crossed.
            /// </summary>
            DateTime mLastUpdateTime = DateTime.Now.AddYears(-10);
            private DailyChallengeData mDailyData = new DailyChallengeData();
            private WeeklyChallengeData mWeeklyData = new WeeklyChallengeData();

            public List<ChallengeData> mDailyList = new List<ChallengeData>();
            public List<ChallengeData> mWeeklyList = new List<ChallengeData>();

            /// <summary>
            /// mAllList holds the daily entries followed by the weekly ones; mActiveList is its
            /// incomplete subset, rebuilt by setupChallenge.
            /// </summary>
            public List<ChallengeData> mAllList = new List<ChallengeData>();
            public List<ChallengeData> mActiveList = new List<ChallengeData>();

            /// <summary>
            /// Inputs to getDailyRewardForDay: base coins per streak day, a multiplier, and the gem
            /// amount for the fifth day.
            /// </summary>
            public int mBaseDailyChallengeReward = 250;
            public float mDailyChallengeRewardRate = 1f;
            public int mGemRewardForDay5 = 3;

            /// <summary>
            /// SocialManager.Instance must already exist; each of the two events starts a server
            /// check.
            /// </summary>
            public ChallengeManager()
            {
                initialize();

                SocialManager.Instance.EvtFBLogin += checkServer;
                SocialManager.Instance.FBSessionFoundCallback += checkServer;
            }

            public int day
            {
                get
                {
                    return mDailyData.mDay;
                }
            }

            public bool isUpdatingChallenge
            {
                get
                {
                    return mIsUpdatingChallenge;
                }
            }

            void initialize()
            {
                load();
            }

            void load()
            {
                // With no saved state, the defaults are written so that later loads find the key,
                // and the lists stay empty.
                if( !SecuredPlayerPrefs.hasKey( SAVE_KEY ) )
                {
                    save();
                    return;
                }

                Hashtable hashtable = SecuredPlayerPrefs.getHashtable( SAVE_KEY, null );
            
                ArrayList dailyArrayList = null;
                ArrayList weeklyArrayList = null;
                mLastUpdateTime = DateTime.Now.AddYears(-10);

                // Any cast or parse error while reading the keys resets all state to defaults and
                // overwrites the save; the list entries are converted after the try, so their
                // errors are not caught here.
                try
                {
                    foreach( string key in hashtable.Keys )
                    {
                        switch( key )
                        {
                        case "daily":
                            dailyArrayList = hashtable[ "daily" ] as ArrayList;
                            break;
                        case "weekly":
                            weeklyArrayList = hashtable[ "weekly" ] as ArrayList;
                            break;
                        case "lastUpdateTime":
                            mLastUpdateTime = DateTime.Parse( (string)hashtable[ key ] );
                            break;
                        case "dailyData":
                            mDailyData = new DailyChallengeData( (Hashtable)hashtable[ key ] );
                            break;
                        case "weeklyData":
                            mWeeklyData = new WeeklyChallengeData( (Hashtable)hashtable[ key ] );
                            break;
                        }
                    }
                }
                catch( Exception e )
                {
                    Debug.Log( e.Message );
                    mLastUpdateTime = DateTime.Now.AddYears(-10);
                    mDailyData = new DailyChallengeData();
                    mWeeklyData = new WeeklyChallengeData();
                    save();
                    return;
                }

                // A missing list keeps the current, initially empty, one.
                if( dailyArrayList != null )
                {
                    mDailyList = convertArrayListToChallengeDataList( dailyArrayList );
                }

                if( weeklyArrayList != null )
                {
                    mWeeklyList = convertArrayListToChallengeDataList( weeklyArrayList );
                }

                mAllList.Clear();

                foreach( ChallengeData data in mDailyList )
                {
                    mAllList.Add( data );
                }
                foreach( ChallengeData data in mWeeklyList )
                {
                    mAllList.Add( data );
                }

                // The active list is rebuilt from saved progress, so challenges completed earlier
                // stay out of it.
                setupChallenge();
            }

            /// <summary>
            /// Stores the lists with their progress, the index, day and week counters, and the last
            /// refresh time; definitions fetched from the server are not part of it.
            /// </summary>
            void save()
            {
                Hashtable saveData = new Hashtable();
                saveData[ "daily" ] = convertChallengeDataListToArrayList( mDailyList );
                saveData[ "weekly" ] = convertChallengeDataListToArrayList( mWeeklyList );
                saveData[ "dailyData" ] = mDailyData.toHashtable();
                saveData[ "weeklyData" ] = mWeeklyData.toHashtable();
                saveData[ "lastUpdateTime" ] = mLastUpdateTime.ToString();

                SecuredPlayerPrefs.setHashtable( SAVE_KEY, saveData );
                SecuredPlayerPrefs.save();
            }

            ArrayList convertChallengeDataListToArrayList( List<ChallengeData> challengeDataList )
            {
                ArrayList arrayList = new ArrayList();

                foreach( ChallengeData data in challengeDataList )
                {
                    arrayList.Add( data.toHashtable() );
                }

                return arrayList;
            }

            List<ChallengeData> convertArrayListToChallengeDataList( ArrayList arrayList )
            {
                List<ChallengeData> challengeDataList = new List<ChallengeData>();

                foreach( object obj in arrayList )
                {
                    Hashtable hashtable = (Hashtable)obj;
                    ChallengeData data = new ChallengeData( hashtable );
                    challengeDataList.Add( data );
                }

                return challengeDataList;
            }

            #region refresh & check server

            void checkServer()
            {
                SocialManager.Instance.StartCoroutine( updateChallenge() );
            }

            /// <summary>
            /// Wraps _checkServer so that isUpdatingChallenge is true while a check runs.
            /// </summary>
            public IEnumerator updateChallenge()
            {
                // A second call while one runs leaves the flag to the first, which clears it.
                if( mIsUpdatingChallenge )
                    yield break;

                mIsUpdatingChallenge = true;

                yield return SocialManager.Instance.StartCoroutine( _checkServer() );

                mIsUpdatingChallenge = false;
            }

            public IEnumerator _checkServer()
            {
                // A failed check leaves mCheckedServer false, so the next login event tries again.
                if( mCheckedServer || mIsCheckingServer )
                    yield break;

                mIsCheckingServer = true;

                string appID = SocialManager.Instance.FBManager.AppId;
                SocialManager social = SocialManager.Instance;
                ChallengesQuery challengeQuery = ChallengesQuery.Instance;
                DailyChallengesResult dailyResult = new DailyChallengesResult();
                // The daily and weekly fetches run one after the other, and each sends the AppId
                // from FBManager as its game code.
                yield return social.StartCoroutine( challengeQuery.getDailyChallenges( appID, dailyResult ) );
                mDailyData.mChallenges = dailyResult.mDailyChallenges;

                WeeklyChallengesResult weeklyResult = new WeeklyChallengesResult();
                yield return social.StartCoroutine( challengeQuery.getWeeklyChallenges( appID, weeklyResult ) );
                mWeeklyData.mChallenges = weeklyResult.mWeeklyChallenges;

                // Both fetches must succeed; if only one does, its result is still stored on its
                // data object, but no date check runs.
                mCheckedServer = mWeeklyData.mChallenges != null && mDailyData.mChallenges != null;

                mIsCheckingServer = false;

                if( mCheckedServer )
                {
                    yield return SocialManager.Instance.StartCoroutine( checkDateImp() );
                }
            }

            public void checkDate( bool forceIsSunday = false )
            {
                SocialManager.Instance.StartCoroutine( checkDateImp( forceIsSunday ) );
            }

            /// <summary>
            /// Needs both definitions because it indexes them by count; it returns without change
            /// if server time cannot be obtained.
            /// </summary>
            public IEnumerator checkDateImp( bool forceRefreshWeekly = false )
            {
                if( !mCheckedServer )
                    yield break;

                ServerDateTimeResult serverDateTimeResult = new ServerDateTimeResult();
                yield return SocialManager.Instance.StartCoroutine( SocialManager.Instance.getServerDateTime( serverDateTimeResult ) );

                if( !serverDateTimeResult.timeSetFromServer )
                    yield break;

                DateTime now = serverDateTimeResult.now;
                // The daily boundary is 06:00 on the server time's date. For example, at 02:00 the
                // boundary moves back to 06:00 the day before, while at 10:00 it stays at 06:00
                // today; lastRefreshTime is always 24 hours before it.
                DateTime refreshTime = now.Date.AddHours(6);

                if( now < refreshTime )
                {
                    refreshTime = refreshTime.AddDays(-1); // yesterday 6:00 AM
                }

                DateTime lastRefreshTime = refreshTime.AddDays(-1);

                // Runs once per boundary, because afterwards mLastUpdateTime is now, which stays
                // past refreshTime until the next 06:00.
                if( now > refreshTime && mLastUpdateTime < refreshTime )
                {
                    Debug.Log( "Challenge: Refresh daily challenge." );

                    // Moves to the next daily challenge and wraps around; with 3 challenges, index
                    // 2 goes to 0.
                    mDailyData.mIndex = ( mDailyData.mIndex + 1 ) % mDailyData.mChallenges.challenges.Count;
                    // The streak grows only if the last completion fell strictly inside the period
                    // just ended. For example, at 10:00 a completion yesterday at 20:00 advances
                    // mDay, with 4 wrapping to 0, while a completion two days ago resets it to 0.
                    if( mDailyData.mLastCompleteTime > lastRefreshTime && mDailyData.mLastCompleteTime < refreshTime )
                    {
                        mDailyData.mDay = ( mDailyData.mDay + 1 ) % 5;
                    }
                    else
                    {
                        Debug.Log( "Challenge: Cumulative Day Reset! (missed one or more day)" );
                        mDailyData.mDay = 0;
                    }

                    mLastUpdateTime = now;

                    System.Globalization.CalendarWeekRule calendarWeekRule = System.Globalization.CalendarWeekRule.FirstFullWeek;
                    DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;
                    System.Globalization.Calendar calendar = new System.Globalization.GregorianCalendar();

                    // Weeks start on Sunday and week 1 is the first full week, so earlier January
                    // days count in the previous year's last week. This check sits inside the
                    // daily branch, so weekly sets change only on a daily refresh.
                    int weekOfYear = calendar.GetWeekOfYear( now, calendarWeekRule, firstDayOfWeek );

                    bool refreshWeekly = mWeeklyData.mLastRefreshWeek != weekOfYear;

                    if( refreshWeekly || forceRefreshWeekly ) // refresh weekly data
                    {
                        Debug.Log( "Challenge: Refresh weekly challenge." );

                        // The index wraps over the number of weekly sets, and mLastRefreshWeek
                        // prevents a second refresh in the same week unless one is forced.
                        mWeeklyData.mIndex= ( mWeeklyData.mIndex + 1 ) % mWeeklyData.mChallenges.Count;
                        mWeeklyData.mLastRefreshWeek = weekOfYear;
                    }

                    // Rebuilds the lists from the new indices before save writes them.
                    updateChallengeData( refreshWeekly || forceRefreshWeekly );

                    save();
                }
            }

            public void forceNextDay( bool forceIsSunday = false )
            {
                // Moving both times back a day makes the next check cross a boundary, and it
                // shifts a completion from the current period into the previous one so the streak
                // advances; forceIsSunday is passed on as forceRefreshWeekly.
                mLastUpdateTime = mLastUpdateTime.AddDays( -1 );
                mDailyData.mLastCompleteTime = mDailyData.mLastCompleteTime.AddDays( -1 );
                checkDate( forceIsSunday );
            }

            public void forceCompleteDailyChallenge()
            {
                SocialManager.Instance.StartCoroutine( forceCompleteDailyChallengeImp() );
            }

            IEnumerator forceCompleteDailyChallengeImp()
            {
                // Progress is set before the server time is fetched; if that fetch fails, the
                // method returns without recording a completion time or saving. mDailyList must
                // not be empty.
                mDailyList[0].mCurrentValue = mDailyList[0].mTargetValue;

                ServerDateTimeResult serverDateTimeResult = new ServerDateTimeResult();
                yield return SocialManager.Instance.StartCoroutine( SocialManager.Instance.getServerDateTime( serverDateTimeResult ) );

                if( !serverDateTimeResult.timeSetFromServer )
                    yield break;

                // checkDateImp tests this completion time to decide the streak.
                mDailyData.mLastCompleteTime = serverDateTimeResult.now;

                Toaster.toast( mDailyList[0] );

                save();
            }

            public void forceCompleteWeeklyChallenge()
            {
                // onCompleteReward is not called here, and mActiveList is not rebuilt, so these
                // entries remain in it.
                foreach( ChallengeData data in mWeeklyList )
                {
                    data.mCurrentValue = data.mTargetValue;
                    Toaster.toast( data );
                }

                save();
            }

            #endregion

            /// <summary>
            /// Builds the single daily entry from the current index, with a reward based on the
            /// streak day. Weekly entries and their progress are kept unless a weekly refresh is
            /// requested or the list is empty.
            /// </summary>
            void updateChallengeData( bool refreshWeekly = false )
            {
                mDailyList.Clear();
                SELDELOR.Challenge challenge = mDailyData.mChallenges.challenges[ mDailyData.mIndex ];
                ChallengeData data = new ChallengeData( challenge, true, null );
                data.mReward = getDailyRewardForDay( mDailyData.mDay + 1 );
                mDailyList.Add( data );

                if( refreshWeekly || mWeeklyList.Count == 0 )
                {
                    mWeeklyList.Clear();
                    WeeklyChallengeSet set = mWeeklyData.mChallenges[ mWeeklyData.mIndex ];

                    foreach( WeeklyChallenge iter in set )
                    {
                        // With int bounds, Range excludes the maximum, so the index runs from 0 to
                        // Count - 1; each weekly challenge gets its own reward set, picked
                        // independently.
                        int randomNumber = UnityEngine.Random.Range( 0, iter.randomRewardSets.Count );
                        mWeeklyList.Add(
                            new ChallengeData(
                                iter.challenge,
                                false,
                                iter.randomRewardSets[ randomNumber ]
                            )
                        );
                    }
                }

                mAllList.Clear();

                foreach( ChallengeData d in mDailyList )
                {
                    mAllList.Add( d );
                }
                foreach( ChallengeData d in mWeeklyList )
                {
                    mAllList.Add( d );
                }

                setupChallenge();
            }

            void setupChallenge()
            {
                // Only incomplete entries become active, and onValidate works on this list alone.
                mActiveList.Clear();

                foreach( ChallengeData iter in mAllList )
                {
                    if( !iter.isComplete() )
                        mActiveList.Add( iter );
                }
            }

            public void onValidate( bool isEndGame )
            {
                SocialManager.Instance.StartCoroutine( onValidateImp( isEndGame ) );
            }

            /// <summary>
            /// If server time cannot be obtained, the run's statistics are not applied at all.
            /// </summary>
            IEnumerator onValidateImp( bool isEndGame )
            {
                ServerDateTimeResult serverDateTimeResult = new ServerDateTimeResult();
                yield return SocialManager.Instance.StartCoroutine( SocialManager.Instance.getServerDateTime( serverDateTimeResult ) );

                if( !serverDateTimeResult.timeSetFromServer )
                    yield break;

                int distanceTravelled = (int)GameManager.instance.DistanceTraveled;
                int coinCollected = GameManager.instance.CoinsCollected;
                int enemiesKilled = GameManager.instance.EnemiesKilled;
                int destructibleDestroyed = GameManager.instance.DestructibleDestroyed;

                // Walks backward so that RemoveAt(i) only shifts entries that have already been
                // visited.
                for( int i = mActiveList.Count - 1; i >= 0; --i )
                {
                    int previousValue = mActiveList[ i ].mCurrentValue;
                    mActiveList[i].addValue( coinCollected, distanceTravelled, enemiesKilled, destructibleDestroyed );

                    if( mActiveList[i].isComplete() )
                    {
                        Toaster.toast( mActiveList[i] );
                        Debug.Log( "Challenge Complete! - " + mActiveList[i].mRuleType + " " + mActiveList[i].mCurrentValue + " / " + mActiveList[i].mTargetValue );

                        if( mActiveList[i].mChallengeType == ChallengeType.Daily )
                        {
                            // The daily reward is recomputed at completion with the current streak
                            // day, and the completion time recorded here drives the streak in
                            // checkDateImp.
                            mActiveList[i].mReward = getDailyRewardForDay( mDailyData.mDay + 1 );
                            mDailyData.mLastCompleteTime = serverDateTimeResult.now;
                        }

                        mActiveList[i].onCompleteReward();
                        mActiveList.RemoveAt(i);
                    }
                    else if ( !isEndGame )
                    {
                        // Outside the end of a game, progress that did not complete a challenge is
                        // reverted, so only end-of-game runs or completions keep it.
                        mActiveList[ i ].mCurrentValue = previousValue;
                    }
                }

                save();
            }

            /// <summary>
            /// Takes days 1 to 5 from its callers. Days where (day - 1) % 5 is 4, such as 5, give
            /// mGemRewardForDay5 gems; other days give day × base × rate coins, so day 3 gives 3 ×
            /// 250 × 1 = 750.
            /// </summary>
            public Reward getDailyRewardForDay( int day )
            {
                if( (day-1) % 5 != 4 )
                {
                    return new Reward( RewardType.Coin, (int)(day * mBaseDailyChallengeReward * mDailyChallengeRewardRate ) );
                }
                else
                {
                    return new Reward( RewardType.Gems, mGemRewardForDay5 );
                }
            }
        }
    }
}
