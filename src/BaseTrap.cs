/*
 * Base for traps: keeps the trap type and flags, and onActivate spawns mActivatePrefab from the
 * pool at the trap's world position.
 */
using UnityEngine;

public class BaseTrap : MonoBehaviour 
{
	[SerializeField] private TrapType mTrapType;

	public bool mIsActivated = false;
	public GameObject mActivatePrefab;
	public bool mDestroyedOnTrigger = false;
	
	private Transform mTransformCache;
	protected Transform _Transform { get { return mTransformCache; } }
	
	public TrapType trapType {get {return mTrapType;}}

	protected virtual void Awake()
	{
		// Overrides of Awake must call this base for _Transform to be set.
		mTransformCache = transform;
	}

	public virtual void onActivate()
	{
		GameObject go = ObjectPool.instance.GetObjectForType(mActivatePrefab, _Transform.parent.parent);
		Transform tr = go.transform;
		tr.position = _Transform.position;
	}
}
