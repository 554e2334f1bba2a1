/*
 * Keeps a platform's trail visible after the platform goes. onDetach reparents the trail one level
 * up and starts a timer, and once the timer passes the trail's time the trail is pooled. While
 * enabled, it turns off PlatformManager's position reset.
 */
using UnityEngine;

public class PlatformTrailRenderer : MonoBehaviour {
	private TrailRenderer mTrailRenderer;
	/// <summary>
	/// Infinity keeps Update idle until onDetach resets the timer to zero.
	/// </summary>
	private float mTimer = float.PositiveInfinity;

	void Awake() {
		mTrailRenderer = GetComponent<TrailRenderer>();
	}

	public void onDetach() {
		transform.parent = transform.parent.parent;
		mTimer = 0;
	}

	void Update() {
		if(mTimer < mTrailRenderer.time){
			mTimer += Time.deltaTime;
			if(mTimer > mTrailRenderer.time){
				ObjectPool.instance.PoolObject(gameObject, true);
			}
		}
	}

	void OnEnable()
	{
		PlatformManager.instance.disableResetPosition();
	}

	void OnDisable()
	{
		PlatformManager.instance.enableResetPosition();
	}
}
