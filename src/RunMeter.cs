/*
 * Places a marker sprite for each registered transform on a line from mStart to mEnd, according to
 * that target's x distance from the current ride. Awake keeps a single instance, destroys
 * duplicates, and follows ride and restart events. Each FixedUpdate scales the x gap by 1 / (kill
 * distance + 0.5), moves 10% toward that value, and lerps from mEnd to mStart. Markers stay put
 * while there is no ride.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunMeter : MonoBehaviour {
	public Vector2 mStart;
	public Vector2 mEnd;

	private class WatchInfo {
		public Transform mSpriteTransform;
		public Transform mTarget;
		/// <summary>
		/// Starts at 1 so a new marker begins at mStart and eases toward its real place. Restart
		/// sets it to 0, which is mEnd.
		/// </summary>
		public float mLastOffset = 1f;
	}

	private Transform mHeroTransform;
	private List<WatchInfo> mWatchInfoList = new List<WatchInfo>();
	
	public static RunMeter instance { get; private set; }

	void Awake() {
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		else {
			instance = this;
		}

		GameManager.instance.EvtOnRideChanged += onRideChanged;
		GameManager.instance.EvtOnRestart += onRestart;
	}

	public void register(Transform target, tk2dSpriteCollectionData collection, string spriteName, int importance) {
		WatchInfo info = new WatchInfo();

		GameObject go = new GameObject();
		go.layer = PlatformManager.UILayer;
		tk2dSprite sprite = tk2dSprite.AddComponent(go, collection, spriteName);
		// A higher importance gives a higher sorting order, so that marker draws over less
		// important ones.
		sprite.SortingOrder = 1 + importance;

		info.mSpriteTransform = go.transform;
		info.mSpriteTransform.parent = transform;
		info.mTarget = target;
		
		mWatchInfoList.Add(info);
	}

	void onRideChanged(Movable movable) {
		mHeroTransform = movable != null ? movable._Transform : null;
	}

	void onRestart() {
		foreach(WatchInfo info in mWatchInfoList) {
			info.mLastOffset = 0;
		}
	}

	void FixedUpdate () {
		if(mHeroTransform == null) { return; }

		float heroX = mHeroTransform.localPosition.x;
		// For example, a kill distance of 9.5 gives 0.1, so a target 5 units ahead of the hero
		// maps to 0.5, halfway along the line.
		float distInv = 1f / (PlatformManager.sKillDistance + 0.5f);
		foreach(WatchInfo info in mWatchInfoList) {
			float offset = (info.mTarget.localPosition.x - heroX) * distInv;
			offset = info.mLastOffset + (offset - info.mLastOffset) * 0.1f;
			info.mLastOffset = offset;

			// Vector2.Lerp clamps its factor to [0, 1]. Targets behind the hero therefore pin to
			// mEnd and targets beyond the range pin to mStart, although the stored smoothed offset
			// itself is not clamped.
			Vector3 spritePos = Vector2.Lerp(mEnd, mStart, offset);
			spritePos.z = 10f;
			info.mSpriteTransform.localPosition = spritePos;
		}
	}

	void OnDrawGizmosSelected() {
		Vector3 pos = transform.position;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(pos + (Vector3)mStart,
		                pos + (Vector3)mEnd);
	}
}
