/*
 * Keeps an object pinned to one of nine anchor points on a camera's screen. Position turns the
 * anchor into pixel coordinates, converts them to world space, adds offsets and optional clamps,
 * and writes the world or local position. It runs every LateUpdate, or only once in Start when
 * onlyApplyOnStart is set.
 */
using UnityEngine;

public class AnchoredPosition : MonoBehaviour
{
    public enum Anchor {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    };

    //  Properties
    public Anchor anchor;
    public float xOffset, yOffset;
    public bool clamp;
    /// <summary>
    /// Clamp ranges given as (min, max) per axis, used only when clamp is true.
    /// </summary>
    public Vector2 xClamp = new Vector2(-1000f, 1000f), yClamp = new Vector2(-1000f, 1000f);
    /// <summary>
    /// When false, the world-space result is written as the local position, so the parent transform
    /// applies on top of it.
    /// </summary>
    public bool worldMatrix;
    public bool onlyApplyOnStart;

    // Components
    public Camera cam;

    // Use this for initialization
    void Start()
    {
        if (cam == null)
        {
            Debug.LogError("AnchoredPosition requires a camera, disabling script");
            // Start ends here too, so Position never runs with a null camera.
            this.enabled = false;
            return;
        }

        if (onlyApplyOnStart)
        {
            Position();
            // Disabling the script stops LateUpdate, so the position is set only once.
            this.enabled = false;
        }
    }

    public void Position()
    {
        // Get anchor
        Vector2 anchorPoint = Vector2.zero;
        // Pixel size of the camera's viewport. For example, 1080 by 1920 makes TopRight (1080,
        // 1920) and Center (540, 960).
        Vector2 res = new Vector2(cam.pixelWidth, cam.pixelHeight);

        switch (anchor)
        {
            case Anchor.TopLeft:
                anchorPoint = new Vector2(0, res.y);
                break;
            case Anchor.TopCenter:
                anchorPoint = new Vector2(res.x / 2f, res.y);
                break;
            case Anchor.TopRight:
                anchorPoint = new Vector2(res.x, res.y);
                break;
            case Anchor.CenterLeft:
                anchorPoint = new Vector2(0, res.y / 2f);
                break;
            case Anchor.Center:
                anchorPoint = new Vector2(res.x / 2f, res.y / 2f);
                break;
            case Anchor.CenterRight:
                anchorPoint = new Vector2(res.x, res.y / 2f);
                break;
            case Anchor.BottomLeft:
                anchorPoint = new Vector2(0, 0);
                break;
            case Anchor.BottomCenter:
                anchorPoint = new Vector2(res.x / 2f, 0f);
                break;
            case Anchor.BottomRight:
                anchorPoint = new Vector2(res.x, 0);
                break;
            default:
                anchorPoint = Vector2.zero;
                break;
        }

        // Set position
        Vector3 newPos = cam.ScreenToWorldPoint(anchorPoint);
        // The Vector2 anchor converts to a Vector3 with z 0, which ScreenToWorldPoint takes as the
        // distance from the camera. The object's own z is kept.
        if (worldMatrix)
        {
            transform.position = new Vector3(newPos.x + xOffset, newPos.y + yOffset, transform.position.z);

            // Clamp
            if (clamp)
            {
                // Clamping comes after the offsets, so an offset cannot push the object past the
                // ranges.
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, xClamp.x, xClamp.y), Mathf.Clamp(transform.position.y, yClamp.x, yClamp.y), transform.position.z);
            }
        }
        else
        {
            transform.localPosition = new Vector3(newPos.x + xOffset, newPos.y + yOffset, transform.localPosition.z);

            // Clamp
            if (clamp)
            {
                transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x, xClamp.x, xClamp.y), Mathf.Clamp(transform.localPosition.y, yClamp.x, yClamp.y), transform.localPosition.z);
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Position();
    }
}
