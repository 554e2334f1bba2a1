/*
 * Gives the buff holder a trigger circle that follows it while the coin magnet buff lasts. The
 * child object is created on first entry and reused after that. Each entry reactivates it,
 * re-parents it and applies the current magnetRadius. Exit only deactivates it, and a buff
 * transfer moves it under the new holder.
 */
using UnityEngine;

public class PowerupCoinMagnet : PowerupBuffBase
{
    private GameObject mCoinMagnetBuffObject = null;
    private CircleCollider2D mCircleCollider2D = null;
    

    public override void onEnter()
	{
        setBuffDuration(PowerupSettings.instance.mCoinMagnetData.duration);

        if (mCoinMagnetBuffObject == null)
        {
            mCoinMagnetBuffObject = new GameObject("CoinMagnetBuffObject", typeof(CircleCollider2D));
            mCircleCollider2D = mCoinMagnetBuffObject.collider2D as CircleCollider2D;
            mCircleCollider2D.isTrigger = true;
        }

        mCoinMagnetBuffObject.SetActive(true);
        resetTransformParent();
        mCircleCollider2D.radius = PowerupSettings.instance.mCoinMagnetData.magnetRadius;
	}

    public void resetTransformParent()
    {
        Transform myTransform = mCoinMagnetBuffObject.transform;
        myTransform.parent = mBehaviorBuff.transform;
        myTransform.localPosition = new Vector3(0, 0.7f, 0);
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = Vector3.one;
        // Copying the holder's layer makes the trigger collide by the same layer rules as the
        // object it is attached to.
        mCoinMagnetBuffObject.layer = mBehaviorBuff.gameObject.layer;
    }

	public override void onUpdate()
	{
	}
	
	public override void onExit()
	{
        mCoinMagnetBuffObject.SetActive(false);
	}

	public override void onTransferBuff( BehaviorBuff  buff)
	{
		mBehaviorBuff = buff;

        resetTransformParent();
	}
}
