/*
 * A hero entering this zone spawns mActivatePrefab at its position, tells GameManager a trap
 * fired, activates mTriggerTrap, and then pools this object's parent rather than itself.
 */
using UnityEngine;

public class TrapTrigger : MonoBehaviour
{
	public tk2dSprite mSprite;
	public BaseTrap mTriggerTrap;
	public GameObject mActivatePrefab;
	
	private Transform mTransformCache;
	protected Transform _Transform { get { return mTransformCache; } }
	
	private void Awake()
	{
		mTransformCache = transform;
	}
	
	private void OnTriggerEnter2D(Collider2D other)
	{
		BehaviorHero behaviorHero = other.GetComponent<BehaviorHero>();
		if(behaviorHero)
		{
			// Activate (Set the resulting trap active, and this trap inactive)
			GameObject go = ObjectPool.instance.GetObjectForType(mActivatePrefab, _Transform.parent.parent);
			Transform tr = go.transform;
			tr.position = _Transform.position;

			GameManager.instance.triggerTrap();
			mTriggerTrap.onActivate();
			ObjectPool.instance.PoolObject(mTransformCache.parent.gameObject);
		}
	}
}
