/*
 * Leaves fading afterimages behind the object. Every mShadowTrailInterval seconds, it places a
 * pooled ShadowTrail at the object's position and gives it the current sprite frame of the first
 * child tk2dSprite, one sorting step behind. Each copy then receives the scale, alpha and color
 * ranges and the fade duration. With mUseAddictiveMaterial on, the copy's renderer gets the
 * material created in Awake.
 */
using UnityEngine;

public class BehaviorShadowTrail : MonoBehaviour
{
	public GameObject mShadowTrailPrefab;
	public float mShadowTrailInterval = 0.05f;
	public float mShadowTrailFadeDuration = 0.2f;

	public Vector3 mShadowTrailInitialScale = Vector3.one;
	public Vector3 mShadowTrailFinalScale = Vector3.one;

	public float mShadowTrailInitialAlpha = 1.0f;
	public float mShadowTrailFinalAlpha = 1.0f;

	public Color mInitialColor = Color.white;
	public Color mFinalColor = Color.white;

	public bool mUseAddictiveMaterial = false;

	private float mShadowTrailTimer = 0.0f;

	private Transform mTransform;

	private Material mAddictiveMaterial;

	private void Awake()
	{
		mTransform = transform;

		// Built once from a shader looked up by name; every trail this component spawns gets this
		// same Material instance.
		mAddictiveMaterial = new Material(Shader.Find("SELDELOR/AdditiveVertexColor"));
	}

	private void Update()
	{
		if( mShadowTrailPrefab != null )
		{
			mShadowTrailTimer += Time.deltaTime;
			// Subtracting the interval keeps the leftover time, but at most one copy spawns per
			// frame. With an interval of 0.05 and a frame of 0.12, one copy spawns and 0.07
			// carries over, so the next frame spawns another.
			if( mShadowTrailTimer > mShadowTrailInterval )
			{
				mShadowTrailTimer -= mShadowTrailInterval;

				GameObject newShadowTrailObj = ObjectPool.instance.GetObjectForType( mShadowTrailPrefab, mTransform.parent, false );
				ShadowTrail newShadowTrail = newShadowTrailObj.GetComponent<ShadowTrail>();

				Transform newTransform = newShadowTrail.transform;
				newTransform.localPosition = mTransform.localPosition;

				// Set sprite
				tk2dSprite sourceSprite = GetComponentInChildren<tk2dSprite>();
				
				newShadowTrail.mTargetSprite = sourceSprite;
				newShadowTrail.mSprite.Collection = sourceSprite.Collection;
				string spriteName = sourceSprite.CurrentSprite.name;
				newShadowTrail.mSprite.SetSprite(spriteName);
				// One sorting step lower, so the copy draws behind the source sprite.
				newShadowTrail.mSprite.SortingOrder = sourceSprite.SortingOrder-1;


				if( mUseAddictiveMaterial )
				{
					// The flag is set in both branches because pooled trails may still carry the
					// setting from their last use.
					newShadowTrail.mSprite.mIgnoreMaterialChange = true;
					// The material takes the first texture of the copied sprite's collection.
					mAddictiveMaterial.mainTexture = newShadowTrail.mSprite.Collection.textures[0];
					newShadowTrail.mSprite.renderer.material = mAddictiveMaterial;
				}
				else
				{
					newShadowTrail.mSprite.mIgnoreMaterialChange = false;
				}

				Transform mSpriteTransform = sourceSprite.transform;
				// When the sprite is on a child, its offset and rotation (such as the tilt from
				// BehaviorRotate) are copied onto the afterimage.
				if( mSpriteTransform != mTransform )
				{
					Transform shadowSpriteTransform = newShadowTrail.mSprite.transform;
					shadowSpriteTransform.localPosition = mSpriteTransform.localPosition;
					shadowSpriteTransform.localRotation = mSpriteTransform.localRotation;
				}

				newShadowTrail.setData( mShadowTrailInitialScale, mShadowTrailFinalScale, 
				mShadowTrailInitialAlpha, mShadowTrailFinalAlpha,
				mInitialColor, mFinalColor);


				newShadowTrail.mTrailDuration = mShadowTrailFadeDuration;
			}
		}
	}
}
