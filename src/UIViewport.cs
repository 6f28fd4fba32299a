/*
 * Each frame, fits this camera's viewport to the screen area between two world-space markers as
 * seen by a source camera, and scales its orthographic size to match.
 */
using UnityEngine;

/// <summary>
/// Attach to a camera for something that resembles Unity 4's new UICamera.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen y grows upward, so bottomRight gives the bottom edge and v0.y minus v1.y the
			// height, all divided by screen size.
			Rect rect = new Rect(v0.x / Screen.width,
				v1.y / Screen.height,
				(v1.x - v0.x) / Screen.width,
				(v0.y - v1.y) / Screen.height);
			// For example, markers spanning half the screen height with fullSize 1 give
			// orthographic size 0.5.
			float orthoScale = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;

			if (mCam.orthographicSize != orthoScale)
			{
				mCam.orthographicSize = orthoScale;
			}
		}
	}
}
