// Stands in for 2D Toolkit (tk2d): the tk2d camera (found by layer) and camera anchors, as state.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
	public float orthographicPixelsPerMeter = 100f;
}

public class tk2dCamera : MonoBehaviour
{
	static readonly List<tk2dCamera> allCameras = new List<tk2dCamera>();

	[SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
	public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }
	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

	void OnEnable() { if (!allCameras.Contains(this)) allCameras.Add(this); }
	void OnDisable() { allCameras.Remove(this); }

	// The enabled tk2d camera whose camera renders that layer.
	public static tk2dCamera CameraForLayer(int layer)
	{
		foreach (tk2dCamera c in allCameras)
		{
			Camera cam = c != null ? c.ScreenCamera : null;
			if (cam != null && (cam.cullingMask & (1 << layer)) != 0) return c;
		}
		return null;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] Camera anchorCamera;
	public Camera AnchorCamera { get { return anchorCamera; } set { anchorCamera = value; } }
}
