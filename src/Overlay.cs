/*
 * Draws a second tk2d sprite over a base sprite. It copies the base's sorting layer, sits one
 * sorting order above it, matches its local position and sprite collection, and tints itself with
 * mOverlayColor. An optional custom shader gets its own material textured with the collection's
 * first texture. Each LateUpdate keeps the order one above the base and can copy the base's sprite
 * id and rotation.
 */
using UnityEngine;

public class Overlay : MonoBehaviour {
	public Color mOverlayColor = Color.white;

	[SerializeField]
	protected tk2dSprite mBaseSprite;
	[SerializeField]
	protected tk2dSprite mOverlaySpite;

	public bool mPulseUseBaseSpriteSpriteId;
	public bool mPulseUseBaseSpriteRotation;
	
	protected Transform mBaseSpriteTransform;
	protected Transform mOverlaySpriteTransform;
	
	public Shader mCustomShader;
	protected Material mCustomShaderMaterial;

	protected virtual void Awake() {
		mOverlaySpriteTransform = mOverlaySpite.transform;

		if(mBaseSprite != null) {
			// This runs before the custom material exists, so the material's texture is set
			// separately below.
			setBaseSprite(mBaseSprite);
		}
		
		if(mCustomShader != null){
			mCustomShaderMaterial = new Material(mCustomShader);
			// Uses the first texture of the overlay's current collection, which setBaseSprite has
			// already set when a base sprite was assigned.
			mCustomShaderMaterial.mainTexture = mOverlaySpite.Collection.textures[0];
			mOverlaySpite.mIgnoreMaterialChange = true;
			mOverlaySpite.renderer.material = mCustomShaderMaterial;
		}
		mOverlaySpite.color = mOverlayColor;
	}

	public void setBaseSprite (tk2dSprite sprite)
	{
		mBaseSprite = sprite;
		mBaseSpriteTransform = mBaseSprite.transform;
		mOverlaySpite.renderer.sortingLayerName = mBaseSprite.renderer.sortingLayerName;
		mOverlaySpite.SortingOrder = mBaseSprite.SortingOrder + 1;
		mOverlaySpriteTransform.localPosition = mBaseSpriteTransform.localPosition;
		// Also retextures the custom material when one exists, so later calls keep the shader in
		// step with the new base.
		setSpriteCollection(sprite.Collection);
	}

	void setSpriteCollection (tk2dSpriteCollectionData collection)
	{
		mOverlaySpite.Collection = collection;
		if (mCustomShaderMaterial != null) {
			mCustomShaderMaterial.mainTexture = collection.textures[0];
		}
	}

	void LateUpdate() {
		// Reapplied every frame because the base's sorting order can change after setup, and the
		// overlay must stay directly above it.
		mOverlaySpite.SortingOrder = mBaseSprite.SortingOrder + 1;
		if (mPulseUseBaseSpriteSpriteId) {
			mOverlaySpite.spriteId = mBaseSprite.spriteId;
		}
		
		if (mPulseUseBaseSpriteRotation) {
			mOverlaySpriteTransform.localRotation = mBaseSpriteTransform.localRotation;
		}
	}
}
