using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Loads a scene by name: the toaster moves to the loading camera (layer 31) while the scene loads,
/// then back to the new scene's UI camera, and the caller's action runs once the scene is in.
/// </summary>
public static class LoadingScreen
{
	/// <summary>
	/// The scene that was loaded before the current one; null until the first load.
	/// </summary>
	public static string PreviousLevel { get; private set; }

	private class Loader : MonoBehaviour
	{
		public IEnumerator load(string level, Action onLoaded)
		{
			Toaster.notifyCameraChanged(true);
			// The new scene's objects wake during the load; the action runs on the frame after.
			yield return Application.LoadLevelAsync(level);

			Toaster.notifyCameraChanged(false);
			if(onLoaded != null)
			{
				onLoaded();
			}
			Destroy(gameObject);
		}
	}

	public static void loadLevel(string level, Action onLoaded = null)
	{
		PreviousLevel = Application.loadedLevelName;

		GameObject go = new GameObject("LoadingScreen");
		UnityEngine.Object.DontDestroyOnLoad(go);
		Loader loader = go.AddComponent<Loader>();
		loader.StartCoroutine(loader.load(level, onLoaded));
	}
}
