/*
 * Shows a downloaded ad image over a darkened mask with an exit button and a full-image click area
 * that opens mAdsURL. The component registers itself as AdsManager.instance.mAds in Start and
 * clears that reference in OnDestroy. load() asks HTTPDownload for the "ads" sprite, and the
 * setSprite callback copies it and sizes the buttons from its pixel dimensions. blockInput shows
 * only a fully transparent mask, showAds shows everything over a half-dark mask, and exitButton
 * unloads the sprite, hides all parts and raises EvtOnExitButtonClicked.
 */
using UnityEngine;

using Action = System.Action;

public class Ads : MonoBehaviour
{
	public tk2dSprite		mSprite            = null;
	public Action           EvtOnExitButtonClicked;
	public tk2dUIItem		mAdsButton         = null;
	public tk2dUIItem		mExitButton        = null;
	public tk2dSprite		mTransparentMaskSprite = null;
	
	public string mAdsURL = "https://www.promo-portal.example/apps/play/";
	public string mAdsImageURL = string.Empty;

	public Vector3 mExitButtonOffset = new Vector3(-0.25f, -0.25f, 0);

	private tk2dCamera mCamera = null;

	private void Awake()
	{
		// Cached for setSprite, which needs this camera's pixels-per-meter to turn image pixels
		// into world units.
		mCamera = Object.FindObjectOfType<tk2dCamera>();
	}

	void Start()
	{
		registerToAdsManager();
	}

	private void registerToAdsManager()
	{
		AdsManager.instance.mAds = this;
	}

	void OnDestroy()
	{
		AdsManager.instance.mAds = null;
	}

	public void blockInput()
	{
        this.gameObject.SetActive(true);
       
		mTransparentMaskSprite.gameObject.SetActive(true);
		// Alpha 0 keeps the mask invisible while it still catches input behind the hidden ad.
		mTransparentMaskSprite.color = new Color(0, 0, 0, 0.0f);

		mSprite.gameObject.SetActive(false);
		mExitButton.gameObject.SetActive(false);
		mAdsButton.gameObject.SetActive(false);
	}

	public void showAds()
	{
        this.gameObject.SetActive(true);
        
		mTransparentMaskSprite.gameObject.SetActive(true);
		mTransparentMaskSprite.color = new Color(0, 0, 0, 0.5f);

		mSprite.gameObject.SetActive(true);
		mExitButton.gameObject.SetActive(true);
		mAdsButton.gameObject.SetActive(true);
	}

	public void exitButton()
	{
		HTTPDownload.Instance.unloadTk2dSprite("ads");
		this.gameObject.SetActive(false);

		mSprite.gameObject.SetActive(false);
		mTransparentMaskSprite.gameObject.SetActive(false);
		mExitButton.gameObject.SetActive(false);
		mAdsButton.gameObject.SetActive(false);

		if (EvtOnExitButtonClicked != null)
			EvtOnExitButtonClicked();
	}

	public void adsButton()
	{
		Application.OpenURL(mAdsURL);
	}   

	public void load()
	{
		HTTPDownload.Instance.setSprite("ads", setSprite, mAdsImageURL);
	}

	/// <summary>
	/// Runs when HTTPDownload reports the "ads" sprite, so the sprite and its size can be read by
	/// name.
	/// </summary>
	private void setSprite(string spriteName)
	{
		tk2dSprite sprite = HTTPDownload.Instance.getSprite(spriteName);

		int width = 0, height = 0;
		HTTPDownload.Instance.getSpriteSize(spriteName, out width, out height);

		mSprite.Collection = sprite.Collection;
		mSprite.spriteId = sprite.spriteId;
		mSprite.Build();

		tk2dSpriteCollectionSize sizeDef = tk2dSpriteCollectionSize.ForTk2dCamera();
		sizeDef = tk2dSpriteCollectionSize.ForTk2dCamera(mCamera);
		float unitsPerPixel = 1.0f / sizeDef.pixelsPerMeter;

		// The exit button sits at the image's top-right corner plus a pixel offset. For example, a
		// 400x300 image at 100 pixels per meter gives (2, 1.5) + (-0.0025, -0.0025) = (1.9975,
		// 1.4975), and the click collider becomes 4x3.
		mExitButton.transform.localPosition = new Vector3(width * 0.5f * unitsPerPixel, height * 0.5f * unitsPerPixel, 0) + (mExitButtonOffset * unitsPerPixel);

		((BoxCollider2D)mAdsButton.collider2D).size = new Vector2(width * unitsPerPixel, height * unitsPerPixel);
	}
}
