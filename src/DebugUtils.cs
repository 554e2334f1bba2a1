/*
 * Passes each message unchanged to Unity's console log.
 */
using UnityEngine;

public static class DebugUtils
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
