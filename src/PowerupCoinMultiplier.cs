/*
 * Attaches a reused trigger circle to the buff holder while the coin multiplier buff lasts. Unlike
 * the magnet, the radius is fixed at 1.0 when the object is first created, and the object is
 * re-parented before it is reactivated. Exit deactivates it, and a transfer moves it to the new
 * holder.
 */
using UnityEngine;

public class PowerupCoinMultiplier : PowerupBuffBase
{
    private GameObject mCoinMultiplierBuffObject = null;
    private CircleCollider2D mCircleCollider2D = null;
    

    public override void onEnter()
	{
        setBuffDuration(PowerupSettings.instance.mCoinMultiplierData.duration);

        if (mCoinMultiplierBuffObject == null)
        {
            mCoinMultiplierBuffObject = new GameObject("CoinMultiplierBuffObject", typeof(CircleCollider2D));
            mCircleCollider2D = mCoinMultiplierBuffObject.collider2D as CircleCollider2D;
            mCircleCollider2D.isTrigger = true;
            mCircleCollider2D.radius = 1.0f;
        }
        
        resetTransformParent();
        mCoinMultiplierBuffObject.SetActive(true);
	}

    public void resetTransformParent()
    {
        Transform myTransform = mCoinMultiplierBuffObject.transform;
        myTransform.parent = mBehaviorBuff.transform;
        myTransform.localPosition = new Vector3(0, 0.7f, 0);
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = Vector3.one;
        // The circle sits 0.7 units above the holder's origin with unit scale and uses the
        // holder's layer for its collision filtering.
        mCoinMultiplierBuffObject.layer = mBehaviorBuff.gameObject.layer;
    }

	public override void onUpdate()
	{
	}
	
	public override void onExit()
	{
        mCoinMultiplierBuffObject.SetActive(false);
	}

	public override void onTransferBuff( BehaviorBuff  buff)
	{
		mBehaviorBuff = buff;

        resetTransformParent();
	}
}
