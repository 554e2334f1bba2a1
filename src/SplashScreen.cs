/*
 * Drives startup from a coroutine begun in Awake: first-run language choice, a forced-update gate,
 * an optional expansion-file check, then two logo fades before "main_menu" loads. The button
 * handlers only set fields (mLanguageCode, mDownloadOBBClicked) that the coroutine polls each
 * frame. The update view and the no-storage view end the coroutine, so the splash stops on those
 * screens.
 */
using System;
using System.Collections;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	public tk2dSprite   mTalvirioFenroRia = null;
	public tk2dTextMesh mTalvirioFenroRiaText = null;
	public tk2dSprite   mTalvirioAlderex = null;
	public tk2dTextMesh mTalvirioAlderexText = null;
	public tk2dTextMesh mPresentingPostText = null;

	public GameObject mLanguageSelector = null;
	public Transform mMalay = null;
	public Transform mEnglish = null;
	public Transform mChinese = null;
	public Holoville.HOTween.EaseType mButtonEaseType;

	public GameObject mUpdateView = null;
	public Transform mUpdateText = null;
	public Transform mUpdateButton = null;
	public string    mUpdateURL = "https://game-share.example/share2/";

	public GameObject mOBBView = null;
	public Transform  mOBBText = null;
	public Transform  mOBBButton = null;

	public AudioSource mAudioSource = null;
	public bool        mShowLanguageSelectorInEditor = false;

    public UnityEngine.Object[] mMainApkRelatedAssets;
	
    private string      mLanguageCode = string.Empty;
	private bool        mDownloadOBBClicked = false;

    private void Awake()
    {
		ScreenUtils.setupBestHeightResolution(600, 60);

		StartCoroutine(splashSequence());
	}

    public void onLanguageSelectEnglish()
    {
		mLanguageCode = "en";
	}

	public void onLanguageSelectMalay()
    {
		mLanguageCode = "id";
	}

	public void onLanguageSelectChinese()
    {
		mLanguageCode = "zh-CHS";
	}

	public void onUpdateClicked()
	{
		Application.OpenURL(mUpdateURL);
	}

	public void onDownloadOBBClicked()
	{
		mDownloadOBBClicked = true;
	}

    private IEnumerator splashSequence()
    {
		// The selector appears only while "FirstTime" is absent; the key is written after a
		// language is applied, so a run that quits before then asks again.
		if (!PlayerPrefs.HasKey("FirstTime"))
		{
		    mLanguageSelector.SetActive( true );

			mAudioSource.PlayDelayed(0.12f);

			// From-tweens slide each button up from below into place, staggered as Malay at 0s,
			// English at 0.1s and Chinese at 0.2s.
			Holoville.HOTween.HOTween.From(mChinese, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.2f).Prop("localPosition", new Vector3(0, -0.6f)));
			Holoville.HOTween.HOTween.From(mEnglish, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.6f)));
			Holoville.HOTween.HOTween.From(mMalay, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Prop("localPosition", new Vector3(0, -0.6f)));

		    // Polls once per frame until one of the onLanguageSelect handlers sets a code.
		    while (mLanguageCode == string.Empty)
		    {
		        yield return null;
		    }
		
			Holoville.HOTween.HOTween.To(mChinese, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Prop("localPosition", new Vector3(0, -0.6f)));
			Holoville.HOTween.HOTween.To(mEnglish, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.6f)));
			// Malay leaves last with the 0.2s delay, so waiting on its tweener alone covers all
			// three buttons, which share the same 0.75s duration.
			var tweener = Holoville.HOTween.HOTween.To(mMalay, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.2f).Prop("localPosition", new Vector3(0, -0.6f)));

			while (!tweener.isComplete)
			{
				yield return null;
			}
			
			mLanguageSelector.SetActive( false );

			// Sets both the default and the active language, so text read later in this coroutine
			// is already in the chosen language.
			LanguageManager.Instance.SetDefaultLanguage(mLanguageCode);
			LanguageManager.Instance.ChangeLanguage(mLanguageCode);

		    PlayerPrefs.SetInt("FirstTime", 1);
		    PlayerPrefs.Save();
		}

		// Check for updates
		var minVersion = GlobalSettings.instance.minPlayableVersion;
		var currVersion = BundleInfo.Instance.Version;
		// A result of 1 routes to the forced-update view; the coroutine then ends, leaving only
		// the update button, which opens mUpdateURL.
		if (StringUtils.alphaNumericCompare(minVersion, currVersion) == 1)
		{
			// Force update
			mUpdateView.SetActive(true);

			mUpdateText.GetComponent<tk2dTextMesh>().text 
				= string.Format(LanguageManager.Instance.GetTextValue("VersionUpdateNotice"), minVersion);
			mUpdateButton.GetComponentInChildren<tk2dTextMesh>().text 
				= LanguageManager.Instance.GetTextValue("Yes");

			mAudioSource.PlayDelayed(0.12f);

			Holoville.HOTween.HOTween.From(mUpdateButton, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.2f).Prop("localPosition", new Vector3(0, -0.6f)));
			Holoville.HOTween.HOTween.From(mUpdateText, 0.75f, new Holoville.HOTween.TweenParms()
				.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.65f)));

			yield break;
		}
		
		if (DaldeTec.Settings.Instance.UseGooglePlayOBBDownloader)
		{
			var obbUtil = new DaldeTec.GooglePlayObbUtil();
			// Only NO_EXTERNAL_STORAGE and OBB_MISSING are handled; any other state goes straight
			// on to the logos.
			var state = obbUtil.initialize();

			if (state == DaldeTec.GooglePlayObbUtil.State.NO_EXTERNAL_STORAGE)
			{
				// External storage not available
				mOBBView.SetActive(true);

				mOBBText.GetComponent<tk2dTextMesh>().text 
					= "Unable to locate game data path! External storage not available!";
				mOBBButton.GetComponentInChildren<tk2dTextMesh>().text 
					= LanguageManager.Instance.GetTextValue("OK");

				mAudioSource.PlayDelayed(0.12f);

				Holoville.HOTween.HOTween.From(mOBBButton, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Delay(0.2f).Prop("localPosition", new Vector3(0, -0.6f)));
				Holoville.HOTween.HOTween.From(mOBBText, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.65f)));

				// Ends the coroutine, so the splash stays on this message; nothing in this class
				// resumes it.
				yield break;
			}
			else if (state == DaldeTec.GooglePlayObbUtil.State.OBB_MISSING)
			{
				// Request user to download OBB
				mOBBView.SetActive(true);

				mOBBText.GetComponent<tk2dTextMesh>().text = LanguageManager.Instance.GetTextValue("OBBDownloadNotice");
				mOBBButton.GetComponentInChildren<tk2dTextMesh>().text = LanguageManager.Instance.GetTextValue("OK");

				mAudioSource.PlayDelayed(0.12f);

				Holoville.HOTween.HOTween.From(mOBBButton, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Delay(0.2f).Prop("localPosition", new Vector3(0, -0.6f)));
				Holoville.HOTween.HOTween.From(mOBBText, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.75f)));

				// Waits for onDownloadOBBClicked, then slides the notice out and waits for the
				// text tween, whose 0.1s delay makes it finish last.
				while (!mDownloadOBBClicked)
				{
					yield return null;
				}

				Holoville.HOTween.HOTween.To(mOBBButton, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Prop("localPosition", new Vector3(0, -0.6f)));
				var tweener = Holoville.HOTween.HOTween.To(mOBBText, 0.75f, new Holoville.HOTween.TweenParms()
					.Ease(mButtonEaseType).Delay(0.1f).Prop("localPosition", new Vector3(0, -0.75f)));

				while (!tweener.isComplete)
				{
					yield return null;
				}

				// The logo sequence does not start until the download coroutine finishes.
				yield return StartCoroutine(obbUtil.downloadOBB());
			}
		}
		
		mTalvirioFenroRiaText.text = LanguageManager.Instance.GetTextValue("SplashPresenting");
		mTalvirioAlderexText.text = LanguageManager.Instance.GetTextValue("SplashAnd");
		mPresentingPostText.text = LanguageManager.Instance.GetTextValue("SplashPresentingPost");

        mTalvirioFenroRia.gameObject.SetActive(true);

		// Fades the first logo in from black over 2s after a 1s delay, and the To-tween below
		// fades it back to black the same way.
		var tweenerFade = Holoville.HOTween.HOTween.From(mTalvirioFenroRia, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Delay(1f).Prop("color", Color.black));

		while (!tweenerFade.isComplete)
		{
		    yield return null;
		}

		tweenerFade = Holoville.HOTween.HOTween.To(mTalvirioFenroRia, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Delay(1f).Prop("color", Color.black));

		while (!tweenerFade.isComplete)
		{
		    yield return null;
		}

        mTalvirioFenroRia.gameObject.SetActive(false);
		mTalvirioAlderex.gameObject.SetActive(true);

		// The second logo and both texts fade together with equal durations and no delay, so
		// waiting on the logo's tweener alone covers all three.
		tweenerFade = Holoville.HOTween.HOTween.From(mTalvirioAlderex, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Prop("color", Color.black));
		
		Holoville.HOTween.HOTween.From(mTalvirioAlderexText, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Prop("color", Color.black));

		Holoville.HOTween.HOTween.From(mPresentingPostText, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Prop("color", Color.black));

		while (!tweenerFade.isComplete)
		{
		    yield return null;
		}

		mTalvirioAlderex.gameObject.SetActive(true);
		
		// The fade-out uses a 1s delay for all three, so the second logo stays fully visible for a
		// second before darkening.
		tweenerFade = Holoville.HOTween.HOTween.To(mTalvirioAlderex, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Delay(1f).Prop("color", Color.black));

		Holoville.HOTween.HOTween.To(mTalvirioAlderexText, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Delay(1f).Prop("color", Color.black));

		Holoville.HOTween.HOTween.To(mPresentingPostText, 2.0f, new Holoville.HOTween.TweenParms()
			.Ease(Holoville.HOTween.EaseType.EaseInOutQuad).Delay(1f).Prop("color", Color.black));
		
		while (!tweenerFade.isComplete)
		{
		    yield return null;
		}

        // Go to main menu scene
		LoadingScreen.loadLevel("main_menu", null);
		yield break;
	}
}
