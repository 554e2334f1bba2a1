/*
 * Raises the global rage charge rate to the configured value for the buff's duration and restores
 * it through GameManager on exit. A transfer only changes the owner because the rate is held
 * globally.
 */
using UnityEngine;

public class PowerupRageMeterChargeRateUp : PowerupBuffBase 
{
	public override void onEnter()
	{
        setBuffDuration(PowerupSettings.instance.mRageChargeRateEnchanceData.duration);
		GameManager.instance.mRageChargeRate = PowerupSettings.instance.mRageChargeRateEnchanceData.rageChargeRate;
	}
	
	public override void onUpdate()
	{
	}
	
	public override void onExit()
	{
		GameManager.instance.resetRageChargeRate();
	}

	public override void onTransferBuff( BehaviorBuff buff)
	{
		mBehaviorBuff = buff;
	}
}
