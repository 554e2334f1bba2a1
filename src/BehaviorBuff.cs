/*
 * Keeps the power-up buffs active on a character, together with their visuals. setActiveBuff takes
 * a shared buff instance from BuffManager, removes clashing buffs, enters the new one and
 * subscribes transferBuff to the ride-changed event. FixedUpdate ticks each buff, removes ended
 * ones and shows or hides the indicator, pulse and effect objects depending on whether any buff
 * remains. transferBuff moves the buff list and the current visual state to another Movable's
 * BehaviorBuff and re-subscribes on that one. Game over, restart and revive all clear the buffs
 * through onGameOver.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BehaviorBuff : MonoBehaviour {

    [SerializeField]
    private GameObject mBuffIndicatorPrefab;
    private GameObject mBuffIndicatorGO;
    [HideInInspector]
    public BuffIndicator mBuffIndicator;
    
    [SerializeField]
    private GameObject mPulseEffectPrefab;
    [SerializeField]
    private GameObject mPowerupEffectPrefab;
    private GameObject mPulseEffectGO;
    private GameObject mPowerupEffectGO;
    [HideInInspector]
    public BehaviorPulseEffect mPulseEffect;
    private tk2dSpriteAnimator mPowerupEffectSpriteAnimator;

    /// <summary>
    /// Local offsets from this object for the pooled indicator and the effect.
    /// </summary>
    public Vector2 mBuffIndicatorOffset = new Vector2(0, 1.7f);
    public Vector2 mBuffEffectOffset = new Vector2(0, +0.7f);
    private List<PowerupBuffBase> mActiveBuffList = new List<PowerupBuffBase>();
    public Action<PowerupType> mEvtOnBuffActivate;

    /// <summary>
    /// Private and never changed here, so setActiveBuff takes the clear-all branch.
    /// </summary>
    private bool mAllowMultiBuff = false;

    /// <summary>
    /// Returns the first active buff that is a T, or null if there is none.
    /// </summary>
    public T getActiveBuff<T>() where T : PowerupBuffBase
    {
        T _RetBuff = null;
        foreach (var _Buff in mActiveBuffList)
        {
            if (_Buff is T)
            {
                _RetBuff = (T)_Buff;
                break;
            }
        }
        return _RetBuff;
    }
    
    /// <summary>
    /// Removes one transferBuff registration per removed buff, matching the one added per buff in
    /// setActiveBuff.
    /// </summary>
    private void removeBuff(PowerupBuffBase _RemovedBuff)
    {
        GameManager.instance.EvtOnRideChanged -= transferBuff;
        mActiveBuffList.Remove(_RemovedBuff);
    }

    public void onGameOver()
    {
        // Each pass exits and removes entry 0 until the list is empty.
        while(mActiveBuffList.Count > 0)
        {
            mActiveBuffList[0].onExit();
            removeBuff(mActiveBuffList[0]);
        }
    }
    
    public void onRestart()
    {
        onGameOver();
    }

    public void setActiveBuff( PowerupType _Type )
    {
        PowerupBuffBase _Buff = null;
        // Flags are checked in this order, and the first match wins when several bits are set. If
        // none match, _Buff stays null.
        if ((_Type & PowerupType.Shield) != 0)
        {
            // The instance comes from a shared pool, so the same object is reused by every caller
            // asking for this type.
            _Buff = BuffManager.instance.getUnusedBuff<PowerupShield>();
        }
        else if ((_Type & PowerupType.RageMeterChargeRateUp) != 0)
        {
            _Buff = BuffManager.instance.getUnusedBuff<PowerupRageMeterChargeRateUp>();
        }
        else if ((_Type & PowerupType.CoinMagnet) != 0)
        {
            _Buff = BuffManager.instance.getUnusedBuff<PowerupCoinMagnet>();
        }
        else if ((_Type & PowerupType.CoinMultiplier) != 0)
        {
            _Buff = BuffManager.instance.getUnusedBuff<PowerupCoinMultiplier>();
        }
        
        if (mEvtOnBuffActivate != null)
        {
            mEvtOnBuffActivate(_Type);
        }
        
        _Buff.setBehaviorBuff(this);
        if (mAllowMultiBuff)
        {
            foreach(var _Existed in mActiveBuffList)
            {
                if (_Existed.GetType() == _Buff.GetType())
                {
                    _Existed.onExit();
                    removeBuff(_Existed);
                    break;
                }
            }
        }
        else
        {
            // Iterates backwards because removeBuff shrinks the list.
            for(int i = mActiveBuffList.Count - 1; i >= 0; --i)
            {
                PowerupBuffBase _Existed = mActiveBuffList[i];
                _Existed.onExit();
                removeBuff(_Existed);
            }
        }
        
        mBuffIndicator.reset();
        mBuffIndicator.setBuffType(_Type);
        
        _Buff.onEnter();
        mActiveBuffList.Add(_Buff);
        // One subscription is added per buff, balanced by removeBuff.
        GameManager.instance.EvtOnRideChanged += transferBuff;
        
        // Both switches match single exact values only, so combined flags change neither the
        // colour nor the clip.
        refreshPulseOverlay(_Type);
        refreshPowerupEffect(_Type);
    }

	// Use this for initialization
	void Start () {
        GameManager.instance.EvtOnGameOver += onGameOver;
        GameManager.instance.EvtOnRestart += onRestart;
        GameManager.instance.EvtOnHeroRevive += onRestart;

        setupBuffIndicator();
        setupPulseEffect();
        setupPowerupEffect();
	}
    
    private void setupBuffIndicator()
    {
        if (mBuffIndicator == null)
        {
            // Pooled, parented here, on the same layer and scaled to 0.7.
            mBuffIndicatorGO = ObjectPool.instance.GetObjectForType(mBuffIndicatorPrefab, transform, false);
            mBuffIndicatorGO.layer = transform.gameObject.layer;
            Transform _BuffTransform = mBuffIndicatorGO.transform;
            _BuffTransform.localPosition = mBuffIndicatorOffset;
            _BuffTransform.localScale = Vector3.one * 0.7f;
            mBuffIndicator = mBuffIndicatorGO.GetComponent<BuffIndicator>();
        }
        
        // Hidden until updateBuffIndicator sees an active buff.
        mBuffIndicatorGO.SetActive(false);
    }
    
    private void setupPowerupEffect()
    {
        if (mPowerupEffectGO == null)
        {
            mPowerupEffectGO = ObjectPool.instance.GetObjectForType(mPowerupEffectPrefab, transform, false);
            mPowerupEffectGO.layer = transform.gameObject.layer;
            Transform _BuffTransform = mPowerupEffectGO.transform;
            _BuffTransform.localPosition = mBuffEffectOffset;
            _BuffTransform.localScale = Vector3.one;
            mPowerupEffectSpriteAnimator = mPowerupEffectGO.GetComponent<tk2dSpriteAnimator>();
        }
        
        mPowerupEffectGO.SetActive(false);
    }
    
    private void setupPulseEffect()
    {
        if (mPulseEffect == null)
        {
            tk2dSprite _SelfSprite = GetComponentInChildren<tk2dSprite>();
            
            mPulseEffectGO = ObjectPool.instance.GetObjectForType(mPulseEffectPrefab, transform, false);
            mPulseEffectGO.layer = transform.gameObject.layer;
            Transform _BuffTransform = mPulseEffectGO.transform;
            _BuffTransform.localPosition = Vector3.zero;
            _BuffTransform.localScale = Vector3.one;
            mPulseEffect = mPulseEffectGO.GetComponent<BehaviorPulseEffect>();
            mPulseEffect.setBaseSprite(_SelfSprite);

            mPulseEffect.mPulseUseBaseSpriteSpriteId = true;
            // The pulse follows the base sprite's rotation only for the Bike type.
            mPulseEffect.mPulseUseBaseSpriteRotation = GetComponent<Movable>().mType == Movable.Type.Bike;
        }
        
        // Shown at setup; the next FixedUpdate hides it if no buff is active.
        mPulseEffectGO.SetActive(true);
    }
    
    private void refreshPulseOverlay(PowerupType _Type)
    {
        if (mPulseEffect == null)
            return;
        
        // The pulse runs from black to the buff's overlay colour.
        mPulseEffect.mPulseInitialColor = Color.black;
        switch(_Type)
        {
            case PowerupType.Shield:
            mPulseEffect.mPulseFinalColor = PowerupSettings.instance.mShieldData.overlayColor;
            break;
            
            case PowerupType.RageMeterChargeRateUp:
            mPulseEffect.mPulseFinalColor = PowerupSettings.instance.mRageChargeRateEnchanceData.overlayColor;
            break;
            
            case PowerupType.CoinMagnet:
            mPulseEffect.mPulseFinalColor = PowerupSettings.instance.mCoinMagnetData.overlayColor;
            break;
            
            case PowerupType.CoinMultiplier:
            mPulseEffect.mPulseFinalColor = PowerupSettings.instance.mCoinMultiplierData.overlayColor;
            break;
        }
        
        mPulseEffect.refresh(true);
    }
    
    private void refreshPowerupEffect(PowerupType _Type)
    {
        if (mPowerupEffectGO == null)
            return;
        
        switch(_Type)
        {
            case PowerupType.Shield:
            mPowerupEffectSpriteAnimator.Play(PowerupSettings.instance.mShieldData.effectClipName);
            break;
            
            case PowerupType.RageMeterChargeRateUp:
            mPowerupEffectSpriteAnimator.Play(PowerupSettings.instance.mRageChargeRateEnchanceData.effectClipName);
            break;
            
            case PowerupType.CoinMagnet:
            mPowerupEffectSpriteAnimator.Play(PowerupSettings.instance.mCoinMagnetData.effectClipName);
            break;
            
            case PowerupType.CoinMultiplier:
            mPowerupEffectSpriteAnimator.Play(PowerupSettings.instance.mCoinMultiplierData.effectClipName);
            break;
            
            default:
            return;
        }
    }

	void FixedUpdate () {
        // Backward loop so ended buffs can be removed in place. The survivors then get onUpdate.
        for (int i = mActiveBuffList.Count - 1; i >= 0; --i)
        {
            mActiveBuffList[i].update();
            if (mActiveBuffList[i].isBuffEnd())
            {
                mActiveBuffList[i].onExit();
                removeBuff(mActiveBuffList[i]);
            }
        }
        
        foreach (var _Buff in mActiveBuffList)
		{
            _Buff.onUpdate();
        }
        
        updateBuffIndicator();
	}

    private void updateBuffIndicator()
    {
        // All three visuals are tied to the list being non-empty.
        if (mActiveBuffList.Count > 0)
        {
            mBuffIndicatorGO.SetActive(true);
            mPulseEffectGO.SetActive(true);
            mPowerupEffectGO.SetActive(true);
        }
        else
        {
            mBuffIndicatorGO.SetActive(false);
            mPulseEffectGO.SetActive(false);
            mPowerupEffectGO.SetActive(false);
        }
    }
    
    private void transferBuff(Movable _Target)
    {
        // Unsubscribes first. A null target, or one without BehaviorBuff, leaves the buffs here
        // with no ride-change subscription.
        GameManager.instance.EvtOnRideChanged -= transferBuff;
        if (_Target == null)
            return;
        BehaviorBuff _BuffBehavior = _Target.GetComponent<BehaviorBuff>();
        if (_BuffBehavior == null)
        {
            Debug.Log("target movable doesn't have BehaviorBuff");
            return;
        }
        
        // transfer buff indicator
        if (_BuffBehavior.mBuffIndicator == null)
        {
            _BuffBehavior.setupBuffIndicator();
        }
        _BuffBehavior.mBuffIndicator.copy(mBuffIndicator);
        
        // transfer buff sprite animator
        if (_BuffBehavior.mPowerupEffectSpriteAnimator == null)
        {
            _BuffBehavior.setupPowerupEffect();
        }
        // Resumes on the same clip and frame so the effect animation carries on.
        _BuffBehavior
            .mPowerupEffectSpriteAnimator
            .PlayFromFrame(mPowerupEffectSpriteAnimator.CurrentClip, mPowerupEffectSpriteAnimator.CurrentFrame);
        
        // transfer pulse effect
        if (_BuffBehavior.mPulseEffect == null)
        {
            _BuffBehavior.setupPulseEffect();
        }
        _BuffBehavior.mPulseEffect.copy(mPulseEffect);

        // transfer buffs
        for (int i = mActiveBuffList.Count - 1; i >= 0; --i)
        {
            mActiveBuffList[i].onTransferBuff(_BuffBehavior);
            _BuffBehavior.mActiveBuffList.Add(mActiveBuffList[i]);
            mActiveBuffList.RemoveAt(i);
        }
        
        // register this function on new target
        GameManager.instance.EvtOnRideChanged += _BuffBehavior.transferBuff;
    }
}
