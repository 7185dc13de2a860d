using UnityEngine;

/// <summary>
/// The puzzle's pointer input: a press on a letter brick starts a swipe, moving drags the line
/// over the bricks, releasing checks the word. CAN_CLICK false (popups, tutorial) blocks new swipes.
/// </summary>
public class RaycastHandler : MonoBehaviour
{
    public static bool CAN_CLICK = true;

    public Camera cam;
    public BrickSpawner brickSpawner;

    void Start()
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        if (brickSpawner == null)
        {
            brickSpawner = FindObjectOfType<BrickSpawner>();
        }
    }

    void Update()
    {
        if (cam == null || brickSpawner == null)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && CAN_CLICK)
        {
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
            {
                BrickLetter brick = hit.transform.GetComponentInParent<BrickLetter>();
                if (brick != null)
                {
                    brick.Pressed();
                }
            }
        }

        if (Input.GetMouseButton(0))
        {
            float depth = brickSpawner.transform.position.z - cam.transform.position.z;
            brickSpawner.PointerMoved(cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, depth)));
        }

        // A swipe already started always ends, even if clicks were blocked meanwhile.
        if (Input.GetMouseButtonUp(0))
        {
            brickSpawner.Release();
        }
    }
}
