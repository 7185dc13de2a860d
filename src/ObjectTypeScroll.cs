/*
 * Drag-to-snap panel with two rest positions for Content: anchored y 0 and -404.63. Drags move
 * Content with growing resistance while summing vertical world-space movement in offset. Once
 * offset reaches offsetReach either way, Update snaps with a 0.2 s tween. Shorter drags return on
 * release to the rest position held in goBackPos. canDrag blocks input while a tween runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectTypeScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform Content;

    private float multiplier = 1;
    private bool canDrag = true;

    private Vector3 startWorldMousePos = Vector2.zero;


    /// <summary>
    /// Damped vertical world-space movement from the latest drag event.
    /// </summary>
    private float delta;

    /// <summary>
    /// Half of each movement made inside the ±0.2 dead zone, applied in one jump once the drag
    /// leaves it.
    /// </summary>
    private float extraDelta;

    /// <summary>
    /// Summed world-space drag distance since the last snap; reset by both snaps.
    /// </summary>
    private float offset;

    public bool showExclusiveItems;

    public float offsetReach = 0.8f;

    /// <summary>
    /// Rest position that short drags return to: 0 means the upper snap, anything else the lower.
    /// </summary>
    private float goBackPos;

    private bool mouseDown;

    // Use this for initialization
    public void Start()
    {
        Init();
    }

    public void Init()
    { 
        Content.anchoredPosition = new Vector2(0, -404.63f);
        goBackPos = -404.63f; 
    }

    void Update()
    {
        if (offset >= offsetReach)
        {
            ScrollUp();
        }

        if (offset <= -offsetReach)
        {
            ScrollDown();
        }
    }

    public void ScrollUp()
    {
        // Input stays blocked until the tween completes. Clearing offset stops Update from
        // triggering the snap again every frame.
        canDrag = false;

        delta = 0;
        offset = 0;

        // Ends the current gesture, so its remaining OnDrag calls are ignored.
        mouseDown = false;

        goBackPos = 0;

        Vector2 pos = Content.anchoredPosition;


        LeanTween.value(pos.y, 0, 0.2f).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) =>
        {
            pos.y = val;

            Content.anchoredPosition = pos;

        })
            .setOnComplete(() =>
        {
            canDrag = true;
        });
    }

    public void ScrollDown()
    {
        canDrag = false;

        delta = 0;
        offset = 0;

        mouseDown = false;

        goBackPos = -404.63f;

        Vector2 pos = Content.anchoredPosition;

        LeanTween.value(pos.y, -404.63f, 0.2f).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) =>
        {
            pos.y = val;

            Content.anchoredPosition = pos;

        })
            .setOnComplete(() =>
        {
            canDrag = true;
        });
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!canDrag) return;

        mouseDown = true;
        // Each drag starts undamped; the last one's resistance does not carry over.
        multiplier = 1;

        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(Content, eventData.position, eventData.pressEventCamera, out Vector3 value))
        {
            startWorldMousePos = value;

        }

    }

    public void OnDrag(PointerEventData data)
    {
        if (!canDrag) return;

        if (!mouseDown) return;

        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(Content, data.position, data.pressEventCamera, out Vector3 value))
        {
            Vector2 dif = value - startWorldMousePos;
            startWorldMousePos = value;

            delta = dif.y * multiplier;
            offset += delta;

            // Resistance grows with total offset: offset 0.3 gives multiplier 0.7, so the next
            // movement is scaled by 0.7.
            multiplier = 1 - Mathf.Abs(offset);

            // Inside ±0.2 Content stays still and half of each movement is banked in extraDelta.
            // The first move outside the zone adds the bank.
            if (offset > 0.2f || offset < -0.2f)
            {
                //move Content

                Vector2 pos = Content.position;
                pos.y += delta + extraDelta;
                Content.position = pos;

                extraDelta = 0;
            }
            else
            {
                extraDelta += delta * 0.5f;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Only short drags are sent back here; past the threshold the offset is kept for Update to
        // snap (ScrollUp and ScrollDown clear it).
        if (offset < offsetReach && offset > -offsetReach)
        {
            if (goBackPos == 0)
            {
                ScrollUp();
            }
            else
            {
                ScrollDown();
            }
        }

        mouseDown = false;

        delta = 0;



    }





}
