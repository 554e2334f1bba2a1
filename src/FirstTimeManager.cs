/*
 * Remembers which string keys have already been marked, so callers can show something only the
 * first time. The list lives in memory and is stored in PlayerPrefs as JSON under one key. The
 * constructor loads it, writing an empty list first when nothing is saved yet. mark adds a new key
 * and saves at once, and isFirstTime stays true for a key until it is marked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FirstTimeManager
{
	private	const string SAVE_KEY = "FirstTimeList";
    private List<string> mFirstTimeStatus;

    private static FirstTimeManager sInstance;
    public FirstTimeManager()
    {
        load();
    }

    public static FirstTimeManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new FirstTimeManager();
            }
            return sInstance;
        }
    }

    public void saveAsDefault()
    {
        mFirstTimeStatus = new List<string>();
        save();        
    }

    /// <summary>
    /// The list is copied into an ArrayList for the JSON writer and read back through
    /// fromArrayList, where Convert.ToString turns each element into a string.
    /// </summary>
    private System.Collections.ArrayList toArrayList(List<string> list)
    {
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        foreach (string str in list)
        {
            arrayList.Add(str);
        }

        return arrayList;
    }

    private List<string> fromArrayList(System.Collections.ArrayList arrayList)
    {
        List<string> list = new List<string>();
        foreach (object o in arrayList)
        {
            list.Add(Convert.ToString(o));
        }
        return list;
    }

    public void save()
    {
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        // The JSON object wraps the list under the same name as the PlayerPrefs key, and load
        // reads it back from that entry.
        hash[SAVE_KEY] = toArrayList( mFirstTimeStatus );

        PlayerPrefs.SetString(SAVE_KEY, MiniJsonExtensions.toJson(hash));
        PlayerPrefs.Save();
    }

    public void load()
    {
        if (!PlayerPrefs.HasKey(SAVE_KEY))
        {
            saveAsDefault();
        }

        Hashtable hash = MiniJsonExtensions.hashtableFromJson(PlayerPrefs.GetString(SAVE_KEY));

        System.Collections.ArrayList arrayList = (System.Collections.ArrayList)hash[SAVE_KEY];
        mFirstTimeStatus = fromArrayList(arrayList);
    }

    /// <summary>
    /// Keys already marked are ignored, so repeated calls neither add duplicates nor write again.
    /// </summary>
    public void mark( string key )
    {
        if ( !mFirstTimeStatus.Contains(key) )
        {
            mFirstTimeStatus.Add(key);
            save();
        }
    }

    public bool isFirstTime(string key)
    {
        return ( !mFirstTimeStatus.Contains(key) );
    }
}
