/*
 * Runs a character's melee or ranged attacks on a timer. attack() checks the cooldown, chooses
 * ground or air data and sets two times: when the hit window opens and when it closes. Update
 * polls those times every frame. Inside the window it calls atkMelee, which hits what overlaps a
 * box, or atkRange, which launches a pooled projectile and schedules the next shot of a ranged
 * combo by rewriting the same times. Setting mLastAttackDelayTime to positive infinity cancels the
 * window, and every path uses it, including the interrupt event from Movable subscribed in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BehaviorAttack : MonoBehaviour
{
    [HideInInspector]
	public bool mCanAttack = true;
	public LayerMask mAttackMask;

    public Action<int> EvtOnAttack;
    public Action EvtOnDeflectBullet;

    /// <summary>
    /// Time of the last accepted attack() call. It drives the cooldown and is also the base time
    /// for later shots in a ranged combo.
    /// </summary>
    private float mLastAttackTime = 0;
    /// <summary>
    /// Time from which Update fires the attack. Positive infinity means idle.
    /// </summary>
    private float mLastAttackDelayTime = float.PositiveInfinity;
    /// <summary>
    /// Time after which Update cancels the window instead of firing.
    /// </summary>
    private float mLastAttackEndTime = float.PositiveInfinity;

    public string mAttackButtonDown;
	public string mAttackButtonUp;

	private MovableAnimationController mAnimationController;
	private MovableAudioController mAudioController;
    private Movable mMovable;
    private Transform mTransform;
	/// <summary>
	/// Objects already hit in the current attack, so each is hit only once across the frames of a
	/// window. attack() and scanLowerObstacle clear it.
	/// </summary>
	private List<GameObject> mAttackedObjects = new List<GameObject>();
	/// <summary>
	/// Index of the next grounded melee entry. It wraps around the melee list and is the value
	/// passed to EvtOnAttack.
	/// </summary>
	private int mAttackIndex = 0;

	public class AttackData
	{
		/// <summary>
		/// Minimum seconds between accepted attack() calls while this entry is the one looked up.
		/// On the air data, zero means the air variant is skipped and the ground list is used.
		/// </summary>
		public float mResetDuration;
	}
	
	[System.Serializable]
	public class MeleeAttackData : AttackData
	{
		/// <summary>
		/// Seconds after attack() until the hit window opens. For example, start 0.2 and end 0.1
		/// with attack() at t=5 give a window of 5.2 to 5.3.
		/// </summary>
		public float mAttackStart;
		/// <summary>
		/// Length of the hit window in seconds, counted from mAttackStart.
		/// </summary>
		public float mAttackEnd;
		/// <summary>
		/// Hit box corners are offsets added to the world position in atkMelee.
		/// </summary>
		public Vector2 mHitBoxStart = -Vector2.one;
		public Vector2 mHitBoxEnd = +Vector2.one;
	}

	[System.Serializable]
	public class RangeAttackData : AttackData
	{
		/// <summary>
		/// Seconds after the attack time before this shot launches.
		/// </summary>
		public float mLaunchTime;
		/// <summary>
		/// Offset added to the attacker's local position to place the projectile.
		/// </summary>
		public Vector2 mLaunchPosition;
		public AudioClip mFireSound;
	}

	public bool mIsMelee = true;
	public List<MeleeAttackData> mMeleeAttackDataList = new List<MeleeAttackData>();
	public List<RangeAttackData> mRangeAttackDataList = new List<RangeAttackData>();
	public MeleeAttackData mAirMeleeAttackData;
	public RangeAttackData mAirRangeAttackData;
	public float mProjectileSpeed = 15;

	public GameObject mProjectilePrefab;

    /// <summary>
    /// Position of the current shot in the ranged combo list. A grounded ranged attack resets it to
    /// 0, and atkRange advances it.
    /// </summary>
    private int mComboAttackIndex = 0;

    /// <summary>
    /// Data read by atkMelee or atkRange. It is cast to the type that matches mIsMelee.
    /// </summary>
    private AttackData mCurrentAttack;

	public void attack()
	{
		if (!mCanAttack)
		{
			return;
		}

		// The cooldown comes from entry mAttackIndex of whichever list mIsMelee selects.
		float _AttackResetDuration = mIsMelee ? mMeleeAttackDataList[mAttackIndex].mResetDuration : mRangeAttackDataList[mAttackIndex].mResetDuration;

		// Too soon, parrying or climbing rejects the call without touching any timer.
		if(Time.time - mLastAttackTime < _AttackResetDuration || mAnimationController.isParrying() || mAnimationController.isClimbing())
            return;

		// Both times start at now, then the branch below adds the start offset to the delay time.
		mLastAttackDelayTime = mLastAttackTime = Time.time;	
		if(mIsMelee)
		{
			MeleeAttackData _AttackData;		
			// The air data is used only when airborne and its reset duration is non-zero.
			if (mMovable.IsRoughlyGrounded || mAirMeleeAttackData.mResetDuration == 0)
			{
				_AttackData = mMeleeAttackDataList[mAttackIndex];
				// Wraps around the list. With 3 entries, index 2 becomes 0.
				mAttackIndex = (mAttackIndex + 1) % mMeleeAttackDataList.Count;
			}
			else
			{
				_AttackData = mAirMeleeAttackData;
			}
			
			mLastAttackDelayTime += _AttackData.mAttackStart;
			mLastAttackEndTime = mLastAttackDelayTime + _AttackData.mAttackEnd;
			mCurrentAttack = _AttackData;
		}
		else
		{
			RangeAttackData _AttackData;
			if (mMovable.IsRoughlyGrounded || mAirRangeAttackData.mResetDuration == 0)
			{
				// A grounded ranged attack always restarts the combo at its first entry.
				mComboAttackIndex = 0;
				_AttackData = mRangeAttackDataList[mComboAttackIndex];
			}
			else
			{
				_AttackData = mAirRangeAttackData;
			}
			
			mLastAttackDelayTime += _AttackData.mLaunchTime;
			// A 0.05 s window. atkRange moves the delay time on the frame it fires, so each entry
			// launches once.
			mLastAttackEndTime = mLastAttackDelayTime + 0.05f;
			mCurrentAttack = _AttackData;
		}
        // Cleared so targets hit by the previous attack can be hit again.
        mAttackedObjects.Clear();
        
        if (EvtOnAttack != null)
        {
            // NOTE: for melee, mAttackIndex indicates next attack to use.
            if (mIsMelee && mMovable.IsRoughlyGrounded)
            {
                EvtOnAttack(mAttackIndex);
            }
            else
            {
                EvtOnAttack(0);
            }
        }
        }

	/// <summary>
	/// True once the window has opened. It stays true until something resets mLastAttackDelayTime
	/// to infinity.
	/// </summary>
	public bool isAttacking()
	{
        return Time.time >= mLastAttackDelayTime;
	}

	void Awake()
	{
		mAnimationController = GetComponent<MovableAnimationController>();
		mAudioController = GetComponent<MovableAudioController>();
        mMovable = GetComponent<Movable>();
        // An interrupted action cancels any pending or running attack window.
        mMovable.EvtOnActionInterrupt += onActionInterrupt;
        mTransform = transform;
	}

    private void onActionInterrupt()
    {
        mLastAttackDelayTime = float.PositiveInfinity;
    }

	void atkMelee()
	{
		// Called every frame of the window. mAttackedObjects keeps repeated frames from hitting
		// twice.
		MeleeAttackData _MeleeAttack = (MeleeAttackData)mCurrentAttack;
		Vector2 _Position = mTransform.position;
		
		// Box corners are the data offsets plus the world position. Only layers in mAttackMask are
		// returned.
		Collider2D[] _Hits = Physics2D.OverlapAreaAll(_MeleeAttack.mHitBoxStart + _Position, _MeleeAttack.mHitBoxEnd + _Position, mAttackMask);
		foreach(Collider2D _Hit in _Hits)
		{
			// Skips self, inactive objects and objects already hit in this attack.
			if(_Hit.gameObject == gameObject || !_Hit.gameObject.activeSelf || mAttackedObjects.Contains(_Hit.gameObject))
				continue;
			
			mAttackedObjects.Add(_Hit.gameObject);
			if (_Hit.gameObject.layer == PlatformManager.DestructibleLayer)
			{
				Destructible _Destructible = _Hit.GetComponent<Destructible>();
				
				// Rage rises only when the target handled the attack and this mover is the hero.
				if (_Destructible
				    && _Destructible.handleDestructibleByAttack(mMovable) 
				    && GameManager.instance.mHero == mMovable)
				{
					GameManager.instance.increaseRage(InGameSettings.instance.mDestructibleRageIncrement);
				}
			}
			else if (_Hit.gameObject.layer == PlatformManager.MovableLayer || _Hit.gameObject.layer == PlatformManager.PlayerLayer)
            {
                BehaviorMortal _Mortal = _Hit.GetComponent<BehaviorMortal>();
				if (_Mortal
				    && _Mortal.handleAttackedByMelee(mMovable)
				    && GameManager.instance.mHero == mMovable)
				{
					GameManager.instance.increaseRage(InGameSettings.instance.mMortalRageIncrement);
				}
                
                // A hit on the Movable or Player layer also deflects a projectile on the same
                // object.
                Projectile _Projectile = _Hit.GetComponent<Projectile>();
                if (_Projectile != null)
                {
                    if (EvtOnDeflectBullet != null)
                    {
                        EvtOnDeflectBullet();
                    }
                    _Projectile.deflect();
                }
			}
		}
	}

	void atkRange()
	{
		RangeAttackData _RangeAttack = (RangeAttackData)mCurrentAttack;
        // The projectile is parented to the attacker's parent, so both local positions share one
        // space.
        GameObject _ProjectileGO = ObjectPool.instance.GetObjectForType(mProjectilePrefab, mTransform.parent, false);
        Projectile _Projectile = _ProjectileGO.GetComponent<Projectile>();
        _Projectile.setProjectileProperties(mMovable, true);

        _Projectile.mTransform.localPosition = mTransform.localPosition + (Vector3)_RangeAttack.mLaunchPosition;
        _Projectile.mTransform.localRotation = Quaternion.identity;
		
		if (_RangeAttack.mFireSound != null)
		{
			mAudioController.getAudioSource().PlayOneShot(_RangeAttack.mFireSound);
		}
        
        BehaviorMove _Move = GetComponent<BehaviorMove>();
        // Fires left only when a BehaviorMove exists and is not moving right; otherwise it fires
        // right.
        int _MoveDir = _Move != null && _Move.MoveRight == false ? -1 : 1;
		// In scan mode the shot aims at the chosen destructible, or at its HeadPos if it is a
		// Movable. With nothing found it flies straight like a normal shot.
		if(mScanAttack)
		{
            GameObject _Go = scanLowerObstacle();
            if (_Go != null)
            {
                Vector2 _Target = _Go.transform.localPosition;
                Movable _Movable = _Go.GetComponent<Movable>();
                if (_Movable != null)
                {
                    _Target = _Movable.HeadPos;
                }
                
                Vector2 _SelfPos = _Projectile.mTransform.localPosition;
                Vector2 _Velocity = _Target - _SelfPos;
                _Velocity.Normalize();
                
                _Projectile.mRigidBody.velocity = _Velocity * mProjectileSpeed;
                if (_Projectile.mTransform != null)
                {
                    Vector3 _Angle = Vector3.zero;
                    // The sprite turns to face its velocity. For example, velocity (0,1) gives 90
                    // degrees.
                    _Angle.z = Mathf.Atan2(_Velocity.y, _Velocity.x) * Mathf.Rad2Deg;
                    _Projectile.mTransform.localRotation = Quaternion.Euler(_Angle);
                }
            }
            else
            {
                _Projectile.mRigidBody.velocity = new Vector2(mProjectileSpeed * _MoveDir, 0);
            }
		}
		else
		{
			_Projectile.mRigidBody.velocity = new Vector2(mProjectileSpeed * _MoveDir, 0);
		}

        // Ground combos continue shot by shot; an air shot fires once.
        if (!mAnimationController.isAirAttacking())
        {
            // With 3 entries, index 2 wraps to 0, which ends the combo.
            mComboAttackIndex = (mComboAttackIndex + 1) % mRangeAttackDataList.Count;
            if (mComboAttackIndex == 0)
            {
                // end of the combo, you cannot attack until you hit the ground
                mLastAttackDelayTime = float.PositiveInfinity;
                return;
            }
            // The next shot is timed from the original attack time. For example, an attack at t=10
            // and a next-entry launch time of 0.4 fire at 10.4, with a 0.1 s window.
            mLastAttackDelayTime = mLastAttackTime;
            mCurrentAttack = mRangeAttackDataList[mComboAttackIndex];
            mLastAttackDelayTime += mRangeAttackDataList[mComboAttackIndex].mLaunchTime;
            mLastAttackEndTime = mLastAttackDelayTime + 0.1f;
        }
        else
        {
            mLastAttackDelayTime = float.PositiveInfinity;
        }
	}

	/// <summary>
	/// Returns the overlapping destructible with the smallest world x whose mAttackDestructMask
	/// shares a bit with this mover's type, or null. It reuses and clears mAttackedObjects as a set
	/// of already-seen objects.
	/// </summary>
	private GameObject scanLowerObstacle()
	{
		mAttackedObjects.Clear();
		Vector2 _Position = mTransform.position;
		
		Collider2D[] _Hits = Physics2D.OverlapAreaAll(mScanBoxStart + _Position, mScanBoxEnd + _Position, mAttackMask);
		
		float _MinxX = float.PositiveInfinity;
		GameObject _LowerObject = null;
		foreach(Collider2D _Hit in _Hits)
		{
			GameObject _Go = _Hit.gameObject;
			
			if(_Go == gameObject || !_Go.activeSelf || mAttackedObjects.Contains(_Go))
				continue;
			
			mAttackedObjects.Add(_Go);
            
            Destructible _Destructible = _Go.GetComponent<Destructible>();
            if(_Destructible == null)
                continue;
            
            // Bitwise test: no shared bit means this mover cannot target it.
            if ((_Destructible.mAttackDestructMask & mMovable.mType) == 0)
            {
                continue;
            }
            
			float _LowerPointX = _Hit.transform.position.x;
			if(_LowerPointX < _MinxX)
			{
				_MinxX = _LowerPointX;
				_LowerObject = _Go;
			}
		}
		
		return _LowerObject;
	}
    
    /// <summary>
    /// Scan box corners, as offsets from the world position.
    /// </summary>
    public Vector2 mScanBoxStart = Vector2.zero;
    public Vector2 mScanBoxEnd = Vector2.one;
    public bool mScanAttack;
    public bool mDeflectProjectile;
	
	void Update()
	{
		// Infinity never passes this test, so idle characters do no attack work.
		if (Time.time >= mLastAttackDelayTime)
		{
            if (Time.time > mLastAttackEndTime || mMovable.IsWalled)
            {
                // attack action on floor, movable is walled, stop the action to avoid wall gliching
                mLastAttackDelayTime = float.PositiveInfinity;
            }
            else if(mIsMelee)
            {
				atkMelee();
			}
			else
			{
				atkRange();
			}
		}
	}
}
