using UnityEngine;
using Object = UnityEngine.Object;

public class ScreenUtils {
	private static float sGameHeight;
	private static float sDPI;
	
	private static float sNativeHeight = 0;
	public static float NativeHeight {
		get {
			// Zero means setupBestHeightResolution has not run yet, so the live screen height is
			// used.
			if(sNativeHeight == 0) {
				return Screen.height;
			}
			
			return sNativeHeight;
		}
	}
	
	public static float GameHeight {
		get {
			if(sGameHeight == 0) {
				return Screen.height;
			}
			
			return sGameHeight;
		}
	}
	
	
	/// <summary>
	/// DPI of the screen scaled relative to the current height compared to the native height. E.g. if game is running at 540 height
	/// and is scaled up to 720 to fit an 8" tablet, the DPI will be adjusted to the equivalent of being played at 8" at 540 height.
	/// </summary>
	public static float DPI {
		get {
			if(sDPI == 0) {
				float device_dpi = Screen.dpi;
				//Yes Android tablets return a dpi of 0
				if(device_dpi <= 0) device_dpi = 96f;
				// Cached after the first read, so calling this before setupBestHeightResolution
				// keeps the unscaled device value. Example: 320 dpi, game 540, native 1080 gives
				// 160.
				sDPI = device_dpi * GameHeight / NativeHeight;
			}
			return sDPI;
		}
	}
	
	/// <summary>
	/// Setups the resolution at some specific target height (I render at 576 height typically.)
	/// With a target height the renderers will render at a higher quality than the native screen resolution (thus improving rendering graphics)
	/// 
	/// This function should be the first call in Awake() of your first script.
	/// </summary>
	/// <param name="targetHeight">
	/// desired resolution (game will try to match it.)
	/// </param>
	/// <param name="fps">
	/// target frame rate for the game
	/// </param>
	public static void setupBestHeightResolution(int targetHeight, int fps) {
		//Now set the desired frame rate
		Application.targetFrameRate = fps;
		
		int safeheight = Screen.height;
		sNativeHeight = safeheight;
		// A screen at or below the target height renders at its own height.
		sGameHeight = Mathf.Min(targetHeight, safeheight);
		// Only lowers the resolution; a screen at or below the target height keeps its native
		// size.
		if(safeheight > targetHeight) {
			// Keeps the aspect ratio at the new height: a 1920x1080 screen with target 540 gives
			// 1920*540/1080 = 960 wide.
			int safeWidth = (int)(Screen.width * targetHeight / sNativeHeight);
			Screen.SetResolution(safeWidth, targetHeight, Screen.fullScreen, 60);
		}
	}
}

public class SortingLayer : MonoBehaviour {}
