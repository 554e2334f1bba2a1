/*
 * Fills one achievement row with its icon, title, description and an optional progress bar, whose
 * fill is set by clipping an overlay sprite. SetContent must run before SetIsEarned, because
 * SetIsEarned reuses the icon name that SetContent stores.
 */
using UnityEngine;

public class AchievementContent : MonoBehaviour 
{
	public tk2dSprite mIcon;
	public tk2dTextMesh mTitle;
	public tk2dTextMesh mDescription;
	
	private string mIconName;
	
	public GameObject mProgressBarGO;
	public tk2dSprite mSprite;
	public tk2dClippedSprite mOverlay;
	public tk2dTextMesh mProgressText;
	
	public void SetContent(string icon, string title, string description, bool earned)
	{
		mIconName = icon;
		mIcon.SetSprite(icon);
		
		SetLabels(title, description);

		showProgressBar(false);
	}
	
	public void SetLabels(string title, string description)
	{
		mTitle.text = title;
		mDescription.text = description;
		// maxChars is set to the new text length so the whole string fits in the mesh's character
		// budget.
		mTitle.maxChars = mTitle.text.Length;
		mDescription.maxChars = mDescription.text.Length;
	}
	
	public void SetIsEarned(bool earned)
	{
		if(earned)
		{
			mIcon.SetSprite(mIconName);
			mIcon.color = Color.white;
		}else
		{
			// The not-earned look is a separate sprite named with " 1" appended to the icon name,
			// tinted gray.
			mIcon.SetSprite(mIconName + " 1");
			mIcon.color = Color.gray;
		}
	}

	public void showProgressBar(bool visible)
	{
		mProgressBarGO.SetActive(visible);
	}

	public void setProgress(float progress)
	{
		// progress is the horizontal clip fraction: 0 hides the overlay, 1 shows all of it, and
		// 0.5 shows the left half.
		mOverlay.clipTopRight = new Vector2(progress,1f); 
	}

	public void setProgressBarText(string text)
	{
		mProgressText.text = text;
	}
}
