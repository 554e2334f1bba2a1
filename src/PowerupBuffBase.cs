/*
 * Gives every timed powerup buff a shared countdown that is mirrored onto the owning behaviour's
 * buff indicator. Subclasses supply the enter, update, exit and transfer hooks. setBehaviorBuff
 * must be called before setBuffDuration or update, since both go through
 * mBehaviorBuff.mBuffIndicator.
 */
using UnityEngine;

public abstract class PowerupBuffBase
{
    protected BehaviorBuff mBehaviorBuff;

    public abstract void onEnter();
    public abstract void onUpdate();
    public abstract void onExit();
    public abstract void onTransferBuff(BehaviorBuff buff);

    float mTimer;
    public void setBehaviorBuff(BehaviorBuff behaviorBuff)
    {
        this.mBehaviorBuff = behaviorBuff;
        
    }
    public void setBuffDuration(float buffDuration)
    {
        mTimer = buffDuration;
        // Also sets the indicator's current value to the full duration, so its bar starts full.
        mBehaviorBuff.mBuffIndicator.setMaxValue(buffDuration); 
    }

    public virtual void update()
    {
        // Subtracts the fixed step, so the countdown is only correct if update runs once per
        // physics step. The indicator gets the raw timer value, which can go below zero.
        mTimer -= Time.fixedDeltaTime;
        mBehaviorBuff.mBuffIndicator.setCurValue(mTimer);
    }

    public virtual bool isBuffEnd()
    {
        if (mTimer <= 0)
        {
            return true;
        }
        return false;
    }

}
