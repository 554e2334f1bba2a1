/*
 * When mActive is set, moves this object right on wake by 0.1625 of the screen height plus
 * mAdditionalOffset, which is 175.5 units for a 1080-pixel-high screen.
 */
using UnityEngine;

public class FixPositionForFingerprint : MonoBehaviour {

	public bool mActive = false;
	public float mAdditionalOffset = 0.0f;
	
	void Awake()
	{
		if(mActive)
		{
			Vector3 targetPosition = transform.localPosition;
			
			targetPosition.x += 0.1625f * Screen.height + mAdditionalOffset;
			
			transform.localPosition = targetPosition;
		}
	}
}
