/*
 * Shows one purchasable powerup row and buys its next level. refresh reads the current level from
 * PowerupUpgradeManager and sets the name, the description for that level, the icon, the tick
 * sprites and the price. At the top level it shows "MAX" and turns the button off.
 * onUpgradeClicked checks the coin balance again, charges the price, raises and saves the level,
 * earns the matching achievement, calls back the owning controller and shows a toast. Button and
 * info presses are passed on through delegates.
 */
using UnityEngine;

public class UpgradeItem : MonoBehaviour 
{
	private int mPrice;

	public tk2dSprite		mUpgradeItemSprite;
	public tk2dSprite		mUpgradeItemSpriteGlow;
	public tk2dTextMesh		mUpgradeItemLevelText;
	public tk2dTextMesh		mTextMeshName;
	public tk2dTextMesh		mTextMeshDescription;
	public tk2dTextMesh		mTextMeshPrice;

	public tk2dSprite		mUpgradeButtonSprite;
	public Collider2D 		mUpgradeButtonCollider;

	public int mCurrentLevel = 0;
	public tk2dSprite[]		mLevelSpriteList;

	public string			mTickSpriteName = "Checkbox_ticked";
	public string			mUntickSpriteName = "Checkbox_unticked";

	public PowerupData 		mData = null;

	public System.Action 	mUpgradeDelegateCallback = null;
	
	public System.Action<tk2dUIItem> 	EvtOnButtonDown 	= null;
	public System.Action<tk2dUIItem> 	EvtOnButtonUp 		= null;

	public Vector3 mButtonPressedScale = new Vector3(0.85f, 0.85f, 1f);
	public float			mGlowDuration = 0.4f;

	/// <summary>
	/// Levels run from 0 to 5; mData.mPrice is indexed by the current level, so it needs an entry
	/// for each level below 5.
	/// </summary>
	private static int 		sMaxLevel = 5;

	public bool mDebugPrice = false;

	public System.Action<PowerupData> 		mOnInfoButtonClicked;

	
	public void setUpgradeItemData( PowerupData data )
	{
		mData = data;

		refresh();
	}

	public void refresh()
	{
		setName( mData.displayName );

		int level = PowerupUpgradeManager.instance.getPowerupLevel(mData.mName);
		setDescription( mData.getDescriptionForLevel(level) );
		setSpriteByName( mData.mSpriteName );

		// Level
		setLevel( level );

		// Price
		if( level < sMaxLevel )
		{
			// For example, at level 2 the price shown is mPrice[2], the cost of going from 2 to 3.
			setPrice( mDebugPrice ? 0 : mData.mPrice[ level ] );
		}
		else
		{
			setPrice( -1 );
		}
	}


	public void setSpriteByName( string spriteName )
	{
		mUpgradeItemSprite.SetSprite( spriteName );
		mUpgradeItemSpriteGlow.SetSprite( spriteName + "_Glow" );
	}

	public void setName( string name )
	{
		mTextMeshName.text = name;
		mTextMeshName.maxChars = name.Length;
	}

	public void setDescription( string desc )
	{
		mTextMeshDescription.text = desc;
	}

	/// <summary>
	/// Ticks the first level sprites and unticks the rest; level 2 with 5 sprites ticks 0 and 1 and
	/// unticks 2 to 4. Both sprite ids are looked up on the first sprite, so all of them must share
	/// its collection.
	/// </summary>
	public void setLevel( int level )
	{
		mCurrentLevel = level;

		if( level > 0 )
		{
			mUpgradeItemLevelText.text = mCurrentLevel.ToString();
		}
		else
		{
			mUpgradeItemLevelText.text = string.Empty;
		}

		int spriteId = mLevelSpriteList[0].GetSpriteIdByName(mTickSpriteName);
		for(int i=0; i<mCurrentLevel; i++)
		{
			mLevelSpriteList[i].spriteId = spriteId;
		}

		int unSpriteId = mLevelSpriteList[0].GetSpriteIdByName(mUntickSpriteName);
		for(int i=mCurrentLevel; i<mLevelSpriteList.Length; i++)
		{
			mLevelSpriteList[i].spriteId = unSpriteId;
		}
	}

	/// <summary>
	/// A price of -1 means the top level. Otherwise the button is greyed and its collider turned
	/// off while coins are below the price.
	/// </summary>
	public void setPrice( int price )
	{
		if( price != -1 )
		{
			mPrice = price;
			mTextMeshPrice.text = price.ToString( "#,0" ) + " " + System.Convert.ToChar(164);

			if( PlayerManager.instance.coin < mPrice )
				disableUpgradeButton();
			else enableUpgradeButton();
		}
		else
		{
			mPrice = 0;
			mTextMeshPrice.text = "MAX";
			// At the top level the collider is turned off but the colour is left as it was.
			disableUpgradeButton(false);
		}
	}

	/// <summary>
	/// Re-reads the level from the manager instead of trusting mCurrentLevel, so a row that has not
	/// been refreshed cannot buy past the top level.
	/// </summary>
	public void onUpgradeClicked()
	{
		int level = PowerupUpgradeManager.instance.getPowerupLevel(mData.mName);
		if( level >= sMaxLevel ) 
			return;

		if( PlayerManager.instance.coin < mPrice )
		{
			Debug.Log( "Coin not enough" );	
			return;
		}

		PlayerManager.instance.minusCoin( mPrice );

		level ++;
		PowerupUpgradeManager.instance.setPowerupLevel( mData.mName, level );
		PowerupUpgradeManager.instance.save();
		
		// Reaching level n earns mAchievementID[n-1] when the list has that many entries, which
		// matches the controller's rule that an earned ID at index j means level j+1.
		if(mData.mAchievementID.Count >= level)
		{
			Social.SocialManager.Instance.AchievementManager.EarnAchievement(mData.mAchievementID[level-1]);
			Social.SocialManager.Instance.AchievementManager.submitPendingAchievementsToFB();
		}

		if( mUpgradeDelegateCallback != null )
			mUpgradeDelegateCallback();

		Toaster.toast( new Toaster.ToastData() { 
			mToastLayout = 2, 
			mTitle = mData.displayName + "!", 
			mDesc = "Level " + level + "!", 
			mSpriteName = mData.mSpriteName, 
			mIconText = level.ToString() } );
	}

	public void ButtonDown(tk2dUIItem item)
	{
		if( EvtOnButtonDown != null ) EvtOnButtonDown(item);
	}
	
	public void ButtonUp(tk2dUIItem item)
	{
		if( EvtOnButtonUp != null ) EvtOnButtonUp(item);
	}

	private void onInfoButtonClicked()
	{
		if( mOnInfoButtonClicked != null ) mOnInfoButtonClicked( mData );
	}

	public void disableIconGlow()
	{
		mUpgradeItemSpriteGlow.gameObject.SetActive(false);
	}

	public void enableIconGlow()
	{
		mUpgradeItemSpriteGlow.gameObject.SetActive(true);
		HotweenHelper.Glow(mUpgradeItemSpriteGlow, mGlowDuration);
	}

	private void disableUpgradeButton( bool grayscale = true )
	{
		if( grayscale ) mUpgradeButtonSprite.color = Color.gray;
		mUpgradeButtonCollider.enabled = false;
	}

	private void enableUpgradeButton()
	{
		mUpgradeButtonSprite.color = Color.white;
		mUpgradeButtonCollider.enabled = true;
	}
}
