/*
 * Unloads a sprite's texture when it is far from the camera and loads it again when it returns.
 * Update compares the camera distance, less 10, with the world height of the top-right screen
 * corner plus the sprite's last known height.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestSpriteCull : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Camera camera;

    bool loaded = false;

    Vector2 lastKnownSize = Vector2.zero;

    // Start is called before the first frame update
    void Start()
    {
        loaded = true;
        LoadMemory();
    }

    // Update is called once per frame
    void Update()
    {
        float depth = Vector3.Distance(spriteRenderer.transform.position, camera.transform.position);
        depth -= 10;

        Vector3 prevPos = camera.transform.localPosition;
        // The camera is moved to a fixed local spot for this calculation and then put back.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Vector3 pos = new Vector3(Screen.width, Screen.height, 10);
        pos = camera.ScreenToWorldPoint(pos);
        camera.transform.localPosition = prevPos;

        Debug.Log(pos + " " + depth + " " + LastKnownSize());

        // With pos.y 5 and height 4 it unloads past 9 and reloads under 7, so it does not flip
        // every frame between them.
        if (loaded && depth > pos.y + LastKnownSize().y)
        {
            loaded = false;
            UnloadMemory();
        }
        else if (!loaded && depth < pos.y + (LastKnownSize().y / 2))
        {
            loaded = true;
            LoadMemory();
        }
    }

    void UnloadMemory()
    {
        if (spriteRenderer.sprite == null) { return; }
        Resources.UnloadAsset(spriteRenderer.sprite.texture);
        spriteRenderer.sprite = null;
        Resources.UnloadUnusedAssets();
    }

    void LoadMemory()
    {
        if (spriteRenderer.sprite != null) { return; }
        StartCoroutine(HouseRoomObjectPrefab.LoadPrefab("l_sofa_2_0", (GameObject go) =>
        {
            spriteRenderer.sprite = go.GetComponent<SpriteRenderer>().sprite;
            // Stays zero until the first load completes, so until then both thresholds equal
            // pos.y.
            lastKnownSize = spriteRenderer.bounds.size;
        }, false));
    }

    public Vector2 LastKnownSize()
    {
        return lastKnownSize;
    }
}
