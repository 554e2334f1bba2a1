using UnityEngine;

/// <summary>
/// Hands the trigger contacts of its GameObject to whoever subscribes.
/// </summary>
public class Collider2DTrigger : MonoBehaviour
{
	public event System.Action<Collider2D> onTriggerEnter;

	void OnTriggerEnter2D(Collider2D other)
	{
		if(onTriggerEnter != null)
			onTriggerEnter(other);
	}
}
