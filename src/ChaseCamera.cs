using UnityEngine;

/// <summary>
/// Keeps the run camera on the current ride: x locked to the target plus mOffset.x (the hero sits
/// left of centre), y easing toward the target plus mOffset.y so jumps don't shake the view. With
/// no target the camera stays where it is.
/// </summary>
public class ChaseCamera : MonoBehaviour
{
	public Transform mTarget;
	public Vector2 mOffset = new Vector2(4.0f, 2.0f);
	/// <summary>
	/// Share of the vertical gap closed per second; 0 keeps the camera's height.
	/// </summary>
	public float mYFollowRate = 2.0f;

	private Transform mTransform;

	void Awake()
	{
		mTransform = transform;
	}

	void LateUpdate()
	{
		if(mTarget == null)
			return;

		Vector3 targetPos = mTarget.position;
		Vector3 pos = mTransform.position;
		pos.x = targetPos.x + mOffset.x;
		pos.y = Mathf.Lerp(pos.y, targetPos.y + mOffset.y, Mathf.Clamp01(mYFollowRate * Time.deltaTime));
		mTransform.position = pos;
	}
}
