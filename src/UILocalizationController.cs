/*
 * Translates static labels. Awake picks the language from the inspector value and collects every
 * text mesh under mRoot, including inactive ones. It records each label's current text as its
 * lookup key, and refreshLabels replaces each label with the translated value.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILocalizationController : MonoBehaviour {
	public static UILocalizationController instance{get;private set;}

	public GameObject mRoot;
	
	public Language mLanguage = Language.MALAY;
	
	tk2dTextMesh[] mAllLabels;
	string[] mOriginalLabelKey;

	public List<tk2dTextMesh> mIgnoreList = new List<tk2dTextMesh>();

	void Awake()
	{
		instance = this;

		switch(mLanguage)
		{
			case Language.ENGLISH:
				LanguageManager.Instance.ChangeLanguage("en");
				break;
			case Language.MALAY:
				LanguageManager.Instance.ChangeLanguage("id");
				break;
		}
		
		mAllLabels = mRoot.GetComponentsInChildren<tk2dTextMesh>(true);

		mOriginalLabelKey = new string[mAllLabels.Length];

		for(int i=0; i<mAllLabels.Length; ++i) 
		{
			// Ignored labels are nulled, and labels of 100 or more characters get a null key, so
			// refreshLabels leaves both kinds untouched.
			if(mIgnoreList.Contains(mAllLabels[i]))
				mAllLabels[i] = null;
			else if(mAllLabels[i].text.Length < 100) {
    			mOriginalLabelKey[i] = mAllLabels[i].text;
			}
			else
				mOriginalLabelKey[i] = null;
		}

		refreshLabels();
	}

	public void refreshLabels()
	{
		for(int i=0; i<mAllLabels.Length; ++i) 
		{
			if(mAllLabels[i] && mOriginalLabelKey[i] != null) {
				string value = LanguageManager.Instance.GetTextValue(mOriginalLabelKey[i]);
			    // When the lookup returns null, the label falls back to its key text.
			    mAllLabels[i].text = value == null ? mOriginalLabelKey[i] : value;
            }
		}
	}

}
