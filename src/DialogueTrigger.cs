/*
 * Opens the shared dialogue at whichever collider with the configured tag enters, then returns
 * this trigger to the object pool, so each activation fires it once.
 */
using UnityEngine;

public class DialogueTrigger : MonoBehaviour {
	
	public string mTriggerGOTag;
	public string mDialogueKey;
	
	private void OnTriggerEnter2D(Collider2D collider) {
		if(collider.gameObject.tag != mTriggerGOTag) {
			return;
		}
		
		Vector3 position;
		Movable movable = collider.GetComponent<Movable>();
		if(movable != null) {
			// Movables anchor the dialogue at their head position rather than their transform
			// origin.
			position = movable.HeadPos;
		} else {
			position = collider.transform.position;	
		}
		
		Dialogue.instance.setPosition(position);
		Dialogue.instance.setDialogueKey(mDialogueKey);
		Dialogue.instance.onEnter();
		
		// Recommissioned dialogue trigger
		ObjectPool.instance.PoolObject(gameObject);
	}
} // End of class DialogueTrigger
