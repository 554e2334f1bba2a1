using UnityEngine;
using System.Collections;

/// <summary>
/// PlayerPrefs for tables and lists, kept as MiniJSON strings, so numbers read back as double.
/// </summary>
public static class SecuredPlayerPrefs
{
	public static bool hasKey(string key) { return PlayerPrefs.HasKey(key); }

	public static void deleteKey(string key) { PlayerPrefs.DeleteKey(key); }

	public static int getInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

	public static void setInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

	public static void setBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	/// <summary>
	/// The default is returned when the key is missing or its text is not a JSON object.
	/// </summary>
	public static Hashtable getHashtable(string key, Hashtable defaultValue)
	{
		if (!PlayerPrefs.HasKey(key)) return defaultValue;
		return PlayerPrefs.GetString(key).hashtableFromJson() ?? defaultValue;
	}

	public static void setHashtable(string key, Hashtable value) { PlayerPrefs.SetString(key, value.toJson()); }

	public static ArrayList getArrayList(string key, ArrayList defaultValue = null)
	{
		if (!PlayerPrefs.HasKey(key)) return defaultValue;
		return PlayerPrefs.GetString(key).arrayListFromJson() ?? defaultValue;
	}

	public static void setArrayList(string key, ArrayList value) { PlayerPrefs.SetString(key, value.toJson()); }

	public static void save() { PlayerPrefs.Save(); }
}
