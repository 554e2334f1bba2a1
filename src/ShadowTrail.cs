/*
 * An afterimage that fades out behind a target sprite. setData sets the start and end scale, color
 * and alpha, and Update blends between them over mTrailDuration seconds before returning the
 * object to the pool.
 */
using UnityEngine;
using Holoville.HOTween;

public class ShadowTrail : MonoBehaviour
{
	public tk2dSprite mSprite;
	public float mTrailDuration = 0f;

	public Vector3 mInitialScale = Vector3.one;
	public Vector3 mFinalScale = Vector3.one;
	
	public float mInitialAlpha = 1f;
	public float mFinalAlpha = 1f;
	
	public Color mInitialColor = Color.white;
	public Color mFinalColor = Color.white;

	public tk2dSprite mTargetSprite = null;

	private float mTimer = 0f;

	private Color mColor;

	private Transform mCacheTransform = null;

	public Transform cacheTransform
	{
		get
		{
			if( mCacheTransform == null )
			{
				mCacheTransform = transform;
			}
			return mCacheTransform;
		}
	}
	
	private void Awake()
	{
		mColor = mSprite.color;
	}

	public void setData(Vector3 initialScale, Vector3 finalScale,
	                    float initialAlpha, float finalAlpha,
	                    Color initialColor, Color finalColor)
	{
		mInitialScale = initialScale;
		mFinalScale = finalScale;
		mInitialAlpha = initialAlpha;
		mFinalAlpha = finalAlpha;
		mInitialColor = initialColor;
		mFinalColor = finalColor;

		cacheTransform.localScale = initialScale;

		mColor.a = initialAlpha;
		mSprite.color = mColor;
	}
	
	private void Update()
	{
		// One below the target's order so the trail draws behind it.
		mSprite.SortingOrder = mTargetSprite.SortingOrder - 1;

		mTimer += Time.deltaTime;
		// E.g. a 0.5 s duration gives progress 0.5 after 0.25 s; Lerp clamps values past 1.
		float progress = mTimer / mTrailDuration;

		cacheTransform.localScale = Vector3.Lerp(mInitialScale, mFinalScale, progress);

		mColor = Color.Lerp(mInitialColor, mFinalColor, progress);
		// Alpha is blended separately, overriding the alpha that Color.Lerp produced.
		mColor.a = Mathf.Lerp(mInitialAlpha, mFinalAlpha, progress);
		mSprite.color = mColor;

		if (mTimer >= mTrailDuration)
		{
			// Reset before pooling so a reused trail starts from the beginning.
			mTimer = 0;
			ObjectPool.instance.PoolObject(gameObject);
		}
	}
}
