using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stretches of the level chosen in level selection (GlobalSettings.mLevelSelected; the first
/// level when none matches). Sets the run's difficulty steps and music from that level.
/// </summary>
public class LevelManager : MonoBehaviour
{
	[System.Serializable]
	public class LevelData
	{
		public string mLevelName;
		public GameObject mStartSequence;
		public LevelSequence[] mSequences;
		/// <summary>
		/// Distance gaps between difficulty levels, as GameManager.setDifficultyIncrementThreshold takes them.
		/// </summary>
		public float[] mDifficultyIncrementThreshold;
		public AudioClip mMusic;
	}

	public static LevelManager instance { get; private set; }

	public LevelData[] mLevels;

	private LevelData mLevel;
	private List<LevelSequence> mCandidates = new List<LevelSequence>();

	public GameObject startSequence { get { return mLevel.mStartSequence; } }

	void Awake()
	{
		instance = this;

		mLevel = mLevels[0];
		foreach(LevelData level in mLevels)
		{
			if(level.mLevelName == GlobalSettings.instance.mLevelSelected)
			{
				mLevel = level;
			}
		}
	}

	void Start()
	{
		if(mLevel.mDifficultyIncrementThreshold != null)
		{
			GameManager.instance.setDifficultyIncrementThreshold(mLevel.mDifficultyIncrementThreshold);
		}
		if(mLevel.mMusic != null)
		{
			GameManager.instance.setBGM(mLevel.mMusic);
		}
	}

	/// <summary>
	/// A random stretch for the ride type and difficulty level; when none is made for that level,
	/// one for the type at any level.
	/// </summary>
	public LevelSequence getRandomSequence(Movable.Type type, int level)
	{
		mCandidates.Clear();
		foreach(LevelSequence sequence in mLevel.mSequences)
		{
			if((sequence.mType & type) != 0 && sequence.mMinLevel <= level && level <= sequence.mMaxLevel)
			{
				mCandidates.Add(sequence);
			}
		}

		if(mCandidates.Count == 0)
		{
			foreach(LevelSequence sequence in mLevel.mSequences)
			{
				if((sequence.mType & type) != 0)
				{
					mCandidates.Add(sequence);
				}
			}
		}

		return mCandidates[Random.Range(0, mCandidates.Count)];
	}
}
