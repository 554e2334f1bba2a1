/*
 * Boss movement that attacks the hero when the hero is within mHeroGap, stops horizontal motion
 * when the hero is level or behind, and otherwise uses BehaviorMove's movement.
 */
using UnityEngine;

public class BehaviorBoss : BehaviorMove
{
	public float mHeroGap = 1;

	private BehaviorAttack mAttackBehavior;
	private Rigidbody2D mRigidbody;

	void Awake()
	{ 
		mRigidbody = rigidbody2D;
		mAttackBehavior = GetComponent<BehaviorAttack>();
	}

	public override void updateBehavior ( Movable _Target )
	{
		if(GameManager.instance.mHero != null)
		{
			Vector2 _HeroGap = GameManager.instance.mHero._Transform.localPosition - _Target._Transform.localPosition;

			// The y gap is not absolute, so a hero at any depth below also passes.
			if(Mathf.Abs(_HeroGap.x) <= mHeroGap && _HeroGap.y <= mHeroGap)
			{
				mAttackBehavior.attack();
			}

			if(_HeroGap.x <= 0)
			{
                Vector2 _Velocity = mRigidbody.velocity;

                _Velocity.x = 0;
                mRigidbody.velocity = _Velocity;
			}

			// Base movement runs only when the hero is more than mHeroGap ahead on x, or when
			// there is no hero.
			if(_HeroGap.x <= mHeroGap)
				return;
		}

		base.updateBehavior(_Target);
	}
}
