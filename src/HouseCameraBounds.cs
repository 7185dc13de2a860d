using UnityEngine;

/// <summary>
/// Keeps the camera inside the sprite bounds: soft bounds pull it back smoothly, hard bounds cap
/// the overshoot. Needs a Camera on the same object.
/// </summary>
public class HouseCameraBounds : MonoBehaviour {

	private Camera cam;
	public SpriteRenderer spriteBounds;

	private float xVelocity;
	private float yVelocity;
	public float smoothTime = .15f;

	private void Awake() {
		cam = GetComponent<Camera>();
	}

	private void LateUpdate() {
		transform.position = GetSmoothPosition (transform.position);
	}

	public Vector3 GetSmoothPosition (Vector3 pos) {
		float camSize = cam.orthographicSize;
		// Half the visible width in world units, e.g. size 10 on a 1920x1080 screen gives about
		// 17.8.
		float camHalfWidth = camSize * Screen.width / Screen.height;
		Bounds bounds = spriteBounds.bounds;

		// soft bounds, the camera is smoothly pulled back inside these:
		float minBoundX = bounds.min.x + camHalfWidth;
		float maxBoundX = bounds.max.x - camHalfWidth;
		float minBoundY = bounds.min.y + camSize;
		float maxBoundY = bounds.max.y - camSize;

		// hard clamp values, a quarter of the screen beyond the scene bounds is allowed:
		float quarterWidth = camHalfWidth - camHalfWidth * .75f;
		float quarterHeight = camSize - camSize * .75f;

		float clampMinX = bounds.min.x + quarterWidth;
		float clampMaxX = bounds.max.x - quarterWidth;
		float clampMinY = bounds.min.y + quarterHeight;
		float clampMaxY = bounds.max.y - quarterHeight;

		// Velocity state is shared between the two x checks, so only one side should be active at
		// a time.
		if (pos.x > maxBoundX) {
			pos.x = Mathf.SmoothDamp (pos.x, maxBoundX, ref xVelocity, smoothTime);
		}
		if (pos.x < minBoundX ) {
			pos.x = Mathf.SmoothDamp (pos.x, minBoundX, ref xVelocity, smoothTime); 
		}
		if (pos.y > maxBoundY) {
			pos.y = Mathf.SmoothDamp (pos.y, maxBoundY, ref yVelocity, smoothTime);
		}
		if (pos.y < minBoundY) {
			pos.y = Mathf.SmoothDamp (pos.y, minBoundY, ref yVelocity, smoothTime);
		}
		pos.x = Mathf.Clamp(pos.x, clampMinX, clampMaxX);
		pos.y = Mathf.Clamp(pos.y, clampMinY, clampMaxY);

		return pos;
	}

	/// <summary>
	/// Hard clamp to the soft bounds with no smoothing; used while zooming and moving so scripted
	/// motion never leaves the house.
	/// </summary>
	public Vector3 GetPosition (Vector3 pos) {
		float camSize = cam.orthographicSize;
		float camHalfWidth = camSize * Screen.width / Screen.height;
		Bounds bounds = spriteBounds.bounds;
		float minBoundX = bounds.min.x + camHalfWidth;
		float maxBoundX = bounds.max.x - camHalfWidth;
		float minBoundY = bounds.min.y + camSize;
		float maxBoundY = bounds.max.y - camSize;
		pos.x = Mathf.Clamp(pos.x, minBoundX, maxBoundX);
		pos.y = Mathf.Clamp(pos.y, minBoundY, maxBoundY);
		return pos;
	}
}
