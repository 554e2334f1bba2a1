/*
 * Shows the distance travelled as whole metres with thousands separators. The text is rewritten
 * only when the truncated value changes; for example, 1234.7 is shown as "1,234m".
 */
using UnityEngine;

public class DistanceMeter : MonoBehaviour {
	public tk2dTextMesh mTextMesh;
	
	private int mLastDistance;
	
	// Use this for initialization
	void OnEnable () {
		mLastDistance = (int)GameManager.instance.DistanceTraveled;
		mTextMesh.text = mLastDistance.ToString("#,0m");
	}
	
	void FixedUpdate () {
		int currentDistance = (int)GameManager.instance.DistanceTraveled;
		
		if(mLastDistance == currentDistance) {
			return;
		}
		
		mTextMesh.text = currentDistance.ToString("#,0m");
		mLastDistance = currentDistance;
	}
}
