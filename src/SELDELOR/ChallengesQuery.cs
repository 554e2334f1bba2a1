/*
 * Parses challenge definitions from JSON-decoded Hashtables and ArrayLists into typed lists, and
 * fetches them from the server with version-based caching in SecuredPlayerPrefs. ChallengesQuery
 * keeps one live instance and sends the cached version with each request. On a successful non-null
 * reply it parses the data and stores both the data and the new version; otherwise it falls back
 * to memory or the cache. Results go back through mutable result objects because the fetches are
 * coroutines and cannot return values, and a server Unix time stamp is returned the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELDELOR
{
    public static class ChallengesErrorCodes
    {
        public static string ChallengeNotSupported = "CHALLENGE_NOT_SUPPORTED";
    }

    /// <summary>
    /// Maps a reward type name to its amount; each entry must be a Hashtable with a string "type"
    /// and a numeric "value", and a repeated type throws from Dictionary.Add.
    /// </summary>
    public class RandomRewardSet : Dictionary< string, int >
    {
        public RandomRewardSet( ArrayList info )
        {
            foreach( Hashtable entry in info )
            {
                // JSON numbers arrive boxed as double, so they are unboxed as double first, since
                // unboxing straight to int would throw InvalidCastException; the int cast then
                // truncates, so 12.9 becomes 12.
                Add( (string)entry[ "type" ], (int)(double)entry[ "value" ] );
            }
        }
    }

    /// <summary>
    /// A list of alternative reward sets built from an ArrayList of ArrayLists; ChallengeManager
    /// later picks one of them at random for each weekly challenge.
    /// </summary>
    public class RandomRewardSets : List<RandomRewardSet>
    {
        public RandomRewardSets( ArrayList info )
        {
            foreach( ArrayList entry in info )
            {
                Add( new RandomRewardSet( entry ) );
            }
        }
    }

    public class Challenge
    {
        public string type;
        public float goal;

        public Challenge( Hashtable info )
        {
            type = (string)info[ "type" ];
            // goal is unboxed as double, then narrowed to float, which keeps only about seven
            // significant digits.
            goal = (float)(double)info[ "goal" ];
        }
    }

    public class DailyChallenges
    {
        public List< RandomRewardSets > dailyRewards = new List<RandomRewardSets>();
        public List< Challenge > challenges = new List<Challenge>();

        /// <summary>
        /// Expects "daily_rewards" as a list of reward-set lists and "challenges" as a list of
        /// Hashtables; if either key is missing, its foreach runs over null and throws.
        /// </summary>
        public DailyChallenges( Hashtable info, bool shuffle = true )
        {
            ArrayList dailyRewardList = (ArrayList)info[ "daily_rewards" ];

            foreach( ArrayList entry in dailyRewardList )
            {
                dailyRewards.Add( new RandomRewardSets( entry ) );
            }

            ArrayList challengeList = (ArrayList)info[ "challenges" ];

            // Shuffle is handed the ArrayList taken from info itself, before parsing;
            // ChallengesQuery caches that same response afterwards and passes false when
            // rebuilding from the cache.
            if( shuffle )
            {
                CollectionHelper.Shuffle( challengeList );
            }

            foreach( Hashtable entry in challengeList )
            {
                challenges.Add( new Challenge( entry ) );
            }
        }
    }

    public class DailyChallengesResult
    {
        /// <summary>
        /// Set by ChallengesQuery.getDailyChallenges; null means the request failed.
        /// </summary>
        public DailyChallenges mDailyChallenges;

        public DailyChallengesResult()
        {
        }
    }

    public class WeeklyChallenge
    {
        public Challenge challenge;
        public RandomRewardSets randomRewardSets;

        public WeeklyChallenge( Hashtable info )
        {
            challenge = new Challenge( info );

            randomRewardSets = new RandomRewardSets(( ArrayList )info[ "rewards" ]);
        }
    }

    public class WeeklyChallengeSet : List< WeeklyChallenge >
    {
        public WeeklyChallengeSet( ArrayList info )
        {
            foreach( Hashtable entry in info )
            {
                Add( new WeeklyChallenge( entry ) );
            }
        }
    }

    public class WeeklyChallenges : List< WeeklyChallengeSet >
    {
        /// <summary>
        /// Only the outer list of sets is passed to Shuffle; the inner lists reach
        /// WeeklyChallengeSet without going through it.
        /// </summary>
        public WeeklyChallenges( ArrayList info, bool shuffle = true )
        {
            if( shuffle )
            {
                CollectionHelper.Shuffle( info );
            }

            foreach( ArrayList entry in info )
            {
                Add( new WeeklyChallengeSet( entry ) );
            }
        }
    }

    public class WeeklyChallengesResult
    {
        public WeeklyChallenges mWeeklyChallenges;

        public WeeklyChallengesResult()
        {
        }
    }

    /// <summary>
    /// timeSetFromServer stays false until fromUnixTimeStamp runs, and callers check it before
    /// using now.
    /// </summary>
    public class ServerDateTimeResult
    {
        private bool mTimeSetFromServer;
        private DateTime mNow;

        public ServerDateTimeResult() {}

        public bool timeSetFromServer
        {
            get { return mTimeSetFromServer; }
        }

        public DateTime now
        {
            get { return mNow; }
        }

        public void fromUnixTimeStamp( double unixTimeStamp )
        {
             // Starts at the Unix epoch in UTC, adds the seconds, then converts to the device's
             // local zone; for example, 86400 gives one day past the epoch, expressed in local
             // time.
             mNow = new DateTime( 1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc );
             mNow = mNow.AddSeconds( unixTimeStamp ).ToLocalTime();
             mTimeSetFromServer = true;
        }
    }

    public class ChallengesQuery : JsonQueryWWW
    {
        private DailyChallenges mDailyChallenges;
        private WeeklyChallenges mWeeklyChallenges;

        public static ChallengesQuery Instance { get; private set; }

        /// <summary>
        /// Keeps a single instance across scene loads: a later enable while Instance is set
        /// destroys the new object, and Unity's Object bool conversion treats a destroyed Instance
        /// as unset.
        /// </summary>
        private void OnEnable()
        {
            if( Instance )
            {
                UnityEngine.Object.Destroy( this.gameObject );
                return;
            }

            UnityEngine.Object.DontDestroyOnLoad( this.gameObject );
            Instance = this;
        }

        public IEnumerator getDailyChallenges( string gamecode, DailyChallengesResult dailyChallenges )
        {
            // 0 is sent when no version has been stored yet.
            int cachedVersion = SecuredPlayerPrefs.getInt( "_daily_challenges_ver", 0 );
            QueryResult result = new QueryResult();

            Hashtable param = new Hashtable();
            param[ "gamecode" ] = gamecode;
            param[ "version" ] = cachedVersion;

            yield return StartCoroutine( query( "getDailyChallenges", "1.0", param, result ) );

            // On failure the caller receives null even when data from an earlier call is held in
            // memory.
            if( result.status != ErrorCodes.Success )
            {
                dailyChallenges.mDailyChallenges = null;
                yield break;
            }

            if( result.jsonResponse != null )
            {
                Hashtable response = (Hashtable)result.jsonResponse;
                mDailyChallenges = new DailyChallenges( response );
                // The version is read before it is removed, so the cached Hashtable holds only the
                // challenge data and the version is stored under its own key.
                cachedVersion = (int)(double)response[ "version" ];

                response.Remove( "version" );
                SecuredPlayerPrefs.setHashtable( "_daily_challenges", response );
                SecuredPlayerPrefs.setInt( "_daily_challenges_ver", cachedVersion );
                SecuredPlayerPrefs.save();
            }
            else if( mDailyChallenges == null )
            {
                // Reached on success with a null response; data already in memory is kept, and
                // otherwise the cached copy is parsed without shuffling.
                mDailyChallenges = new DailyChallenges( SecuredPlayerPrefs.getHashtable( "_daily_challenges", null ), false );
            }

            dailyChallenges.mDailyChallenges = mDailyChallenges;
        }

        public IEnumerator getWeeklyChallenges( string gamecode, WeeklyChallengesResult weeklyChallenges )
        {
            int cachedVersion = SecuredPlayerPrefs.getInt( "_weekly_challenges_ver", 0 );

            QueryResult result = new QueryResult();

            Hashtable param = new Hashtable();
            param[ "gamecode" ] = gamecode;
            param[ "version" ] = cachedVersion;
           
            yield return StartCoroutine( query( "getWeeklyChallenges", "1.0", param, result ) );

            if( result.status != ErrorCodes.Success )
            {
                weeklyChallenges.mWeeklyChallenges = null;
                yield break;
            }

            if( result.jsonResponse != null )
            {
                Hashtable response = (Hashtable)result.jsonResponse;
                // Only the "challenges" list is cached here, unlike the daily path, which caches
                // the whole response minus its version.
                ArrayList challenges = (ArrayList)response[ "challenges" ];
                mWeeklyChallenges = new WeeklyChallenges( challenges );
                cachedVersion = (int)(double)response[ "version" ];
                SecuredPlayerPrefs.setArrayList( "_weekly_challenges", challenges );
                SecuredPlayerPrefs.setInt( "_weekly_challenges_ver", cachedVersion );
                SecuredPlayerPrefs.save();
            }
            else if( mWeeklyChallenges == null )
            {
                mWeeklyChallenges = new WeeklyChallenges( SecuredPlayerPrefs.getArrayList( "_weekly_challenges", null ), false );
            }

            weeklyChallenges.mWeeklyChallenges = mWeeklyChallenges;
        }

        public IEnumerator getTimeStamp( ServerDateTimeResult serverDateTimeResult )
        {
            QueryResult result = new QueryResult();

            Hashtable param = new Hashtable();

            yield return StartCoroutine( query( "getTimeStamp", "1.0", param, result ) );

            if( result.status != ErrorCodes.Success )
            {
                // The result object is left untouched, so its timeSetFromServer stays false.
                Debug.Log( "Unable to get server time stamp" );
                yield break;
            }

            if( result.jsonResponse != null )
            {
                // The response itself is the seconds count, not a Hashtable.
                serverDateTimeResult.fromUnixTimeStamp( (double)result.jsonResponse );
            }
        }
    }
}
