/*
 * Sends the configured message to any entering collider, tolerating missing receivers, then pools
 * itself.
 */
using UnityEngine;

public class GenericMsgTrigger : MonoBehaviour {
	
	public string mMessageName;
	
	private void OnTriggerEnter2D(Collider2D collider) {
		collider.SendMessage(mMessageName, SendMessageOptions.DontRequireReceiver);
		ObjectPool.instance.PoolObject(gameObject);
    }
}
