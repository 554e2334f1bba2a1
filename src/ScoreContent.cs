/*
 * Fills one leaderboard row with rank, name, score, background colour and an optional country
 * flag. The flag is fetched through HTTPDownload when the row is enabled, and it is unloaded and
 * hidden when the row is disabled.
 */
using UnityEngine;

public class ScoreContent : MonoBehaviour {
	private const int MAX_NAME_LENGTH = 20;
	
	public tk2dTextMesh mRank;
	public tk2dTextMesh mName;
	public tk2dTextMesh mScore;
	public tk2dSprite mSprite;
	public tk2dSprite mContentBG;
	[HideInInspector]
	public string mCountryCode = string.Empty;
	private bool mCountryFlagLoaded = false;
	public Color mColor1 = Color.white;
	public Color mColor2 = Color.white;
	public Color mPlayerColor = Color.yellow;
	
	// Use this for initialization
	void Awake () {
	
	}
	
	public void SetContent(int rank, string name, int score, string countryCode, int maxNameLength = MAX_NAME_LENGTH) {
		mRank.text = rank.ToString();
		
		string finalNameString = name;
		// For example, a 25-character name with the default limit of 20 becomes the first 20
		// characters plus "...", 23 characters in all.
		if(finalNameString.Length > maxNameLength) {
			finalNameString = name.Substring(0, maxNameLength);
			finalNameString += "...";
		}
		
		mName.text = finalNameString;
		
		// exception: if score = -1, this means that we do not want to put score
		if(score >= 0) {
			// The "#,0" format adds group separators, so 1234567 shows as 1,234,567 under a
			// culture that uses commas.
			mScore.text = score.ToString("#,0");
		}
		else {
			mScore.text = string.Empty;
		}
		
		// An empty, null or "alien" code leaves the row without a flag.
		if(countryCode != null && countryCode != string.Empty && countryCode != "alien") {
			mCountryCode = countryCode;
		}
		else {
			mCountryCode = string.Empty;
		}
		
		SetContentColor(rank);
	}
	
	private void SetContentColor(int rank) {
		// Alternates row colours: even ranks get mColor2 and odd ranks get mColor1.
		if(rank % 2 == 0) {
			mContentBG.color = mColor2;
		}
		else {
			mContentBG.color = mColor1;
		}
	}
	
	public void SetIsAnchorItem(bool isAnchor) {
		if(isAnchor) {
			// Each call adds 2 to every part's sorting order, so the row draws above the others; a
			// second call would add 4 in total.
			mRank.SortingOrder += 2;
			mName.SortingOrder += 2;
			mScore.SortingOrder += 2;
			mContentBG.SortingOrder += 2;
			mSprite.SortingOrder += 2;
		}
	}
	
	/// <summary>
	/// Copies only the texts and the country code; the background colour is left as it was.
	/// </summary>
	public void SetContent(ScoreContent item) {
		mRank.text = item.mRank.text;
		mName.text = item.mName.text;
		mScore.text = item.mScore.text;
		mCountryCode = item.mCountryCode;
	}
	
	public void SetIsPlayer(bool isPlayer, int rank) {
		if(isPlayer) {
			mContentBG.color = mPlayerColor;
		}
		else {
			SetContentColor(rank);
		}
	}
	
	// Use for asset loading purposes. allows the object to be destroyed while it is waiting for a result from the HTTPDownload
	
	void OnEnable() {
		if(mCountryCode != null && mCountryCode != string.Empty) {
			mSprite.gameObject.SetActive(false);
			// The flag is shown only when the download callback arrives.
			HTTPDownload.Instance.setSprite("countryflag/" + mCountryCode + ".png", assignCountryFlag, string.Empty);
		}
		else {
			mSprite.gameObject.SetActive(false);
		}
	}
	
	void OnDisable() {
		if(mCountryCode != string.Empty) {
			mCountryFlagLoaded = false;
			HTTPDownload.Instance.unloadTk2dSprite("countryflag/" + mCountryCode + ".png");
			mSprite.gameObject.SetActive(false);
		}
	}
	
	private void assignCountryFlag(string spritePath) {
		mSprite.gameObject.SetActive(true);
		// The flag is assigned at most once per enable, since OnDisable clears this flag when it
		// unloads the sprite.
		if(!mCountryFlagLoaded) {
			mCountryFlagLoaded = true;
			tk2dSprite spr = HTTPDownload.Instance.getSprite(spritePath);
			mSprite.Collection = spr.Collection;
			mSprite.spriteId = spr.spriteId;
			mSprite.Build();
		}
	}
}
