/*
 * Wanders mTargetTransform in its local space toward random goal points inside a circle of
 * mRadius. At random intervals it turns the heading toward the goal by at most mRotateRad radians,
 * then nudges it toward a random noise direction. Every physics step it advances along that
 * heading, and it picks a new goal once it is close.
 */
using UnityEngine;

public class RandomMovementInCircle : MonoBehaviour
{
	public Transform mTargetTransform;
	private Vector2 mTargetPos = Vector2.zero;
	/// <summary>
	/// Starts at unit length; RotateTowards with a zero magnitude change keeps it so, making mSpeed
	/// the distance per second.
	/// </summary>
	private Vector2 mCurrentDir = new Vector2(1,1).normalized;
	private float timeRandom;
	
	public float mRadius = 1;
	public float mSpeed = 1;
	public float mRotateRad = 0.5f;
	public float mNewPointThreshold = 0.1f;

	
	public float minNoise = 0.4f;
	public float maxNoise = 0.8f;
	public float randomTimeIntervalMin;
	public float randomTimeIntervalMax = 0.2f;

	
	private void Awake ()
	{
	}
	
	private void FixedUpdate ()
	{
		randomMoveToTarget();
	}
	
	private void randomMoveToTarget()
	{
		Vector2 currentPos = mTargetTransform.localPosition;
		
		if(Time.time >= timeRandom)
		{
			timeRandom = Time.time + Random.Range(randomTimeIntervalMin, randomTimeIntervalMax); 
			Vector2 newDir = mTargetPos - currentPos;
			Vector3 curve = Vector3.RotateTowards(mCurrentDir, newDir, mRotateRad, 0);
			// When the 3D rotation leaves the result with no y but some z, z is copied to y
			// because only x and y are used.
			if(curve.y==0 && curve.z!=0)
			{
				curve.y = curve.z;
			}
			
			// Random.Range(0,2) returns 0 or 1, giving each axis a random sign and a size between
			// minNoise and maxNoise.
			float noiseX = Random.Range(minNoise, maxNoise) * (Random.Range(0,2) == 0 ? -1 : 1);
			float noiseY = Random.Range(minNoise, maxNoise) * (Random.Range(0,2) == 0 ? -1 : 1);
			Vector3 noise = new Vector3(noiseX, noiseY);
			
			Vector3 newCurvedDir = Vector3.RotateTowards(curve, curve + noise.normalized, mRotateRad, 0);
			if(newCurvedDir.y==0 && newCurvedDir.z!=0) newCurvedDir.y = newCurvedDir.z;
			
			mCurrentDir = newCurvedDir;
		}
		
		
		
		float step = mSpeed * Time.deltaTime;
		Vector2 newPos = currentPos + mCurrentDir * step;
		// This is a squared distance: the default 0.1 triggers within about 0.32 units.
		if((mTargetPos - newPos).sqrMagnitude < mNewPointThreshold)
		{
			pickAPoint();
		}
		mTargetTransform.localPosition = newPos;
	}
	
	
	private void moveToTarget()
	{
		
		Vector2 currentPos = mTargetTransform.localPosition;
		
		Vector2 newDir = mTargetPos - currentPos;
		mCurrentDir = Vector3.RotateTowards(mCurrentDir, newDir, mRotateRad, 0);
		
		float step = mSpeed * Time.deltaTime;
		Vector2 newPos = currentPos + mCurrentDir * step;
		if((mTargetPos - newPos).sqrMagnitude < mNewPointThreshold)
		{
			newPos = mTargetPos;
			pickAPoint();
		}
		mTargetTransform.localPosition = newPos;
	}
	
	private void pickAPoint()
	{
		mTargetPos = Random.insideUnitCircle * mRadius;
	}
	
	private void OnDrawGizmos ()
	{
		Gizmos.DrawWireSphere(transform.position, mRadius);
		Gizmos.DrawWireSphere(transform.position + (Vector3)mTargetPos, 0.1f);
	}
}
