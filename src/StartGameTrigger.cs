/*
 * When a Movable enters, hands it to GameManager.swapRide and pools this trigger so it fires once.
 */
using UnityEngine;

public class StartGameTrigger : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collider)
	{
		Movable m = collider.GetComponent<Movable>();
		if(m == null)
			return;
		
		GameManager.instance.swapRide(m);
		ObjectPool.instance.PoolObject(gameObject);
	}
}
