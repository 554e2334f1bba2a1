/*
 * A single-projectile super. The super animation and spark play while the banner is shown. Once
 * time resumes, one slash wave is launched at an offset from the character, moving right at
 * mSlashSpeed and owned by its movable.
 */
using UnityEngine;

public class BehaviorSuperSlash : BehaviorSuper {

    public GameObject mSlashWave;
    public Vector2 mSlashWavePos;
    public float mSlashSpeed = 6f;

	protected override void Awake() {
		base.Awake();
	}

	protected override void onBegin() {
		mAnimationController.playSuperClip(mSuperAnimation);
		GameObject sparkEffect = ObjectPool.instance.GetObjectForType(mSparkEffect, mMovable._Transform);
		sparkEffect.transform.localPosition = mSparkEffectPos;
	}

	protected override void onUnpause() {
		GameObject slashWave = ObjectPool.instance.GetObjectForType (mSlashWave, mMovable._Transform.parent);
		slashWave.transform.localPosition = mMovable._Transform.localPosition + (Vector3)mSlashWavePos;
		slashWave.rigidbody2D.velocity = new Vector2 (mSlashSpeed, 0);

		Projectile projectile = slashWave.GetComponent<Projectile> ();
		projectile.setProjectileProperties (mMovable, false);

		BehaviorShadowTrail shadow = slashWave.GetComponent<BehaviorShadowTrail>();
        // Enables the wave's own shadow trail; the character's trail is left as it was.
        shadow.enabled = true;
	}
}
