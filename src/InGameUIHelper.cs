/*
 * Provides shared press feedback for tk2d buttons. On press it plays the button sound and shrinks
 * each direct child of the item to mButtonPressedScale in x and y; on release it resets those
 * children to unit scale.
 */
using UnityEngine;

public class InGameUIHelper : MonoBehaviour {
	public AudioController mAudioController;
	public float mButtonPressedScale = 0.9f;
	
	public static InGameUIHelper instance { get; private set; }
	
	void Awake() {
		instance = this;
	}
	
	public void buttonDownImp(tk2dUIItem item) {
		mAudioController.PlayButtonSFX();
		
		Transform parentTransform = item.transform;
		for(int i = 0; i < parentTransform.childCount; ++i) {
			// Only direct children are scaled, and z stays at 1.
			parentTransform.GetChild(i).localScale = new Vector3(mButtonPressedScale, mButtonPressedScale, 1f);
		}
	}
	
	public void buttonUpImp(tk2dUIItem item) {
		Transform parentTransform = item.transform;
		
		for(int i = 0; i < parentTransform.childCount; ++i) {
			parentTransform.GetChild(i).localScale = Vector3.one;
		}
	}
}
