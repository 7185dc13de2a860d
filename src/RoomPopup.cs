/*
 * Builds and drives the scrolling collection of rooms. Awake and Reset instantiate one room prefab
 * per number from amountOfRooms down to 1, wire each to this popup and size the scroll content to
 * their summed heights. initialize scrolls to the player's room, compares the level results with
 * saved PlayerPrefs keys to find a newly earned painting, locks rooms beyond reach and loads
 * painting images. showEarned then plays the scripted reveals (won item, new painting, room
 * unlock) with input blocked through canClick. initItems fetches owned items from the backend and
 * fills the item slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RoomPopup : MonoBehaviour
{
    /// <summary>
    /// The first popup to wake becomes the shared instance; later ones destroy their GameObject.
    /// </summary>
    public static RoomPopup Instance = null;
    public int amountOfRooms = 16;
    public float moveTime = 0.75f;

    public ScrollRect ScrollRect;
    public RectTransform Content;
    public GameObject backButton;

    public Transform Parent;

    public AnimationCurve curve;

    private float totalHeight;
    private UserItemsResult _uis;

    public Room openedRoom;
    /// <summary>
    /// Input gate for the whole collection: false during scripted reveals, checked by room presses,
    /// room panning and HideRoom before the list scroll is re-enabled.
    /// </summary>
    public bool canClick = true;
    private int savedRoomIndex = -1;
    private int savedRoomPaintingIndex;
    /// <summary>
    /// Set after the first full initialize, so later calls only rescroll and fade in.
    /// </summary>
    private bool initiatedPaintings;
    /// <summary>
    /// showEarned waits on this before revealing a won item.
    /// </summary>
    public bool initiatedItems;

    // A painting earned since the collection last showed the player's level, waiting for its
    // reveal, and the room a finished room unlocks with it.
    [HideInInspector] public RoomPaintingSlot newPaintingSlot;
    /// <summary>
    /// Zero means no room unlock is pending; initialize sets it and showEarned clears it after the
    /// reveal.
    /// </summary>
    private int newRoomIndex;

    /// <summary>
    /// Filled from the highest room number down to 1, so list order is the reverse of room order.
    /// </summary>
    public List<Room> rooms = new List<Room>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        totalHeight = 0.0f;

        // A prefab named room_i must exist for every i from 1 to amountOfRooms; each is appended
        // under Parent, so sibling order also runs from the highest room down to room 1.
        for (int i = amountOfRooms; i >= 1; i--)
        {
            GameObject go = Instantiate((GameObject)Resources.Load("Prefabs/Rooms/room_" + i));
            Room r = go.GetComponent<Room>();

            r.scrollRect = ScrollRect;
            r.popup = this;
            r.listIndex = i;

            go.transform.parent = Parent;
            go.transform.localScale = Vector3.one;
            // Scale and position are reset after reparenting so each room starts at the parent's
            // origin at unit size.
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);

            // With 16 rooms at the default 1462.3 the content is 23396.8 units tall.
            totalHeight += r.height;

            rooms.Add(r);
        }

        Vector2 size = Content.sizeDelta;

        size.y = totalHeight;

        Content.sizeDelta = size;
    }

    void OnEnable()
    {
        canClick = true;
    }
    /// <summary>
    /// Clearing both flags makes the next initialize reload paintings and items for the rebuilt
    /// rooms.
    /// </summary>
    public void Reset()
    {
        initiatedItems = false;
        initiatedPaintings = false;

        for (int i = 0; i < rooms.Count; i++)
        {
            Destroy(rooms[i].gameObject);
        }

        rooms.Clear();

        totalHeight = 0.0f;

        for (int i = amountOfRooms; i >= 1; i--)
        {
            GameObject go = Instantiate((GameObject)Resources.Load("Prefabs/Rooms/room_" + i));
            Room r = go.GetComponent<Room>();

            r.scrollRect = ScrollRect;
            r.popup = this;
            r.listIndex = i;

            go.transform.parent = Parent;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);

            totalHeight += r.height;

            rooms.Add(r);
        }

        Vector2 size = Content.sizeDelta;

        size.y = totalHeight;

        Content.sizeDelta = size;
    }

    /// <summary>
    /// Jumps the list to the room, zooms in, then clears canDrag and open so the player can neither
    /// pan nor tap, pans to the item's side and fades the item in after 0.5 s, holds 3 s and zooms
    /// out. Input and the list scroll stay blocked at the end; the caller restores them.
    /// </summary>
    public IEnumerator showNewItemPopup(int roomIndex, int itemIndex, bool alreadyInitiated)
    {
        canClick = false;

        DeactivateScrollList();

        Room r = GetRoomFromIndex(roomIndex);
        MoveListToRoom(r, true);

        r.ShowRoom();
        r.canDrag = false;
        r.open = false;
        r.CenterOnItems(itemIndex);

        if (r != null)
        {
            RoomItemSlot ris = r.GetItemSlotFromIndex(itemIndex);

            yield return Yielders.Get(0.5f);

            if (ris != null)
            {
                ris.FadeInImage(r, alreadyInitiated);
            }
        }

        yield return Yielders.Get(3.0f);

        r.HideRoom();

        DeactivateScrollList();
        r.canDrag = false;
    }

    public void ShowNewPaintingPopup(int roomIndex, int roomAmount)
    {
        canClick = false;
        // No room unlock is requested, so the next-room index 1 is never used here.
        StartCoroutine(showNewPaintingPopup(roomIndex, roomAmount, false, 1));
    }

    public IEnumerator showNewPaintingPopup(int roomIndex, int roomAmount, bool newRoom, int nextRoomIndex)
    {
        canClick = false;

        DeactivateScrollList();

        Room r = GetRoomFromIndex(roomIndex);
        MoveListToRoom(r, true);

        r.ShowRoom();
        r.canDrag = false;
        r.open = false;
        // Pans the zoomed room to a fixed offset 77 units down before the painting appears.
        r.MoveRoom(new Vector3(0, -77.0f, 0));

        if (r != null)
        {
            RoomPaintingSlot rps = r.GetPaintingSlotFromIndex(roomAmount);

            if (rps != null)
            {
                // Waits for the download plus the one-second pause inside the reveal; the fade
                // itself carries on afterwards.
                yield return rps.InitImage(r, true);

                // Outside onboarding step 4 the speech popup appears 3.5 s later and the sequence
                // polls every 0.1 s until the onboarding handler clears its wait flag.
                if (GameHandler.Instance.onboardingStep != 4)
                {
                    yield return Yielders.Get(3.5f);
                    PopupHandler.Instance.ShowEmmaPopup();
                    OnboardingHandler.Instance.emmaWait = true;

                    if (newRoom)
                    {
                        // The next-room speech lines replace the default speech only when this
                        // reveal unlocks a room.
                        PopupHandler.Instance.EmmaPopup.GetComponent<EmmaPopup>().SetSpeechText(r.postTexts);
                    }

                    while (OnboardingHandler.Instance.emmaWait)
                    {
                        yield return Yielders.Get(0.1f);
                    }
                }
            }
        }

        savedRoomIndex = roomIndex;
        savedRoomPaintingIndex = roomAmount;

        if (GameHandler.Instance.onboardingStep == 4)
        {
            yield return Yielders.Get(3.0f);
        }
        else
        {
            yield return Yielders.Get(1.0f);
        }

        r.HideRoom();

        // When room 1 is the revealed room, no unlock follows.
        if (newRoom && roomIndex != 1)
        {
            yield return unlockRoom(nextRoomIndex);
        }

        DeactivateScrollList();
        r.canDrag = false;
    }

    /// <summary>
    /// Scrolls with animation and waits moveTime for the tween to end, fades the lock, zooms in,
    /// shows the room's unlock speech if it has any, reloads items so the now unlocked room gets
    /// its pictures, and waits for the speech to be dismissed before zooming out.
    /// </summary>
    public IEnumerator unlockRoom(int roomIndex)
    {
        Room r = GetRoomFromIndex(roomIndex);
        MoveListToRoom(r, false);

        yield return Yielders.Get(moveTime);
        yield return r.unlock();
        r.ShowRoom();

        yield return Yielders.Get(1.5f);

        if (r.preTexts.Length > 0)
        {
            PopupHandler.Instance.ShowEmmaPopup();
            PopupHandler.Instance.EmmaPopup.GetComponent<EmmaPopup>().SetSpeechText(r.preTexts);
            OnboardingHandler.Instance.ToggleEmmaWait(true);
        }

        yield return initItems();
        yield return Yielders.Get(2.0f);

        while (OnboardingHandler.Instance.emmaWait)
        {
            yield return Yielders.Get(0.1f);
        }

        r.HideRoom();
        yield return Yielders.Get(0.5f);
    }

    public IEnumerator initialize(bool FadeIn = false, bool hideButton = false)
    {
        // The list scroll is enabled before anything else.
        ActivateScrollList();

        CanvasGroup cg = backButton.GetComponent<CanvasGroup>();
        if (hideButton)
        {
            cg.interactable = false;
            cg.alpha = 0;
        }
        else
        {
            cg.interactable = true;
            cg.alpha = 1;
        }

        // Items load alongside the painting pass rather than before it, and only on a call that
        // fades in.
        if (!initiatedItems && FadeIn)
        {
            StartCoroutine(initItems());
        }

        int activeRoomIndex = (int)GameHandler.Instance.activeImageInformation.clr.Room;
        // For a room number outside the built range this is null and the list is not scrolled.
        Room activeRoom = GetRoomFromIndex(activeRoomIndex);

        if (activeRoom != null)
        {
            MoveListToRoom(activeRoom, true);
        }

        // After the first full pass, later calls only fade in and return.
        if (initiatedPaintings)
        {
            if (FadeIn)
            {
                AudioHandler.Instance.FadeRoomMusic(true);
                LeanTween.alphaCanvas(this.GetComponent<CanvasGroup>(), 1, 0.15f);
            }

            yield break;
        }

        // The room and painting last shown are kept across starts; a later painting of the
        // player's level (or the last of the room before, which unlocks this one) is revealed.
        CurrentLevelResults clr = GameHandler.Instance.activeImageInformation.clr;
        // For example, RoomPaintingTotalIndex 6 on a painting level gives 5.
        int paintingIndex = clr.RoomPaintingTotalIndex + (clr.IsPaintingLevel ? -1 : 0);
        // Moving past the last shown room means the room before the active one was finished: its
        // slot whose pictureIndex equals its slot count is revealed, and the active room is
        // unlocked. With ROOM_SHOWN 3 and active room 4, room 3's last painting is revealed and
        // room 4 unlocks.
        if (activeRoomIndex > PlayerPrefs.GetInt("ROOM_SHOWN", 1))
        {
            Room finished = GetRoomFromIndex(activeRoomIndex - 1);
            newPaintingSlot = finished.GetPaintingSlotFromIndex(finished.paintingSlots.Length);
            newRoomIndex = activeRoomIndex;
        }
        else if (activeRoomIndex == PlayerPrefs.GetInt("ROOM_SHOWN", 1) && paintingIndex > PlayerPrefs.GetInt("ROOM_PAINTING_SHOWN", 1))
        {
            newPaintingSlot = activeRoom.GetPaintingSlotFromIndex(paintingIndex);
        }
        // Saved before the reveals play, so the next comparison finds nothing new.
        PlayerPrefs.SetInt("ROOM_SHOWN", activeRoomIndex);
        PlayerPrefs.SetInt("ROOM_PAINTING_SHOWN", paintingIndex);
        PlayerPrefs.Save();

        for (int i = 0; i < rooms.Count; i++)
        {
            Room r = rooms[i];

			// Rooms above the active room are locked, but the clamp to at least 2 keeps rooms 1
			// and 2 open; a room about to be unlocked (above 2) also stays locked until its
			// reveal. Active room 1 locks 3 and up; active room 5 with a pending unlock of 5 locks
			// 5 and up.
			if (r.listIndex > Mathf.Clamp(activeRoomIndex, 2, 999) || (r.listIndex == newRoomIndex && newRoomIndex > 2))
            {
                r.Locked = true;
            }
            else
            {
                // Unlocked rooms load their paintings one room after another, highest room number
                // first.
                yield return r.ActivatePaintingSlots();
            }
        }

        initiatedPaintings = true;
        savedRoomIndex = activeRoomIndex;
        savedRoomPaintingIndex = GameHandler.Instance.activeImageInformation.clr.RoomPaintingTotalIndex;

        if (FadeIn)
        {
            AudioHandler.Instance.FadeRoomMusic(true);
            LeanTween.alphaCanvas(this.GetComponent<CanvasGroup>(), 1, 0.15f);
        }
    }

    /// <summary>
    /// Reveals once what was earned since the collection last showed it: an item won from a chest,
    /// then the new painting (for a finished room with the next room's unlock); input comes back
    /// afterwards.
    /// </summary>
    public IEnumerator showEarned()
    {
        if (PlayerPrefs.HasKey("NEW_ITEM_ROOM"))
        {
            int roomIndex = PlayerPrefs.GetInt("NEW_ITEM_ROOM");
            // The key is removed before the reveal plays, so a won item is shown once.
            PlayerPrefs.DeleteKey("NEW_ITEM_ROOM");
            PlayerPrefs.Save();

            // The loaded items already count the won one.
            while (!initiatedItems)
            {
                yield return null;
            }
            yield return showNewItemPopup(roomIndex, PlayerPrefs.GetInt("NEW_ITEM_INDEX"), false);
        }

        if (newPaintingSlot != null)
        {
            // The owning room is found by walking up from the slot.
            Room r = newPaintingSlot.GetComponentInParent<Room>();
            int paintingIndex = newPaintingSlot.pictureIndex;
            newPaintingSlot = null;
            // A room unlock follows only when initialize set newRoomIndex.
            yield return showNewPaintingPopup(r.listIndex, paintingIndex, newRoomIndex > 0, newRoomIndex);

            // The unlocked room's paintings come in once it is open.
            if (newRoomIndex > 2)
            {
                yield return GetRoomFromIndex(newRoomIndex).ActivatePaintingSlots();
            }
            newRoomIndex = 0;
        }

        // Input and the list scroll come back only after every reveal has finished.
        canClick = true;
        ActivateScrollList();
    }

    /// <summary>
    /// Fetches owned items and applies them to unlocked rooms; on failure the items stay as they
    /// are, and whatever waits on this load goes on.
    /// </summary>
    IEnumerator initItems()
    {
        // The callback sets one of the two flags; the loop yields a frame at a time until one is
        // set.
        bool canContinue = false;
        bool failed = false;
        WordMemoriesBackend.GetUserItems((successUir, uis) =>
        {
            if (successUir)
            {
                _uis = uis;
                canContinue = true;
            }
            else
            {
                Debug.LogError("RoomPopup: the room items could not be fetched");
                failed = true;
            }
        });

        while (!canContinue && !failed)
        {
            yield return null;
        }

        if (failed)
        {
            yield break;
        }

        // Counters restart before recounting; their texts change only when the first owned item of
        // a room is counted.
        foreach (Room r in rooms)
        {
            r.ResetItemsAmount();
        }

        // Items in locked rooms are skipped; owned ones are counted before their image arrives,
        // and downloads run one at a time.
        for (int i = 0; i < _uis.Items.Count; i++)
        {
            int roomIndex = (int)_uis.Items[i].Room;
            Room r = GetRoomFromIndex(roomIndex);

            // GetRoomFromIndex may return null; such an item is skipped by the null test below.
            if (r != null && r.Locked)
            {
				continue;
			}
			
            bool owned = _uis.Items[i].Owned;

            if (r != null)
            {
                RoomItemSlot slot = r.GetItemSlotFromIndex(_uis.Items[i].RoomPosition);

                if (slot != null)
                {
                    if (owned)
                        r.AddItemsAmount();


                    // slot and owned are declared inside the loop body, so each callback sees its
                    // own item's values.
                    yield return StartCoroutine(WwwManager.Instance.GetSpriteFromURL(_uis.Items[i].ImageUrl, (sprite) =>
                    {
                        slot.SetImage(sprite, owned);
                    }));
                }
            }
        }

        // Set only after a complete load.
        initiatedItems = true;
    }

    public void FadeIn()
    {
        LeanTween.alphaCanvas(this.GetComponent<CanvasGroup>(), 1, 0.15f);
    }

    /// <summary>
    /// Linear search by room number; null when no room has it.
    /// </summary>
    private Room GetRoomFromIndex(int index)
    {
        foreach (Room r in rooms)
        {
            if (r.listIndex == index)
            {
                return r;
            }
        }

        return null;
    }

    public void MoveListToTop()
    {
        MoveListTo(1.0f);
    }

    public void MoveListToBottom()
    {
        MoveListTo(0.0f);
    }

    /// <summary>
    /// Room k maps to (k − 1)/(count − 1), so room 1 is the bottom (0) and the last room the top
    /// (1); with 16 rooms, room 5 gives 4/15 ≈ 0.267. The returned difference is the current
    /// position minus that target, times 100.
    /// </summary>
    public float MoveListToRoom(Room room, bool skipMovement = false)
    {
        int listIndex = room.listIndex - 1;
        int totalRooms = rooms.Count - 1;

        float normalizedPosition = (float)listIndex / (float)totalRooms;

        normalizedPosition = Mathf.Clamp(normalizedPosition, 0.0f, 1.0f);

        float difference = (ScrollRect.verticalNormalizedPosition - normalizedPosition) * 100;

        MoveListTo(normalizedPosition, skipMovement);

        return difference;
    }

    /// <summary>
    /// With skipMovement the list jumps; otherwise a tween eased by the curve writes the scroll
    /// position over moveTime.
    /// </summary>
    public void MoveListTo(float normalizedPosition, bool skipMovement = false)
    {
        if (skipMovement)
        {
            ScrollRect.verticalNormalizedPosition = normalizedPosition;
        }
        else
        {
            LeanTween.value(ScrollRect.verticalNormalizedPosition, normalizedPosition, moveTime).setEase(curve).setOnUpdate((float val) =>
            {
                ScrollRect.verticalNormalizedPosition = val;
            });
        }
    }

    public void ActivateScrollList()
    {
        ScrollRect.enabled = true;
    }

    public void DeactivateScrollList()
    {
        ScrollRect.enabled = false;
    }

    /// <summary>
    /// Does nothing unless a room is zoomed in; otherwise that room zooms out.
    /// </summary>
    public void GoBack()
    {
        if (openedRoom == null)
        {
            return;
        }

        openedRoom.HideRoom();
    }
}
