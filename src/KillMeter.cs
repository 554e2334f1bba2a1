/*
 * Shows the kill count and pulses a target on each kill. Awake subscribes to the kill event and
 * builds one paused, reusable From tween: it starts the target at mBounceScale and bounces it back
 * over half a second. Each kill updates the text and restarts that tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class KillMeter : MonoBehaviour {
	public Transform mBounceEffectTarget;
	public float mBounceScale = 1.5f;

	private tk2dTextMesh mTextMesh;
	private Tweener mBounceEffect;

	void Awake () {
		GameManager.instance.EvtOnEnemyKilled += onEnemyKilled;
		mTextMesh = GetComponentInChildren<tk2dTextMesh>();

		mBounceEffect = HOTween.From(
			mBounceEffectTarget, 
			0.5f, 
			new TweenParms().AutoKill(false).Pause(true).Ease(EaseType.EaseOutBounce)
				.Prop("localScale", new Vector3(mBounceScale, mBounceScale, 1f)) 
		);
	}

	void OnEnable() {
		mTextMesh.text = "0";

	}

	void onEnemyKilled(int count) {
		mTextMesh.text = count.ToString("#,0");
		mBounceEffect.Restart();
	}
}
