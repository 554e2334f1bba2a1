// Stands in for Smart Localization's LanguageManager: texts by key for en, id and zh-CHS, read from
// Resources/Language/<code>.txt (one "key=text" a line, "#" starts a comment, "\n" is a line break).
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager
{
	const string DefaultLanguageKey = "LanguageManager.defaultLanguage";

	static LanguageManager sInstance;

	readonly Dictionary<string, string> mTexts = new Dictionary<string, string>();

	public static LanguageManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new LanguageManager();
				sInstance.load(PlayerPrefs.GetString(DefaultLanguageKey, "en"));
			}
			return sInstance;
		}
	}

	public string language { get; private set; }

	public event ChangeLanguageEventHandler OnChangeLanguage;

	/// <summary>Null for an unknown key.</summary>
	public string GetTextValue(string key)
	{
		string text;
		return key != null && mTexts.TryGetValue(key, out text) ? text : null;
	}

	public void ChangeLanguage(string languageCode)
	{
		if (!load(languageCode)) return;
		if (OnChangeLanguage != null) OnChangeLanguage(this);
	}

	/// <summary>Remembered for the next start once PlayerPrefs are saved.</summary>
	public void SetDefaultLanguage(string languageCode)
	{
		PlayerPrefs.SetString(DefaultLanguageKey, languageCode);
	}

	bool load(string languageCode)
	{
		TextAsset asset = Resources.Load<TextAsset>("Language/" + languageCode);
		if (asset == null)
		{
			Debug.LogError("LanguageManager: no texts for language " + languageCode);
			return false;
		}
		mTexts.Clear();
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq <= 0) continue;
			mTexts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		language = languageCode;
		return true;
	}
}
