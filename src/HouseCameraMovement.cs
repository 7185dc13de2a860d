/*
 * Moves and zooms the house camera from pointer drags, two-finger pinches and scripted calls.
 * Update turns drags into a per-frame world offset that keeps gliding and decays after release. It
 * turns pinches into orthographic size changes, which ClampZoom softly holds near minZoom and
 * maxZoom. Zoom, MoveToPoint and FollowEmma run coroutines that set the shared zooming and moving
 * flags: zooming skips pinch handling and moving cancels dragging. DoFocusOnPoint runs a move and
 * a zoom together and waits for both callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HouseCameraMovement : MonoBehaviour {

	public Camera worldCamera;

	/// <summary>
	/// Shared by moveToPoint and followEmma; while true, Update drops any drag and, when a
	/// NightAndDayController exists and no zoom runs, returns before pinch and pan.
	/// </summary>
	private bool moving = false;
	private bool dragging;
	private Vector3 touchStart;
	/// <summary>
	/// World-space offset added to the camera each frame; set from drag deltas or the Velocity
	/// property and decayed toward zero at the end of Update.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	public HouseCameraBounds CameraBounds;

	public float minZoom = 2f;
	public float focusZoom = 40f;
	public float defaultZoom = 45f;
	public float maxZoom = 7f;


	public bool zooming;
	float zVel;

	/// <summary>
	/// Pointer id passed to IsPointerOverGameObject; Start sets it to 0.
	/// </summary>
	int fingerID = -1;


	public Vector3 Velocity {
		get { return velocity; } 
		set { velocity = value; }
	}

	/// <summary>
	/// Maps defaultZoom onto the percentage scale Zoom takes, where minZoom is 0 and maxZoom is
	/// 100; with the initializer values this is (45 - 2) / (7 - 2) * 100 = 860.
	/// </summary>
	public float defaultZoomPercentage {
		get {
			return (defaultZoom - minZoom) / ( maxZoom - minZoom) * 100;
		}
	}

	public float focusZoomPercentage {
		get {
			return (focusZoom - minZoom) / ( maxZoom - minZoom) * 100;
		}
	}


	private void Start() {
		fingerID = 0;
	}


	private void Update() {
		// Input is ignored until the meta game manager reports it has loaded; without a manager
		// instance the check passes.
		if (MetaGameManager.instance != null && !MetaGameManager.instance.Loaded) {
			return;
		}

		EventSystem eventSystem = EventSystem.current;
		bool pointerOverUI = false;
		if (eventSystem != null) {
			pointerOverUI = eventSystem.IsPointerOverGameObject(fingerID);
		}

		// A drag only starts when the press is not over UI, but a release always ends it.
		if (Input.GetMouseButtonDown (0) && !pointerOverUI) {
				touchStart = TouchPos ();
				dragging = true;
		}

		if (Input.GetMouseButtonUp (0)) {
			dragging = false;
		}
		if (moving) {
			dragging = false;
		}

		if (!zooming) {

			if (NightAndDayController.Instance != null) {
				// This return skips the rest of Update, so leftover velocity also stops moving the
				// camera while following, during a day shift or during a non-idle task chain.
				if (moving || NightAndDayController.Instance.RunningDayShift || (WorldEmmaTaskChain.IsRunningTaskchain() && !WorldEmmaTaskChain.ActiveTaskChain.IsIdleChain)) {
					return;
				}		
			}

			if (Input.touchCount == 2) {
				Touch touchZero = Input.GetTouch (0);
				Touch touchOne = Input.GetTouch (1);

				Vector2 t0position = TransformedValue(touchZero.position);
				Vector2 t1position = TransformedValue(touchOne.position);
				Vector2 t0delta = TransformedValue(touchZero.deltaPosition);
				Vector2 t1delta = TransformedValue(touchOne.deltaPosition);

				// Previous finger positions come from subtracting this frame's deltas; if the
				// fingers moved apart the previous distance is smaller, deltaMagnitudeDiff is
				// negative and the size shrinks, zooming in.
				Vector2 touchZeroPrevPos = t0position - t0delta;
				Vector2 touchOnePrevPos = t1position - t1delta;
				float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
				float touchDeltaMag = (t0position - t1position).magnitude;

				// Find the difference in the distances between each frame.
				float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

				worldCamera.orthographicSize += deltaMagnitudeDiff * 1;
				// A pinch cancels any drag so both gestures don't move the camera at once.
				dragging = false;
			}

			// Runs on every non-zooming frame, so a size pushed past the limits keeps easing back
			// after the fingers lift.
			worldCamera.orthographicSize = ClampZoom (worldCamera.orthographicSize, minZoom, maxZoom);

		}

		Vector3 velocityDelta = Vector3.zero;

		if (dragging) {
			Vector3 dir = TouchPos ();
			// touchStart is reset to the current point each frame, so velocity holds only this
			// frame's pointer movement, inverted so the scene follows the finger.
			velocityDelta = touchStart - dir;
			touchStart = TouchPos ();
			velocity = velocityDelta;
		}

		Vector3 camPos = worldCamera.transform.localPosition;


		camPos.x += velocity.x;
		camPos.y += velocity.y;

		worldCamera.transform.localPosition = camPos;
		// Exponential decay: at 60 fps each frame keeps about 1 - 5/60, roughly 92%, of the
		// velocity, giving a glide after release.
		velocity = Vector3.Lerp (velocity, Vector3.zero, 5f * Time.deltaTime);

	}

	/// <summary>
	/// Values past min or max are eased back with SmoothDamp, sharing zVel across frames, then
	/// hard-clamped to 10 units beyond the range; for max 7 a size of 20 is damped toward 7 and
	/// capped at 17.
	/// </summary>
	private float ClampZoom(float zoom, float min, float max) {
		float clampedZoom = zoom;
		if (clampedZoom > max) {
			clampedZoom = Mathf.SmoothDamp (clampedZoom, max, ref zVel, .2f);
		}
		if (clampedZoom < min) {
			clampedZoom = Mathf.SmoothDamp (clampedZoom, min, ref zVel, .2f);
		}

		clampedZoom = Mathf.Clamp (clampedZoom, min - 10f, max + 10f);
		return clampedZoom;
	}

	/// <summary>
	/// Moves the camera to the origin with no rotation for the conversion and restores it after, so
	/// the result depends only on the screen value and orthographic size, not where the camera
	/// sits.
	/// </summary>
	private Vector2 TransformedValue(Vector2 value) {
		Vector2 inputValue = value;
		// "Reset" camera position so that screen to world works correctly
		Vector3 cameraPos = worldCamera.transform.position;
		Quaternion cameraRot = worldCamera.transform.rotation;

		worldCamera.transform.position = Vector3.zero;
		worldCamera.transform.rotation = Quaternion.identity;

		Vector3 transformed = worldCamera.ScreenToWorldPoint (inputValue);

		// Reset camera back
		worldCamera.transform.position = cameraPos;
		worldCamera.transform.rotation = cameraRot;

		return transformed;
	}

	/// <summary>
	/// Same origin-reset conversion as TransformedValue, applied to the mouse position, so the
	/// difference between two calls measures pointer movement alone.
	/// </summary>
	private Vector3 TouchPos() {
		Vector3 inputValue = Input.mousePosition;
		// "Reset" camera position so that screen to world works correctly

		Vector3 cameraPos = worldCamera.transform.position;
		Quaternion cameraRot = worldCamera.transform.rotation;

		worldCamera.transform.position = Vector3.zero;
		worldCamera.transform.rotation = Quaternion.identity;

		Vector3 transformed = worldCamera.ScreenToWorldPoint (inputValue);

		// Reset camera back
		worldCamera.transform.position = cameraPos;
		worldCamera.transform.rotation = cameraRot;

		return transformed;
	}

	public void Zoom( float percent, System.Action callback = null, float timeMultiplier = 1f ) {
		StartCoroutine( zoom( percent, callback, timeMultiplier ) );
	}

	IEnumerator zoom( float percent, System.Action callback = null, float timeMultiplier = 1f ) {
		zooming = true;
		// Inverse of the percentage properties: endZoom = minZoom + (maxZoom - minZoom) * percent
		// / 100, so with min 2 and max 7, 50 gives 4.5.
		float normalizedPercent = percent / 100;
		float totalZoomAmount = maxZoom - minZoom;
		float percentOfZoom = totalZoomAmount * normalizedPercent;
		float startZoom = worldCamera.orthographicSize;
		float endZoom = minZoom + percentOfZoom;

		float lerpTime = 1f * timeMultiplier;
		float currentLerpTime = 0f;

		// Already at the target: the loop is skipped but the callback still runs.
		if (startZoom == endZoom) {
			zooming = false;
		}

		while (zooming) {
			currentLerpTime += Time.deltaTime;
			if (currentLerpTime > lerpTime) {
				currentLerpTime = lerpTime;
				zooming = false;
			}

			// smootherstep easing:
			float t = currentLerpTime / lerpTime;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases in and out; t = 0.25 maps to about 0.10.
			t = t * t * t * (t * (6f * t - 15f) + 10f);

			float z = Mathf.Lerp (startZoom, endZoom, t);
			// Ends early once the size no longer changes between frames.
			if (worldCamera.orthographicSize == z) {
				currentLerpTime = lerpTime;
				zooming = false;
			}
			worldCamera.orthographicSize = z;
			// Keeps the position inside the sprite bounds as the view size changes.
			transform.position = CameraBounds.GetPosition (transform.position);
			yield return null;
		}

		if (callback != null) {
			callback ();
		}

		yield return null;
	}

	public void FollowEmma() {
		StartCoroutine( followEmma() );
	}

	public void StopFollowingEmma() {
		if (!moving) {
			return;
		}
		moving = false;
	}

	/// <summary>
	/// An endFocusZoom of -1 means focusZoomPercentage is used.
	/// </summary>
	public void FocusOnEmma( System.Action callback = null, float endFocusZoom = -1f, float cameraSpeed = 1f ) {
		FocusOnPoint(HouseHandler.instance.worldEmma.transform.position, callback, endFocusZoom, cameraSpeed );
	}

	public void FocusOnPoint( Vector3 focusPoint, System.Action callback = null, float endFocusZoom = -1f, float cameraSpeed = 1f ) {
		if (endFocusZoom == -1f) {
			endFocusZoom = focusZoomPercentage;
		}
		StartCoroutine( DoFocusOnPoint(focusPoint, callback, endFocusZoom, cameraSpeed ));
	}

	/// <summary>
	/// Starts a move and a zoom on HouseWorldCamera.instance.movement, each using cameraSpeed as
	/// its time multiplier; both coroutines call back even when there is nothing to do, so this
	/// wait ends.
	/// </summary>
	public IEnumerator DoFocusOnPoint(Vector3 focusPoint, System.Action callback = null, float endFocusZoom = -1f, float cameraSpeed = 1f ) {
		bool CameraMovedToPoint = false;
		bool CameraZoomedPoint = false;
		HouseWorldCamera.instance.movement.MoveToPoint( focusPoint, delegate() {
			CameraMovedToPoint = true;
		}, cameraSpeed );
		HouseWorldCamera.instance.movement.Zoom( endFocusZoom, delegate() {
			CameraZoomedPoint = true;
		}, cameraSpeed );

		while( !CameraMovedToPoint || !CameraZoomedPoint ) {
			yield return null;
		}
		if (callback != null) {
			callback();
		}
	}

	IEnumerator followEmma() {
		bool internalMoving = true; // Musste durch, da "moving" oft auf false geht wo es nicht soll.... ansonsten roulette games reparieren...
		moving = true;



		Vector3 pos = transform.position;
		Vector3 targetPos = HouseHandler.instance.worldEmma.transform.position;
		targetPos.z = pos.z;
		float distanceBetween = Vector3.Distance( pos, targetPos );

		float maxSpeed = 30f; 
		float maxForce = 6f;

		float accelerationRate = 5f;
		float decelerationRate = 3f;
		float accelerationValue = 0f;

		// This local shadows the velocity field, so following leaves the drag glide untouched.
		Vector3 velocity = Vector3.zero;
		// The loop ends only once the camera is within 0.1 units of the target after moving was
		// cleared, so a follow keeps tracking until StopFollowingEmma.
		while( internalMoving ) {

			pos = transform.position;
			targetPos = HouseHandler.instance.worldEmma.transform.position;
			targetPos.z = pos.z;

			float remainingDistance = Vector3.Distance( pos, targetPos );

			// Arrive behaviour inside 5 units: desired speed is distance / 0.3, capped at
			// maxSpeed, so at 2 units it asks for about 6.7 units per second and slows as it
			// closes in.
			if (remainingDistance < 5f) {

				accelerationValue = 0;
				Vector3 desired = targetPos - pos;
				float desiredMagnitude = desired.magnitude;

				// Awesome: it seems like when we are close by we need to have increased acceleration to be
				// able to jump close enough. This is like the opposite from car animations.
				if (desiredMagnitude > 0.1f) {
					float DECELERATION = decelerationRate * 0.1f;
					float tweakedSpeed = desiredMagnitude / (DECELERATION);
					tweakedSpeed = Mathf.Min(tweakedSpeed, maxSpeed);
					desired *= tweakedSpeed / desiredMagnitude;
				} else {
					if(!moving)
						internalMoving = false;

				}

				// Steering changes the velocity by at most maxForce per frame.
				Vector3 steer = desired - velocity;
				steer = Truncate( steer, maxForce );
				velocity += steer;

			} else {
				Vector3 desired = (targetPos - pos).normalized * maxSpeed;

				Vector3 steer = desired - velocity;
				steer = Truncate( steer, maxForce );
				velocity += steer;

				// Far away, velocity is scaled by a ramp rising 5 per second, reaching full after
				// 0.2 s; it resets to 0 whenever the target is within 5 units.
				accelerationValue += accelerationRate * Time.deltaTime;
				accelerationValue = Mathf.Clamp01(accelerationValue);
				velocity *= accelerationValue;
			}


			if (!moving) {
				// After a stop, the speed cap doubles every frame until the loop exits.
				maxSpeed *= 2;
			}
			velocity = Truncate( velocity, maxSpeed );

			pos = pos + velocity * Time.deltaTime;


			transform.position = pos;

			yield return null;
		}
	}

	public void MoveToPoint(Vector3 point, System.Action onComplete = null, float timeMultiplier = 1f) {
		StartCoroutine( moveToPoint( point, onComplete, timeMultiplier ) );
	}

	private IEnumerator moveToPoint(Vector3 point, System.Action onComplete, float timeMultiplier = 1f) {
		moving = true;

		// Z is kept so only x and y change.
		point.z = transform.position.z;

		Vector3 startPos = transform.position;
		Vector3 endPos = point;
		Vector3 pos = startPos;

		float lerpTime = 1f * timeMultiplier;
		float currentLerpTime = 0f;

		float distance = Vector3.Distance (startPos, endPos);

		// Targets under 1 unit away are not moved to, but onComplete still runs.
		if (distance < 1f) {
			moving = false;
		}

		// The loop also ends if moving is cleared elsewhere, such as by StopFollowingEmma, leaving
		// the camera partway; onComplete still runs.
		while(moving) {
			currentLerpTime += Time.deltaTime;
			if (currentLerpTime > lerpTime) {
				currentLerpTime = lerpTime;
			}

			// smootherstep easing:
			float t = currentLerpTime / lerpTime;
			t = t * t * t * (t * (6f * t - 15f) + 10f);

			pos = Vector3.Lerp(startPos, endPos, t);


			// keep the position inside the camera bounds
			pos = CameraBounds.GetPosition(pos);
			transform.position = pos;
			if (t >= 1f) {
				moving = false;
				t = 1f;
			}
			yield return null;
		}
		if (onComplete != null) {
			onComplete();
		}
	}


	// from
	// https://processing.org/examples/flocking.html
	private Vector2 Truncate(Vector3 vec, float max) {
		// Caps the length at max while keeping direction, so (6, 8) with max 5 becomes (3, 4); the
		// Vector2 return type drops z.
		if (vec.magnitude > max) {
			vec.Normalize();
			vec *= max;
		}
		return vec;
	}
}
