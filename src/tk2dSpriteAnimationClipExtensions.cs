/*
 * Returns a cached reversed copy of a sprite animation clip. The first call for a clip copies it,
 * reverses the copy's frame order and stores both directions in a static table, so later calls
 * return the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public static class tk2dSpriteAnimationClipExtensions
{
	// Table used to be able to get reverses
	static Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip> reverseTable = new Dictionary<tk2dSpriteAnimationClip, tk2dSpriteAnimationClip>();

	public static tk2dSpriteAnimationClip Reverse(this tk2dSpriteAnimationClip clip)
	{
		tk2dSpriteAnimationClip reversedClip;
		if(!reverseTable.TryGetValue(clip, out reversedClip))
		{
			reversedClip = new tk2dSpriteAnimationClip();
			reversedClip.CopyFrom(clip);

			System.Array.Reverse(reversedClip.frames);
			reverseTable.Add(clip, reversedClip);
			// Storing the inverse pair means reversing the reversed clip returns the original
			// rather than building another copy.
			reverseTable.Add(reversedClip, clip);
		}
		return reversedClip;
	}
}
