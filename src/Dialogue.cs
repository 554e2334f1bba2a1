/*
 * Shows a single dialogue box over gameplay. onEnter freezes time by setting Time.timeScale to 0
 * and shows the box; onExit restores the saved scale and hides it. setPosition takes a point seen
 * by the main camera, maps it through viewport space onto the UI camera and into the box's local
 * space, then adds mOffset. setDialogueKey fills the box with localized text. Awake publishes the
 * static instance and starts the box hidden.
 */
using UnityEngine;


public class Dialogue : MonoBehaviour {
	public GameObject mDialogueGO;
	public Transform mDialogueTransform;
	public tk2dTextMesh mDialogueTextMesh;
	public Vector2 mOffset = new Vector2(0.25f, 0.25f);

	private Camera mUICamera;
	private bool mPause;
	/// <summary>
	/// Holds the time scale that was active before pausing, so a scene running at 0.5 returns to
	/// 0.5 on exit rather than to 1.
	/// </summary>
	private float mUnpausedTimeScale = 1f;
	
	public static Dialogue instance { private set; get; }
	
	
	public void Awake() {
		instance = this;
		mUICamera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		mDialogueGO.SetActive(false);
	}
	
	private void onPause() {
		// This guard stops a second onEnter from saving the already-zero scale, which would leave
		// time frozen after onExit.
		if(mPause) { return; }
		
		mUnpausedTimeScale = Time.timeScale;
		Time.timeScale = 0f;
		mPause = true;
	}
	
	private void onUnpause() {
		if(!mPause) { return; }
		
		Time.timeScale = mUnpausedTimeScale;
		mPause = false;
	}

	public void onEnter() {
		onPause();
		mDialogueGO.SetActive(true);
	}

	public void onExit() {
		onUnpause();
		mDialogueGO.SetActive(false);
	}

	public void setPosition(Vector3 pos) {
		// The Vector3 argument is narrowed to a Vector2 here, so its z value is dropped before the
		// conversion.
		mDialogueTransform.localPosition = (Vector3)(convertPositionToThisObjectSpace(pos) + mOffset);
	}
	
	public void setDialogueKey(string dialogueKey) {
		mDialogueTextMesh.text = LanguageManager.Instance.GetTextValue(dialogueKey);
	}
	
	private Vector2 convertPositionToThisObjectSpace(Vector2 pos) {
		// Convert to viewport space
		Vector2 posViewport = (Vector2)Camera.main.WorldToViewportPoint(pos);
		
		// Convert to world space
		Vector2 posWorldSpace = (Vector2)mUICamera.ViewportToWorldPoint(posViewport);
		
		// Convert to gameObject space
		posWorldSpace = (Vector2)mDialogueGO.transform.InverseTransformPoint(posWorldSpace);
		
		return posWorldSpace;
	}
}
