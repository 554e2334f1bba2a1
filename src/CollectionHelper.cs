using System.Collections;
using System.Collections.Generic;

public static class CollectionHelper
{
	/// <summary>
	/// Moves the last element into the index and removes the last slot; the order is not kept.
	/// </summary>
	public static void FastRemove<T>(List<T> list, int index)
	{
		int last = list.Count - 1;
		list[index] = list[last];
		list.RemoveAt(last);
	}

	public static void FastRemove<T>(List<T> list, T item)
	{
		int index = list.IndexOf(item);
		if (index >= 0) FastRemove(list, index);
	}

	/// <summary>
	/// Fisher-Yates shuffle in place.
	/// </summary>
	public static void Shuffle(ArrayList list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			object tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
