/*
 * One room of a scrolling collection: on wake it finds its container, room image and four edge
 * markers, gathers its item and painting slots and hides every painting. The owning popup assigns
 * popup, scrollRect and listIndex after instantiating it. Pressed scrolls the list to the room and
 * zooms in through ShowRoom once the list is already close to it. CheckForDrag and Update then pan
 * the container while the pointer is held. Update eases the container toward containerPos every
 * frame, so drag, MoveRoom and CenterOnItems all work by changing that one target.
 * ActivatePaintingSlots downloads images for the paintings the player has reached and counts them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Room : MonoBehaviour
{
    /// <summary>
    /// Assigned by the popup right after Instantiate, so it is null while Awake runs; Update,
    /// Pressed, ShowRoom, HideRoom and ActivatePaintingSlots all read it.
    /// </summary>
    [HideInInspector] public RoomPopup popup;
    [HideInInspector] public ScrollRect scrollRect;

    [HideInInspector] public RectTransform Container;
    [HideInInspector] public RectTransform RoomImage;

    /// <summary>
    /// Overlay shown while the room is locked; the Locked setter switches it on and off with the
    /// flag.
    /// </summary>
    public GameObject lockedObject;
    public TextMeshProUGUI paintingsAmountText;
    public TextMeshProUGUI itemsAmountText;
    public GameObject itemsAmountImage;

    public RoomItemSlot[] slots;
    public RoomPaintingSlot[] paintingSlots;

    /// <summary>
    /// Localization keys that OnEnable turns into preTexts and postTexts; the popup shows preTexts
    /// when this room unlocks and postTexts after a painting reveal that unlocks the next room.
    /// </summary>
    public string[] preUnlockTerms;
    public string[] postUnlockTerms;

    public string[] preTexts;
    public string[] postTexts;

    /// <summary>
    /// Summed by the popup over all rooms to set the scroll content height.
    /// </summary>
    public float height = 1462.3f;
    /// <summary>
    /// One-based room number set by the popup; it is compared with the active level's room to
    /// decide which paintings are reached, and room 1 hides its item counter.
    /// </summary>
    public int listIndex;
    /// <summary>
    /// True only while zoomed in by ShowRoom; CheckForDrag ignores presses otherwise, and scripted
    /// reveals clear it right after zooming in.
    /// </summary>
    public bool open;
    public bool dragging;
    public bool canDrag = true;

    private bool locked;
    /// <summary>
    /// Scales the per-frame pointer movement in world units into container local units.
    /// </summary>
    private float dragSpeed = 40.0f;
    private Vector2 initialMousePosition;

    /// <summary>
    /// Target local position the container eases toward in Update; zero is the unpanned centre.
    /// </summary>
    private Vector3 containerPos = Vector3.zero;
    private Vector3 lastPos = Vector3.zero;

    /// <summary>
    /// Edge markers under RoomImage whose world positions are tested against the camera's half
    /// extents to push the pan back once an image edge comes into view.
    /// </summary>
    private Transform left;
    private Transform right;
    private Transform top;
    private Transform bottom;

    private int paintingsAmount;
    private int itemsAmount;

    void Awake ()
    {
        // These child names must exist in the prefab, or the lookups that follow fail.
        Container = transform.Find("Container").GetComponent<RectTransform>();
        RoomImage = Container.Find("RoomImage").GetComponent<RectTransform>();

        left = RoomImage.Find("Left");
        right = RoomImage.Find("Right");
        top = RoomImage.Find("Top");
        bottom = RoomImage.Find("Bottom");

        // Only active slots are gathered, since the default search skips inactive children.
        slots = Container.GetComponentsInChildren<RoomItemSlot>();
        paintingSlots = Container.GetComponentsInChildren<RoomPaintingSlot>();

        // Paintings start fully transparent; SetImage or a later fade brings their alpha back to
        // 1.
        foreach (RoomPaintingSlot rps in paintingSlots)
        {
            rps.SetInvisible();
        }
    }

    /// <summary>
    /// Linear search; with duplicate itemIndex values the first slot in array order wins, and null
    /// comes back when none matches.
    /// </summary>
    public RoomItemSlot GetItemSlotFromIndex(int index)
    {
        foreach (RoomItemSlot ris in slots)
        {
            if (ris.itemIndex == index)
            {
                return ris;
            }
        }

        return null;
    }

    public RoomPaintingSlot GetPaintingSlotFromIndex(int index)
    {
        foreach (RoomPaintingSlot rps in paintingSlots)
        {
            if (rps.pictureIndex == index)
            {
                return rps;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the painting counter from zero, loading slots in array order; every yield break
    /// ends the whole pass, so slots after the first unreached one are not loaded either.
    /// </summary>
    public IEnumerator ActivatePaintingSlots()
    {
        paintingsAmount = 0;

        foreach (RoomPaintingSlot rps in paintingSlots)
        {
            // Keeps the image's current material on the slot before the download replaces it with
            // the camera material.
            rps.material = rps.paintingImage.material;

            int ti = GameHandler.Instance.activeImageInformation.clr.RoomPaintingTotalIndex;
            int ri = (int)GameHandler.Instance.activeImageInformation.clr.Room;
            // On a painting level the reached count is one lower: with RoomPaintingTotalIndex 5 it
            // becomes 4, so in the active room a slot with pictureIndex 5 ends the pass.
            int extraIndex = GameHandler.Instance.activeImageInformation.clr.IsPaintingLevel ? -1 : 0;

            // A room after the player's room has nothing reached; a room before it has every
            // painting reached.
            if (ri < listIndex)
            {
                yield break;
            }
            else if (ri > listIndex)
            {
                // we can go ahead
            }
            else if (ti + extraIndex < rps.pictureIndex)
            {
                yield break;
            }

            // A painting earned since the collection last showed it waits for its reveal.
            if (rps == popup.newPaintingSlot)
            {
                // Stopping here also leaves later slots of this room unloaded until the reveal has
                // played.
                yield break;
            }

            // Query carries this room's number, the slot's picture index and the player's locale
            // ID.
            string url = IxsavelWWW.API_URL + "get_painting_image.php" +
                "?r=" + listIndex +
                "&ri=" + rps.pictureIndex +
                "&l=" + GameHandler.Get("LocaleID");
            // Waiting on each download keeps requests one at a time; the callback is the only
            // place this counter grows, so a failed download leaves it short.
            yield return StartCoroutine(WwwManager.Instance.GetSpriteFromURL(url, (sprite) =>
            {
                // The image material comes from the camera matching the slot's cameraScore; the
                // disable and enable pair right after the assignment redraws the image with it.
                CameraItem camera = ProgressHandler.Instance.GetCamera(rps.cameraScore);
                Material mat = camera.uiMaterial;

                rps.paintingImage.material = mat;
                rps.paintingImage.enabled = false;
                rps.paintingImage.enabled = true;

                rps.SetImage(sprite);

                AddPaintingsAmount();
            }));
        }
    }

    /// <summary>
    /// Runs on every activation, so drag is allowed again and the localized texts are looked up
    /// fresh each time.
    /// </summary>
    void OnEnable()
    {
        canDrag = true;

        // Room 1 shows no item counter, and its painting text is widened to 86.2 units to fill the
        // space.
        if (listIndex == 1)
        {
            itemsAmountText.gameObject.SetActive(false);
            itemsAmountImage.SetActive(false);
            Vector2 size = paintingsAmountText.rectTransform.sizeDelta;
            size.x = 86.2f;
            paintingsAmountText.rectTransform.sizeDelta = size;
        }

        preTexts = new string[preUnlockTerms.Length];
        postTexts = new string[postUnlockTerms.Length];

        for (int i = 0; i < preUnlockTerms.Length; i++)
        {
            preTexts[i] = GameHandler.Get(preUnlockTerms[i]);
        }

        for (int i = 0; i < postUnlockTerms.Length; i++)
        {
            postTexts[i] = GameHandler.Get(postUnlockTerms[i]);
        }
    }

    /// <summary>
    /// Leaves a disabled room zoomed out and not dragging, with a centred pan target; dragging
    /// stays blocked until OnEnable allows it again.
    /// </summary>
    void OnDisable()
    {
        open = false;
        dragging = false;
        canDrag = false;

        containerPos = Vector3.zero;
    }

    public void AddPaintingsAmount()
    {
        paintingsAmount++;
        // For example, the third painting loaded in a room with 8 slots shows "3/8".
        paintingsAmountText.text = paintingsAmount + "/" + paintingSlots.Length;
    }

    public void AddItemsAmount()
    {
        itemsAmount++;
        itemsAmountText.text = itemsAmount + "/" + slots.Length;
    }

    /// <summary>
    /// Only the number is cleared; the text keeps its old value until the next AddItemsAmount
    /// rewrites it.
    /// </summary>
    public void ResetItemsAmount()
    {
        itemsAmount = 0;
    }

    void Update ()
    {
        // Rooms whose world y lies beyond 11 units either way hide their container; it comes back
        // as soon as the room scrolls inside that band.
        if (transform.position.y < -11.0f || transform.position.y > 11.0f)
        {
            Container.gameObject.SetActive(false);
        }
        else
        {
            Container.gameObject.SetActive(true);
        }

        // A locked room neither eases nor pans.
        if (Locked)
        {
            return;
        }

		lastPos = Container.localPosition;
		// With a factor of 10 times the frame time, each frame at 60 fps covers about a sixth of
		// the remaining distance, giving an exponential ease.
		Container.localPosition = Vector3.Lerp(Container.localPosition, containerPos, 10 * Time.deltaTime);

        // Easing keeps running during scripted reveals, but no pointer panning happens while input
        // is blocked.
        if (!popup.canClick)
        {
            return;
        }

        // orthographicSize is half the view height; the width follows from the screen aspect, e.g.
        // size 5 on 1920x1080 gives 10 by about 17.78, so maxWidth is about 8.89.
        float cameraHeight = CameraHandler.Instance.UICamera.orthographicSize * 2;
        float cameraWidth = (cameraHeight / Screen.height) * Screen.width;

        float maxWidth = cameraWidth / 2;
        float maxHeight = cameraHeight / 2;

        if (!canDrag)
        {
            return;
        }

        if (!dragging)
        {
            return;
        }

        // Releasing ends the drag; the next press has to go through CheckForDrag again.
        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
            return;
        }

        Vector2 mousePosition = (Vector2)CameraHandler.Instance.UICamera.ScreenToWorldPoint(Input.mousePosition);
        Vector2 deltaPosition = mousePosition - initialMousePosition;
        // Storing the new pointer position makes each frame add only the movement since the
        // previous frame.
        initialMousePosition = mousePosition;

        deltaPosition *= dragSpeed;

        Vector3 nextPos = containerPos;

        nextPos.x += deltaPosition.x;
        nextPos.y += deltaPosition.y;

        // Once an edge marker is inside the view, twice the absolute movement is added away from
        // that edge: with the left edge visible, a rightward delta of 40 nets +40 − 80 = −40, and
        // a leftward −40 nets −120.
        if (Mathf.Abs(left.position.x) < maxWidth)
        {
            nextPos.x -= Mathf.Abs(deltaPosition.x) * 2;
        }

        if (Mathf.Abs(right.position.x) < maxWidth)
        {
            nextPos.x += Mathf.Abs(deltaPosition.x) * 2;
        }

        if (Mathf.Abs(top.position.y) < maxHeight)
        {
            nextPos.y += Mathf.Abs(deltaPosition.y) * 2;
        }

        if (Mathf.Abs(bottom.position.y) < maxHeight)
        {
            nextPos.y -= Mathf.Abs(deltaPosition.y) * 2;
        }

        containerPos = nextPos;
    }

    public void CheckForDrag ()
    {
        // Presses on a room that is not zoomed in start no drag.
        if (!open)
        {
            return;
        }

        dragging = true;
        // Starting pointer in world units, the reference for the first frame's delta in Update.
        initialMousePosition = (Vector2)CameraHandler.Instance.UICamera.ScreenToWorldPoint(Input.mousePosition);
    }

    public void Pressed()
    {
        if (!popup.canClick)
        {
            return;
        }

        if (!canDrag)
        {
            return;
        }

        // The list always starts scrolling toward this room; the returned difference is in
        // hundredths of the normalized scroll, so under 4 means the list was already within 0.04
        // of the room and this tap zooms in.
        float difference = popup.MoveListToRoom(this);

        difference = Mathf.Abs(difference);
        if (difference < 4.0f && !open)
        {
            ShowRoom();
        }
    }

    public void MoveRoom(Vector3 pos)
    {
        containerPos = pos;
    }

    /// <summary>
    /// Chooses one of three pans: an item more than 0.5 world units left of the container centre
    /// gives x = 85, right of it gives −85, otherwise 0; y is always 60 and z is kept. itemIndex
    /// must match a slot here.
    /// </summary>
    public void CenterOnItems(int itemIndex)
    {
        RoomItemSlot slot = GetItemSlotFromIndex(itemIndex);

        float itemWorldPos = slot.transform.position.x;
        float roomWorldPos = Container.position.x;

        float offset = itemWorldPos - roomWorldPos;
        float absOffset = Mathf.Abs(offset);

        float x = 0.0f;

        if (absOffset > 0.5f)
        {
            if (offset < 0.0f)
            {
                x = 85.0f;
            }
            else
            {
                x = -85.0f;
            }
        }

        float z = containerPos.z;

        Vector3 pos = new Vector3(x, 60.0f, z);

        MoveRoom(pos);
    }

    /// <summary>
    /// Scales the room up 2.5 times in 0.3 s, registers it as the popup's opened room so GoBack can
    /// close it, and freezes the list scroll so the drag pans the room instead.
    /// </summary>
    public void ShowRoom()
    {
        if (Locked)
        {
            return;
        }

        AudioHandler.Instance.PlayZoomInSound();

        LeanTween.scale(gameObject, new Vector3(2.5f, 2.5f, 1.0f), 0.3f).setEase(LeanTweenType.easeInOutSine);
        open = true;
        canDrag = true;
        popup.openedRoom = this;
        popup.DeactivateScrollList();
    }

    /// <summary>
    /// Reverses ShowRoom and resets the pan target so the container eases back to centre; the list
    /// scroll comes back only when input is allowed, so scripted sequences keep it frozen.
    /// </summary>
    public void HideRoom()
    {
        AudioHandler.Instance.PlayZoomOutSound();
        LeanTween.scale(gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.3f).setEase(LeanTweenType.easeInOutSine);
        open = false;
        dragging = false;

        containerPos = Vector3.zero;

        popup.openedRoom = null;

        if (popup.canClick)
        {
            popup.ActivateScrollList();
        }
    }

    /// <summary>
    /// Fades the first child of the lock overlay over one second, then hides the overlay fully and
    /// clears Locked, which also deactivates it; callers wait on it with yield return.
    /// </summary>
    public IEnumerator unlock()
    {
        LeanTween.alpha(lockedObject.transform.GetChild(0).GetComponent<RectTransform>(), 0.0f, 1.0f);
        yield return Yielders.Get(1.0f);

        AudioHandler.Instance.PlayLightSound();

        lockedObject.GetComponent<CanvasGroup>().alpha = 0.0f;
        Locked = false;
    }

    /// <summary>
    /// The setter keeps the overlay's active state in step with the flag, so lockedObject must be
    /// set before Locked is written.
    /// </summary>
    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            locked = value;
            lockedObject.SetActive(value);
        }
    }
}
