/*
 * Tilts the child sprite to match the ground. FixedUpdate picks a target angle from the floor
 * normal when the object is roughly grounded, or the fixed mAirAngle in the air. Update eases the
 * sprite toward that angle, and disable snaps it back to no rotation.
 */
using UnityEngine;

public class BehaviorRotate : MonoBehaviour 
{
	public float mAirAngle = 30;
	private Transform mSpriteTransform;
	private Quaternion mTargetRotation;
	private Movable mMovable;
	
	private void Awake() {
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		mSpriteTransform = sprite.transform;
		mMovable = GetComponent<Movable>();
	}
	
	private void OnDisable() {
		mTargetRotation = Quaternion.identity;
		mSpriteTransform.localRotation = Quaternion.identity;
	}
	
	private void FixedUpdate() {
		// Atan2(x, y) measures the normal's tilt from vertical: a flat normal (0, 1) gives 0
		// degrees.
		float angle = mMovable.IsRoughlyGrounded ? Mathf.Atan2(mMovable.FloorNormal.x, mMovable.FloorNormal.y) * Mathf.Rad2Deg : mAirAngle;
		mTargetRotation = Quaternion.AngleAxis(angle, Vector3.back);
	}
	
	private void Update() {
		// Each frame moves a fraction 10 × deltaTime of the way, about 0.17 at 60 frames per
		// second.
		mSpriteTransform.localRotation = Quaternion.Lerp(mSpriteTransform.localRotation, mTargetRotation, 10 * Time.deltaTime);
	}
}
