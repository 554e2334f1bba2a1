/*
 * Keeps one lazily created, shared list of named characters with locked flags, stored through
 * SecuredPlayerPrefs as a name-to-flag hashtable under one key. Building the instance loads that
 * table. If the key is absent, it writes a default list of four locked characters instead.
 * Unlocking changes the matching entry in memory, has the achievement rule handler check every
 * active achievement, then saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStats
{
	private static CharacterStats sInstance;
	public List<CharacterDetails> mCharacterDetailsList = new List<CharacterDetails>();
	private CharacterStats()
	{
		load();
	}
	public static CharacterStats instance
	{
		get 
		{
			if (sInstance == null) 
			{
				sInstance = new CharacterStats();
			}
			return sInstance; 
		}
	}
	public void reset()
	{
		mCharacterDetailsList.Clear();
		mCharacterDetailsList.Add(new CharacterDetails("SeriGala", true));
		mCharacterDetailsList.Add(new CharacterDetails("Aman", true));
		mCharacterDetailsList.Add(new CharacterDetails("Kulat", true));
		mCharacterDetailsList.Add(new CharacterDetails("QiQi", true));
		save();
	}
	
	public bool isCharacterLocked(string characterName)
	{
		foreach(CharacterDetails cc in mCharacterDetailsList)
		{
			if(cc.mName == characterName)
			{
				return cc.mIsLocked;
			}
		}
		
		// Unknown names count as locked, so a character-unlocked achievement that names an absent
		// character never validates.
		return true;
	}
	
	public void unlockCharacter(string characterName)
	{
		foreach(CharacterDetails cc in mCharacterDetailsList)
		{
			if(cc.mName == characterName)
			{
				cc.mIsLocked = false;
				// Only the first matching name changes. An unknown name changes nothing, but
				// validation and saving still run.
				break;
			}
		}
		
		// This runs after the flag is set in memory, so character-unlocked rules read the new
		// value. Passing false checks global rules as well as per-session ones.
		AchievementRuleHandler.instance.validateActiveAchievments(false);
		
		save();
	}
	
	public void save()
	{
		Hashtable info = new Hashtable();
		foreach(CharacterDetails cc in mCharacterDetailsList)
		{
			info[cc.mName] = cc.mIsLocked;
		}

		SecuredPlayerPrefs.setHashtable("CharacterStats", info);
		SecuredPlayerPrefs.save();
	}
	
	private void load()
	{
		if(!SecuredPlayerPrefs.hasKey("CharacterStats"))
		{
			reset();
			return;
		}

		Hashtable info = SecuredPlayerPrefs.getHashtable("CharacterStats", null);
		// Hashtable enumeration order is unspecified, so a loaded list need not keep the default
		// order.
		foreach(DictionaryEntry entries in info)
		{
			mCharacterDetailsList.Add(new CharacterDetails((string)entries.Key, (bool)entries.Value));
		}
	}
	
	public class CharacterDetails
	{
		public CharacterDetails(string name, bool isLocked)
		{
			mName = name;
			mIsLocked = isLocked; 
		}
		public bool mIsLocked = false;
		public string mName = string.Empty;		
	}
}
