using UnityEngine;

public class FireflySpawner : MonoBehaviour {
	public GameObject mFireflyPrefab;
	
	/// <summary>
	/// The spawn point. Offset from spawners position.
	/// </summary>
	public Vector2 mSpawnPoint = Vector2.zero;
	
	/// <summary>
	/// The minimum amount of Firefly to spawn
	/// </summary>
	public int mSpawnMin = 0;
	
	/// <summary>
	/// The max amount of Firefly to spawn.
	/// </summary>
	public int mSpawnMax = 3;
	
	/// <summary>
	/// The enable spawn.
	/// </summary>
	private bool mEnableSpawn = true;
	
	
	/// <summary>
	/// Whether this spawner only spawns fireflies for school level
	/// </summary>
	public bool mOnlySchoolLevelSpawn = true;
	
	 /// <summary>
	 /// Forces spawn of fireflies
	 /// </summary>
	 public bool mForceSpawn = false;
	
	/// <summary>
	/// LateUpdate this instance.
	/// </summary>
	private void LateUpdate() {
		// Spawns once per enable in LateUpdate; the flag is cleared first so later frames don't
		// spawn again.
		if(mEnableSpawn) {
			mEnableSpawn = false;
			// The integer Range excludes its upper bound, hence the +1; with the defaults this
			// yields 0 to 3.
			int amount = UnityEngine.Random.Range(mSpawnMin, mSpawnMax + 1);
			Vector3 position = transform.localPosition;
			for(int i = 0; i < amount; i++) {
				GameObject firefly = ObjectPool.instance.GetObjectForType(
					mFireflyPrefab,
					transform.parent
				);
				firefly.transform.localPosition = position + (Vector3)mSpawnPoint;
			}
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		// Forced spawn overrides the level test; otherwise spawning needs the flag and the level
		// set to "AbandonedSchool".
		mEnableSpawn = 
			mForceSpawn ||
			(
		 		mOnlySchoolLevelSpawn && 
					GlobalSettings.
				 			instance.mLevelSelected == "AbandonedSchool"
			);
	}
} // End of class FireflySpawner
