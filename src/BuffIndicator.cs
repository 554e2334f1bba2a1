/*
 * Drives one buff icon with a progress overlay and an optional text label. Callers pick the icon
 * with setBuffType, set the range with setMaxValue and push the remaining value with setCurValue.
 * FixedUpdate turns the current value into a fraction and clips the overlay sprite's height to it.
 * reset and copy overwrite this state directly.
 */
using UnityEngine;

public class BuffIndicator : MonoBehaviour 
{

    public tk2dSprite mSprite;
    public tk2dClippedSprite mProgressSprite;
    public tk2dTextMesh mTextMesh;

    public string[] mSpriteNames = new string[]{
        "Shield_0",
        "Rage_0",
        "Coin_0",
        "Magnet_0",
    };


    private Vector2 mClipTopRight = new Vector2(1, 1);

    /// <summary>
    /// Holds 1/max, so FixedUpdate can multiply instead of divide; setMaxValue recomputes it.
    /// </summary>
    private float mOneDivMaxValue = 5;
    private float mCurValue = 5;

	// Use this for initialization
	void Start () 
    {
        
	}
	
	void FixedUpdate () 
    {
        // Fraction left, e.g. after setMaxValue(5) this is 0.2, so mCurValue 2.5 gives p = 0.5 and
        // the overlay is clipped to half height.
        float p = mCurValue * mOneDivMaxValue;

        mClipTopRight = new Vector2(1, p);
        mProgressSprite.clipTopRight = mClipTopRight;

	}

    public void setBuffType(PowerupType powerupType)
    {
        for (int i = 0; i < 4; i++)
        {
            // Matches the index of the highest set bit. A value of 4 gives i = 2 ("Coin_0"), and
            // so does 5. A value of 0, or one with bits above the fourth, leaves both sprites
            // unchanged.
            if (((int)powerupType >> i) == 1)
            {
                mSprite				.SetSprite(mSpriteNames[i]);
                mProgressSprite		.SetSprite(mSpriteNames[i]);
                break;
            }
        }
    }
    public void reset()
    {
        // Both values are 1, so the next FixedUpdate keeps the overlay at full height.
        mOneDivMaxValue = 1;
        mCurValue = 1;
        mProgressSprite.clipTopRight = Vector2.one;
        mTextMesh.text = string.Empty;
    }

    public void setText(string text)
    {
        mTextMesh.text = text;
    }

    public void setMaxValue(float maxValue, bool setCurValueToMAX = true)
    {
        mOneDivMaxValue = 1 / maxValue;
        if (setCurValueToMAX)
        {
            mCurValue = maxValue;
        }
    }

    public void setCurValue(float curValue)
    {
        mCurValue = curValue;
    }

    public void showText(bool visible)
    {
        mTextMesh.gameObject.SetActive(visible);
    }

    public void copy(BuffIndicator other)
    {
        mOneDivMaxValue = other.mOneDivMaxValue;
        mTextMesh.text = other.mTextMesh.text;
        mCurValue = other.mCurValue;
        mSprite.spriteId = other.mSprite.spriteId;
        mProgressSprite.spriteId = other.mProgressSprite.spriteId;
        mClipTopRight = other.mClipTopRight;
        // Applies the copied clip at once instead of waiting for the next FixedUpdate.
        mProgressSprite.clipTopRight = mClipTopRight;
    }
}
