/*
 * Keeps the box collider matching the animation: each LateUpdate it takes the size from
 * mColliderSize at the current frame index.
 */
using UnityEngine;

public class TrapObstacle : BaseTrap 
{
	public Vector2[] mColliderSize;
	private BoxCollider2D mBoxCollider = null;
	public tk2dSpriteAnimator mAnimator = null;
		
	protected override void Awake()
	{
		base.Awake();
		
		mBoxCollider = (BoxCollider2D)collider2D;
	}
	
	private void LateUpdate()
	{
		if(mAnimator != null && mAnimator.CurrentClip != null)
		{
			// Frames past the array's end reuse the last size.
			int currentFrame = Mathf.Clamp(mAnimator.CurrentFrame, 0, mColliderSize.Length - 1);
			mBoxCollider.size = mColliderSize[currentFrame];
		}
	}
}
