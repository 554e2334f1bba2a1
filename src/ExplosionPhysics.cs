/*
 * Each time it is enabled, sets every active child Rigidbody2D's velocity to mForce away from
 * mExplosionOrigin.
 */
using UnityEngine;

public class ExplosionPhysics : MonoBehaviour
{
	public Transform mExplosionOrigin;
	public float mForce = 3f;
	
	private void OnEnable()
	{
		Rigidbody2D[] rigidbodies = GetComponentsInChildren<Rigidbody2D>();
		foreach(Rigidbody2D rb in rigidbodies)
		{
			rb.velocity = (rb.transform.position - mExplosionOrigin.position).normalized * mForce;
		}
	}
}
