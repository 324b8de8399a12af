/*
 * Keeps this camera's viewport rect and orthographic size matched to a screen area framed by two
 * world-space markers, as seen through a source camera, re-measuring every frame after all Update
 * calls have moved them.
 */
using UnityEngine;

/// <summary>
/// Attach this script to a camera to make it be in sync with the specified 2D background.
/// You want an area of the 2D camera to represent the same space as the 3D world, like viewing
/// the world through a window (the window here would simply be a stretched texture). If you
/// want to have a full-screen background with a 3D viewport in the middle, then you should
/// create a second viewport on top of it that has a transparent background.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour {
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start () {
		mCam = GetComponent<Camera>();
		
		if (sourceCamera == null)
			sourceCamera = Camera.main;
	}

	void LateUpdate () {
		if (topLeft != null && bottomRight != null) {
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right y is the rect's bottom edge; on a
			// 1000x800 screen, tl (100,700) and br (500,300) give x 0.1, y 0.375, width 0.4,
			// height 0.5.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			// Scaling by the framed height keeps world units per pixel fixed: a half-height window
			// gets half of fullSize.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
