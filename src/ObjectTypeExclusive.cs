/*
 * Turns horizontal drags on a content strip into paged scrolling. OnDrag moves Content by the
 * pointer delta, damped as the accumulated offset grows, but only once that offset passes 0.1 in
 * either direction. Smaller movement is banked in extraDelta at half weight and applied when it
 * does. When the offset reaches offsetReach, Update tweens Content a page in that direction, or
 * back to the drag start if the edge check fails. ScrollTo clears the drag state and blocks new
 * drags until its tween completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectTypeExclusive : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public RectTransform Content;
	private float delta;
	private float extraDelta;
    private float offset;
    private float goBackPos;
    private bool canDrag = true;
    private float multiplier = 1.0f;

    private bool mouseDown;

    private Vector3 startWorldMousePos = Vector2.zero;
	private float startXPos;

	public float moveDistance = 959.1f;
	public float offsetReach = 0.8f;

	public void Start() {
		goBackPos = 0;
	}

	void Update() {

		if (offset >= offsetReach) {
			Vector2 currentPosition = Content.anchoredPosition;
			float distanceMoved = currentPosition.x - startXPos;
			if (!CanScrollLeft ()) {
				ScrollTo (startXPos);
			} else {
				// This adds only the rest of a page, so if the drag already moved 200 the tween
				// covers moveDistance minus 200 more.
				ScrollTo (currentPosition.x + (moveDistance - distanceMoved));
			}
		}

		if (offset <= -offsetReach) {
			Vector2 currentPosition = Content.anchoredPosition;
			float distanceMoved = startXPos - currentPosition.x;
			if (!CanScrollRight ()) {
				ScrollTo (startXPos);
			} else {
				ScrollTo (currentPosition.x - (moveDistance - distanceMoved));
			}
		}
	}

    public bool CanScrollLeft() {
        // The left edge is anchored x 0, and any positive position stops paging left.
        if(Content.anchoredPosition.x > 0) {
            return false;
        }
        return true;
    }

    public bool CanScrollRight() {

        Vector2 currentPosition = Content.anchoredPosition;

        // Paging right is refused once x minus 1000 is below minus 307.9 times the child count.
        // With 4 children that means any x below -231.6.
        int childCount = Content.transform.childCount;
        // +- 285  * childCount + offset
        float max = ((285 + 22.9f)) * childCount;

        float diff = max;
        float val = currentPosition.x - 1000;
        if(val < -diff) {
            return false;
        }

        return true;
    }

	public void ScrollTo(float to) {
        canDrag = false;
		delta = 0;
		offset = 0;    
		mouseDown = false;

        goBackPos = to;

		Vector2 p = Content.anchoredPosition;

		LeanTween.value(p.x, to, 0.4f).setEase(LeanTweenType.easeOutSine).setOnUpdate ((float val) => {
			p.x = val;
			Content.anchoredPosition = p;
        }).setOnComplete(() => {
            canDrag = true;
        });
	}

    public void OnBeginDrag(PointerEventData eventData) {
        if (!canDrag) return;

        startXPos = Content.anchoredPosition.x;
        // Each drag starts undamped; the last one's resistance does not carry over.
        multiplier = 1.0f;

        mouseDown = true;
        Vector3 worldPoint;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(Content, eventData.position, eventData.pressEventCamera, out worldPoint)) {
            startWorldMousePos = worldPoint;
        }
	}

    public void OnDrag(PointerEventData data) {
        if (!canDrag) return;

        if (!mouseDown)
            return;

        Vector3 worldPoint;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(Content, data.position, data.pressEventCamera, out worldPoint)) {
            Vector2 diff = worldPoint - startWorldMousePos;
            startWorldMousePos = worldPoint;
            delta = diff.x * multiplier;
            offset += delta;
            // The damping shrinks as the offset grows, so at an offset of 0.5 the next movement
            // counts at half strength.
            multiplier = 1 - Mathf.Abs(offset);

			if (offset > 0.1f || offset < -0.1f) {
				Vector2 pos = Content.position;
				pos.x += delta + extraDelta;
				Content.position = pos;
				extraDelta = 0;
			} else {
				extraDelta += delta * 0.5f;
			}
        }
    }

	public void OnEndDrag(PointerEventData eventData) {
        // Short drags snap back; longer ones keep their offset for Update to snap on the next
        // frame (ScrollTo clears it).
        if (offset < offsetReach && offset > -offsetReach) {
			ScrollTo(goBackPos);
		} 

		mouseDown = false;
		delta = 0;
    }
}
