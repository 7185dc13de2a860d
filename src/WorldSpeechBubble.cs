using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Main script for in-world speech bubbles.
/// </summary>
public class WorldSpeechBubble : MonoBehaviour
{
    [SerializeField]
    private GameObject Position;
    public Camera cam;
    public TextMeshPro textObject;
    public SpriteRenderer spriteObject;
    public GameObject objectToFollow;
    public GameObject LeftTop;
    public GameObject RightBottom;
    public GameObject scaleObject;
    public TextMeshPro ThinkingText;

    public GameObject[] smallBubbles;

    private float seconds = 2.0f;
    private float delay = 0.3f;

    private Action onRemove;
    public float maxWidth = 30;

    private Coroutine countdownRoutine;

    /// <summary>
    /// Sets the basic properties for this speech bubble, should be used before showing it.
    /// </summary>
    /// <param name="text">Text entry the bubble should display</param>
    /// <param name="objectToFollow">In-world object to float on top of</param>
    /// <param name="seconds">How long should the speech bubble be displayed</param>
    public void SetProperties(string text, GameObject objectToFollow, float seconds, Action onRemove)
    {
        cam = HouseWorldCamera.instance.cam;

        textObject.text = text;
        ThinkingText.text = text;
        this.objectToFollow = objectToFollow;
        this.seconds = seconds;
        this.onRemove = onRemove;

        foreach (GameObject smallBubble in smallBubbles)
        {
            // Start at zero so the scale tween in Show grows them.
            smallBubble.transform.localScale = Vector3.zero;
        }

        UpdatePosition(true, 1.0f);
    }

    private static WorldSpeechBubble activeBubble;

    /// <summary>
    /// Shows the speech bubble and starts the countdown for it being displayed.
    /// </summary>
    public void Show()
    {
        if (activeBubble != null)
        {
            activeBubble.Hide();
        }

        foreach (GameObject smallBubble in smallBubbles)
        {
            LeanTween.scale(smallBubble, Vector3.one, 0.3f);
        }
        activeBubble = this;
        countdownRoutine = StartCoroutine(Countdown());
    }

    /// <summary>
    /// Main logic for removing the speech bubble after given seconds are up.
    /// </summary>
    private IEnumerator Countdown()
    {
        yield return Yielders.Get(seconds);
        // Runs only when time runs out, not when Hide is called directly or another bubble
        // replaces this one.
        onRemove?.Invoke();
        Hide();
    }

    /// <summary>
    /// Hides the speech bubble and destroys it after the animation completes.
    /// </summary>
    public void Hide()
    {
        activeBubble = null;
        if (countdownRoutine != null)
            StopCoroutine(countdownRoutine);
        foreach (GameObject smallBubble in smallBubbles)
        {
            LeanTween.scale(smallBubble, Vector3.zero, 0.15f);
        }
        // The delay matches the 0.15 second shrink tween.
        Destroy(gameObject, 0.15f);
    }

    void Update()
    {
        // Does nothing until SetProperties has set a target.
        if (objectToFollow == null)
        {
            return;
        }

        float zoomScale = cam.orthographicSize / HouseWorldCamera.instance.movement.maxZoom;

        transform.localScale = new Vector3(zoomScale, zoomScale, 1.0f);

        float minSize = 0.9f;
        float lengthStep = spriteObject.size.y;

        float originalHeight = 4.31f;
        // Text height 4.31 gives 0, so the sprite height stays at 0.9. A height of 8.62 gives 1,
        // so the sprite height becomes 1.35.
        float multiplier = textObject.preferredHeight / originalHeight - 1.0f;

        lengthStep = minSize + (0.45f) * multiplier;

        // Width is padded by 5 and kept within 5 to maxWidth, then divided by 10 for sprite units.
        // A text width of 20 gives a sprite width of 2.5.
        float finalWidth = textObject.preferredWidth + 5.0f;
        finalWidth = Mathf.Clamp(finalWidth, 5.0f, maxWidth);

        spriteObject.size = new Vector2(finalWidth / 10.0f, lengthStep);

        // Snap to place for the first 0.3 seconds, then move smoothly.
        if (delay > 0.0f)
        {
            delay -= Time.deltaTime;
            UpdatePosition(true, zoomScale);
        }
        else
        {
            UpdatePosition(false, zoomScale);
            delay = 0.0f;
        }


    }

    /// <summary>
    /// Updates the position of the speech bubble, and it's child bubbles based on it's own object offset and canvas borders..
    /// </summary>
    public void UpdatePosition(bool instant, float scale)
    {
        Vector3 previousLocation = Position.transform.position;
        Vector3 followLocation = objectToFollow.transform.position;

        Position.transform.position = objectToFollow.transform.position;

        float finalScale = scale;

        Position.transform.Translate(new Vector3(0.0f, 10.0f, -15), Space.World);
        // Trail anchor sits 10 units above the followed object, before the zoom-scaled offset is
        // added.
        followLocation = Position.transform.position;
        Position.transform.Translate(new Vector3(6.0f * finalScale, 8.0f * finalScale, -15), Space.World);

        Vector3 targetPosition = cam.WorldToScreenPoint(Position.transform.position);

        Vector3 rightPoint = cam.WorldToScreenPoint(RightBottom.transform.position);
        Vector3 leftPoint = cam.WorldToScreenPoint(LeftTop.transform.position);

        float width = rightPoint.x - leftPoint.x;
        float height = rightPoint.y - leftPoint.y;

        //Clamp screen space values
        targetPosition.x = Mathf.Clamp(targetPosition.x, width / 2.0f, Screen.width - width * 1.25f);
        targetPosition.y = Mathf.Clamp(targetPosition.y, 0, Screen.height);

        Vector3 convertedPosition = cam.ScreenToWorldPoint(targetPosition);

        Vector3 finalConvertedPosition = new Vector3(convertedPosition.x, convertedPosition.y, convertedPosition.z);

        // The translations above only compute a target, so the old position is restored for the
        // Lerp to start from.
        Position.transform.position = previousLocation;
        if (instant)
        {
            Position.transform.position = new Vector3(finalConvertedPosition.x, finalConvertedPosition.y, Position.transform.position.z);
        }
        else
        {
            // At 60 fps this closes about 8% of the gap per frame.
            Position.transform.position = Vector3.Lerp(
                previousLocation,
                new Vector3(
                    finalConvertedPosition.x,
                    finalConvertedPosition.y,
                    Position.transform.position.z),
                5 * Time.deltaTime
            );
        }

        for (int i = 0; i < smallBubbles.Length; i++)
        {
            Vector3 bubblePosition = smallBubbles[i].transform.position;

            // Trail bubbles sit from a quarter of the way along, evenly spaced. With 3 bubbles,
            // delta is 0.25, 0.58 and 0.92 of the way from the anchor to the bubble.
            float delta = (float)i / (float)smallBubbles.Length;
            delta += 0.25f;

            bubblePosition = Vector3.Lerp(
                    followLocation,
                    Position.transform.position,
                    delta
            );

            smallBubbles[i].transform.position = bubblePosition;

        }
    }
}
