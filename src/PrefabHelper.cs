using UnityEngine;

/// <summary>
/// What PrefabHelper.CopyState copies; the values combine as bits.
/// </summary>
public enum CopyFlag : uint
{
	TRANSFORM = 1u,
	RENDERER = 2u
}

public static class PrefabHelper
{
	/// <summary>
	/// Gives a pooled copy the state of its prefab again, walking both trees child by child: the
	/// children's local transforms (the root's rotation and scale only, since the caller places it)
	/// and each renderer's sorting order and material colour.
	/// </summary>
	public static void CopyState(Transform target, Transform source, uint flags)
	{
		CopyState(target, source, flags, true);
	}

	private static void CopyState(Transform target, Transform source, uint flags, bool isRoot)
	{
		if((flags & (uint)CopyFlag.TRANSFORM) != 0)
		{
			if(!isRoot)
			{
				target.localPosition = source.localPosition;
			}
			target.localRotation = source.localRotation;
			target.localScale = source.localScale;
		}

		if((flags & (uint)CopyFlag.RENDERER) != 0)
		{
			Renderer targetRenderer = target.renderer;
			Renderer sourceRenderer = source.renderer;
			if(targetRenderer != null && sourceRenderer != null)
			{
				targetRenderer.sortingOrder = sourceRenderer.sortingOrder;
				if(sourceRenderer.sharedMaterial != null && targetRenderer.material != null)
				{
					targetRenderer.material.color = sourceRenderer.sharedMaterial.color;
				}
			}
		}

		int count = Mathf.Min(target.childCount, source.childCount);
		for(int i = 0; i < count; ++i)
		{
			CopyState(target.GetChild(i), source.GetChild(i), flags, false);
		}
	}
}
