/*
 * Ends the shield after a set number of blocks rather than by time. The count comes from settings
 * on entry, and each minusCount call uses one. update shows the remainder on the buff indicator,
 * and isBuffEnd reports true once the count reaches zero.
 */
using UnityEngine;

public class PowerupShield : PowerupBuffBase 
{
    private int mBlockCount = 1;
	public override void onEnter()
	{
        mBlockCount = PowerupSettings.instance.mShieldData.blockCount;
	}
	
	public override void onUpdate()
	{
	}
	
	public override void onExit()
	{
	}

    public override void update()
    {
        mBehaviorBuff.mBuffIndicator.setText(mBlockCount.ToString());
    }

    public override bool isBuffEnd()
    {
        if (mBlockCount <= 0)
        {
            return true;
        }

        return false;
    }

    public void minusCount()
    {
        mBlockCount--;

    }

	public override void onTransferBuff( BehaviorBuff  buff)
	{
		mBehaviorBuff = buff;
	}
}
