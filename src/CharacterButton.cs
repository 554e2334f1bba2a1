/*
 * Shows one entry in a character carousel. It shows a static sprite when unselected or locked, an
 * animated portrait restarted from frame zero when selected and unlocked, and a Facebook login
 * button while locked and logged out. The owner should call setIndex and setPortraitGO before
 * either refresh method. Both refresh methods measure distance from mIndex, and
 * refreshSortingOrder shifts only the child renderers gathered by setPortraitGO. Clicks and
 * Facebook button events are forwarded through public delegate fields to whatever code assigned
 * them.
 */
using UnityEngine;
using System.Collections;

public class CharacterButton : MonoBehaviour 
{
	/// <summary>
	/// Stays -1 until setIndex is called.
	/// </summary>
	private int mIndex = -1;
	[HideInInspector] public int mTotalIndex = 5;
	public tk2dTextMesh mCharNameTextMesh;
	
	public tk2dSprite mSprite;
	public tk2dTextMesh mCharInfoTextMesh;
	private GameObject mPortraitGO;
	private AnimationState mPortraitAnimatonState;
	
	private tk2dBaseSprite[] mSpriteList;
	private tk2dTextMesh[] mTextList;
	[HideInInspector] public int mOverlaySortingOrder;
	private bool mIsLocked = true;
	/// <summary>
	/// Sorting-order gap per step of distance from the selected index.
	/// </summary>
	private static int sSortingOffset = 20;
	public static int sortingOffset { get {return sSortingOffset;} }
	
	public tk2dSprite mInfoOverlay;
	public float mGlowDuration = 0.4f;
	
	public GameObject mFBLoginButton;
	public tk2dBaseSprite mFBButtonImage;
	
	public void setLocked(bool isLock)
	{
		mIsLocked = isLock;
	}
	
	public void setSelected(bool selected)
	{
		if(!mIsLocked && selected)
		{
			setSpriteVisible(false);
			setAnimatedPortraitVisible(true);
		}
		else
		{
			setSpriteVisible(true);
			setAnimatedPortraitVisible(false);
		}
	}
	
	/// <summary>
	/// Destroys any previous portrait immediately before taking the new one.
	/// </summary>
	public void setPortraitGO(GameObject portraitGO)
	{
		if(mPortraitGO != null)
		{
			DestroyImmediate(mPortraitGO);
		}
		
		mPortraitGO = portraitGO;
		if(mPortraitGO != null)
		{
			Transform portraitTransform = portraitGO.transform;
			portraitTransform.parent = transform;
			portraitTransform.localPosition = Vector3.zero;
			portraitTransform.localScale = Vector3.one;
			Animation anim = mPortraitGO.GetComponent<Animation>();
			// Caches the state of the default clip so that showing the portrait can rewind it.
			mPortraitAnimatonState = anim[anim.clip.name];
		}
		else
		{
			mPortraitAnimatonState = null;
			Debug.LogError("CharacterButton.setPortraitGO(NULL)");
		}
		
		// Rescans all children, inactive ones included, so sorting covers the new portrait too.
		mSpriteList = GetComponentsInChildren<tk2dBaseSprite>(true);
		mTextList = GetComponentsInChildren<tk2dTextMesh>(true);
	}

	public void setSpriteByName(string spriteName)
	{
		mSprite.SetSprite(spriteName);
	}
	
	public void setCharacterName(string name)
	{
		mCharNameTextMesh.text = name;
		// Sizes the mesh buffer to the full name so it is not truncated.
		mCharNameTextMesh.maxChars = mCharNameTextMesh.text.Length;
	}
	
	public void onLanguageChanged()
	{
		mCharInfoTextMesh.text = LanguageManager.Instance.GetTextValue("CharInfo");
	}
	
	public void setIndex(int index)
	{
		mIndex = index;
	}

	private void setSpriteVisible(bool visible)
	{
		mSprite.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Needs a non-null portrait from setPortraitGO first.
	/// </summary>
	private void setAnimatedPortraitVisible(bool visible)
	{
		mPortraitGO.SetActive(visible);	
		if(visible)
		{
			mPortraitAnimatonState.time = 0;
		}
	}
	
	/// <summary>
	/// Offset factor applied on the previous call, undone before the new one is applied.
	/// </summary>
	private int mPrevDiff = 0;
	/// <summary>
	/// Sorts nearer buttons above farther ones. Example: with mTotalIndex 5 and mIndex 2, selecting
	/// 2 gives diff 5, which adds 100 to each order; then selecting 4 gives diff 3, which removes
	/// 100 and adds 60, a net change of -40.
	/// </summary>
	public void refreshSortingOrder(int selectedIndex)
	{
		int diff = mTotalIndex - Mathf.Abs(selectedIndex - mIndex);
		int minSortingOrder = int.MaxValue;
		if(mSpriteList != null)
		{
			foreach(tk2dBaseSprite sprite in mSpriteList)
			{
				int order = sprite.SortingOrder;
				int newOrder = order - mPrevDiff * CharacterButton.sSortingOffset + diff * CharacterButton.sSortingOffset;
				sprite.SortingOrder = newOrder;
				if(newOrder < minSortingOrder)
				{
					minSortingOrder = newOrder;
				}
			}
		}
		if(mTextList != null)
		{
			foreach(tk2dTextMesh text in mTextList)
			{
				int order = text.SortingOrder;
				int newOrder = order - mPrevDiff * CharacterButton.sSortingOffset + diff * CharacterButton.sSortingOffset;
				text.SortingOrder = newOrder;
				if(newOrder < minSortingOrder)
				{
					minSortingOrder = newOrder;
				}
			}
		}
		
		// The overlay sits one order below this button's lowest renderer.
		mOverlaySortingOrder = minSortingOrder-1;
		
		mPrevDiff = diff;
	}
	
	public void refreshZPosition(int selectedIndex)
	{
		Vector3 pos = transform.localPosition;
		
		// The selected button gets z = -mTotalIndex, and each step away raises z by one.
		pos.z = Mathf.Abs(selectedIndex-mIndex) - mTotalIndex;
		transform.localPosition = pos;
	}
		
	private void onCharacterInfoButtonClicked()
	{
		if(mOnCharacterInfoButtonClicked != null)
		{
			mOnCharacterInfoButtonClicked(mIndex);
		}	
	}
	
	public void disableInfoOverlayGlow()
	{
		mInfoOverlay.gameObject.SetActive(false);
	}

	public void enableInfoOverlayGlow()
	{
		mInfoOverlay.gameObject.SetActive(true);
		HotweenHelper.Glow(mInfoOverlay, mGlowDuration, null);
	}
	
	public System.Action<int> mOnCharacterInfoButtonClicked;
	
	
	public void refreshFacebookStatus()
	{
		// Shown only while the character is locked and the user is not logged in.
		mFBLoginButton.SetActive(mIsLocked && !Social.SocialManager.Instance.IsLoggedIn);
		// The sprite name is suffixed with the current language.
		mFBButtonImage.SetSprite("login to facebook button_" + LanguageManager.Instance.language);
	}
	
	public System.Action<tk2dUIItem> EvtButtonDown;
	public System.Action<tk2dUIItem> EvtButtonUp;
	public System.Func<tk2dUIItem, IEnumerator> EvtFBLoginButtonClicked;
	
	public void FBButtonDown(tk2dUIItem item)
	{
		if(EvtButtonDown != null)
		{
			EvtButtonDown.Invoke(item);
		}
	}
	
	public void FBButtonUp(tk2dUIItem item)
	{
		if(EvtButtonUp != null)
		{
			EvtButtonUp.Invoke(item);
		}
	}
	
	/// <summary>
	/// Waits for the assigned handler's coroutine; with no handler it ends immediately.
	/// </summary>
	public IEnumerator FBLoginButtonClicked(tk2dUIItem item)
	{
		if(EvtFBLoginButtonClicked != null)
		{
			yield return StartCoroutine(EvtFBLoginButtonClicked(item));
		}
	}
}
