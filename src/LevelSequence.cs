using UnityEngine;

/// <summary>
/// A stretch of level: each child of this prefab is a piece (ground, coins, traps, enemies) that is
/// spawned from the pool at its offset from the start point. The stretch ends at mEndPoint, where
/// the next one joins.
/// </summary>
public class LevelSequence : MonoBehaviour
{
	/// <summary>
	/// The ride types this stretch suits.
	/// </summary>
	[BitMask]
	public Movable.Type mType = Movable.Type.Foot;
	/// <summary>
	/// The difficulty levels (GameManager.CurrentLevel) at which it is picked.
	/// </summary>
	public int mMinLevel = 0;
	public int mMaxLevel = int.MaxValue;
	/// <summary>
	/// Offset from the start point to the point where the next stretch joins; x must be positive.
	/// </summary>
	public Vector2 mEndPoint = new Vector2(20.0f, 0.0f);

	/// <summary>
	/// Spawns the pieces under the parent with the stretch starting at position, returns the join
	/// point for the next stretch, and gives the x at which the next one must be spawned: this
	/// stretch's end, so a new stretch comes in as the view reaches it.
	/// </summary>
	public Vector2 spawnSequence(Vector2 position, Transform parent, out float streamingPoint)
	{
		Transform trans = transform;
		int count = trans.childCount;
		for(int i = 0; i < count; ++i)
		{
			Transform piece = trans.GetChild(i);
			GameObject go = ObjectPool.instance.GetObjectForType(piece.gameObject, parent);
			go.transform.localPosition = (Vector3)position + piece.localPosition;
		}

		Vector2 end = position + mEndPoint;
		streamingPoint = end.x;
		return end;
	}
}
