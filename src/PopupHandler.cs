using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Opens the game's popups under this canvas from MetaGameManager's prefabs. Main popups queue and
/// show one at a time; dialogs opened from inside a popup (common, user info, language) go on top
/// at once. ClosePopup reports each closed popup through RemovePopupFromQueue.
/// </summary>
public class PopupHandler : MonoBehaviour
{
    public static PopupHandler Instance;

    // Scene overlays, not queued.
    public GameObject EmmaPopup;
    public GameObject loadingPopup;

    // What the open object-type popup is about.
    public HouseRoomObject objectTypeRoomObject;
    public UserMetaGameTodoItem objectTypeTodoItem;
    public GameObject[] objectTypes;

    public float closeTime = 0.5f;

    class Popup
    {
        public RectTransform prefab;
        public Action<RectTransform> onShown;
        public Action onClosed;
        public RectTransform shown;
        public bool instantiated;
    }

    // The first entry is the popup on screen; the rest wait for it to close.
    readonly List<Popup> queue = new List<Popup>();
    Popup commonPopup;
    Popup todoPopup;
    Coroutine hideEmmaRoutine;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // A popup destroyed without reporting its close frees the queue all the same.
        if (queue.Count > 0 && queue[0].instantiated && queue[0].shown == null)
        {
            Popup gone = queue[0];
            queue.RemoveAt(0);
            if (gone.onClosed != null)
                gone.onClosed();
            RaycastHandler.CAN_CLICK = true;
            ShowNext();
        }
    }

    Popup Show(RectTransform prefab, bool onTop, Action<RectTransform> onShown = null, Action onClosed = null)
    {
        if (prefab == null)
        {
            Debug.LogWarning("PopupHandler: no prefab for this popup");
            return null;
        }

        Popup popup = new Popup { prefab = prefab, onShown = onShown, onClosed = onClosed };
        if (onTop)
        {
            queue.Insert(0, popup);
            Open(popup);
        }
        else
        {
            queue.Add(popup);
            ShowNext();
        }
        return popup;
    }

    void ShowNext()
    {
        if (queue.Count > 0 && !queue[0].instantiated)
            Open(queue[0]);
    }

    void Open(Popup popup)
    {
        popup.instantiated = true;
        popup.shown = Instantiate(popup.prefab, transform);
        popup.shown.localPosition = Vector3.zero;
        popup.shown.localScale = Vector3.one;
        popup.shown.gameObject.SetActive(true);
        popup.shown.SetAsLastSibling();
        RaycastHandler.CAN_CLICK = false;

        if (popup.onShown != null)
            popup.onShown(popup.shown);
    }

    /// <summary>
    /// Closing the popup on screen shows the next one waiting.
    /// </summary>
    public void RemovePopupFromQueue(RectTransform popup)
    {
        Popup closed = queue.Find(p => p.instantiated && p.shown == popup);
        if (closed == null)
            return;

        queue.Remove(closed);
        if (closed.onClosed != null)
            closed.onClosed();
        ShowNext();
    }

    /// <summary>
    /// Closes a popup as ClosePopup does; one that never showed just leaves the queue.
    /// </summary>
    void Close(Popup popup)
    {
        if (popup == null)
            return;

        if (!popup.instantiated)
        {
            queue.Remove(popup);
            return;
        }

        RectTransform shown = popup.shown;
        RemovePopupFromQueue(shown);
        RaycastHandler.CAN_CLICK = queue.Count == 0;

        if (shown == null)
            return;

        Animator anim = shown.GetComponent<Animator>();
        if (anim != null)
            anim.SetTrigger("TriggerClose");
        Destroy(shown.gameObject, closeTime);
    }

    static Transform FindChild(Transform root, string name)
    {
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == name)
                return t;
        }
        return null;
    }

    static void SetText(Transform root, string name, string text)
    {
        Transform t = FindChild(root, name);
        if (t != null && t.GetComponent<TMP_Text>() != null)
            t.GetComponent<TMP_Text>().text = text;
    }

    /// <summary>
    /// Wires the named button to the action and labels it; without an action the button is hidden.
    /// </summary>
    static void SetButton(Transform root, string name, string label, Action action)
    {
        Transform t = FindChild(root, name);
        if (t == null)
            return;

        t.gameObject.SetActive(action != null);
        if (action == null)
            return;

        TMP_Text text = t.GetComponentInChildren<TMP_Text>(true);
        if (text != null)
            text.text = label;

        Button button = t.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => action());
        }
    }

    MetaGameManager Prefabs
    {
        get
        {
            if (MetaGameManager.instance == null)
                Debug.LogWarning("PopupHandler: no MetaGameManager holds the popup prefabs");
            return MetaGameManager.instance;
        }
    }

    /// <summary>
    /// With onOk the popup shows one button (button1) that runs it; otherwise a yes (button1) and a
    /// no (button2) button. The buttons do not close the popup: the callers call HideCommonPopup.
    /// Children: "Title" and "Text" (TMP texts), "OkButton", "YesButton", "NoButton" (Buttons with
    /// a TMP label).
    /// </summary>
    public void ShowCommonPopup(string title, string text, Action onOk, Action onYes, Action onNo, string button1, string button2)
    {
        if (Prefabs == null)
            return;

        if (commonPopup != null)
            Close(commonPopup);

        bool single = onOk != null || (onYes == null && onNo == null);
        if (single && onOk == null)
            onOk = HideCommonPopup;

        commonPopup = Show(Prefabs.commonPrefab, true, (popup) =>
        {
            SetText(popup, "Title", title);
            SetText(popup, "Text", text);
            SetButton(popup, "OkButton", button1, single ? onOk : null);
            SetButton(popup, "YesButton", button1, single ? null : (onYes ?? HideCommonPopup));
            SetButton(popup, "NoButton", button2, single ? null : (onNo ?? HideCommonPopup));
        });
    }

    public void HideCommonPopup()
    {
        Popup popup = commonPopup;
        commonPopup = null;
        Close(popup);
    }

    /// <summary>
    /// The win waits on BasePuzzleHandler.readyToContinue, which closing this popup sets. A child
    /// "ContinueButton" closes it.
    /// </summary>
    public void ShowAfterPuzzlePopup()
    {
        if (Prefabs == null)
            return;

        Popup entry = null;
        BasePuzzleHandler puzzle = FindObjectOfType<BasePuzzleHandler>();
        entry = Show(Prefabs.afterPuzzlePrefab, false, (popup) =>
        {
            // The level's result: its number and the words solved.
            if (puzzle != null && puzzle.imageInformation != null)
            {
                SetText(popup, "Level", puzzle.imageInformation.clr.LevelOrder + string.Empty);
                SetText(popup, "Words", puzzle.completedWords.Length + "/" + puzzle.activeWords.Length);
            }
            Transform t = FindChild(popup, "ContinueButton");
            if (t != null && t.GetComponent<Button>() != null)
                t.GetComponent<Button>().onClick.AddListener(() => Close(entry));
        }, () =>
        {
            // The balances the level's save gave (its coins and star) are shown before the puzzle goes on.
            if (puzzle != null && MetaGameCurrency.instance != null)
                MetaGameCurrency.instance.Sync(() => puzzle.readyToContinue = true, true);
            else if (puzzle != null)
                puzzle.readyToContinue = true;
        });
    }

    public void ShowShopPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.shopPrefab, false);
    }

    public void ShowPlayPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.playPrefab, false);
    }

    /// <summary>
    /// The end of the story so far; a task chain's event asks for it.
    /// </summary>
    public void ShowToBeContinuedPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.toBeContinuedPrefab, false);
    }

    public void ShowNoAdsPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.noAdsPrefab, false);
    }

    public void ShowDailyPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.dailyPrefab, false);
    }

    public void ShowTodoPopup()
    {
        ShowTodoPopup(0);
    }

    /// <summary>
    /// The popup opens on the given tab (TodoListPopup.startPage is read when it starts).
    /// </summary>
    public void ShowTodoPopup(int page)
    {
        if (Prefabs != null)
            todoPopup = Show(Prefabs.todoPrefab, false, (popup) => TodoListPopup.startPage = page);
    }

    public void HideTodoPopup()
    {
        Popup popup = todoPopup;
        todoPopup = null;
        Close(popup);
    }

    public void ShowUserInfoPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.userInfoPrefab, true);
    }

    public void ShowLanguagePopup()
    {
        if (Prefabs != null)
            Show(Prefabs.languagePrefab, true);
    }

    /// <summary>
    /// The object and its variant choices (item is null on a long press) stay here for the popup.
    /// </summary>
    public void ShowObjectTypePopup(HouseRoomObject roomObject, UserMetaGameTodoItem item, GameObject[] types)
    {
        if (Prefabs == null)
            return;

        objectTypeRoomObject = roomObject;
        objectTypeTodoItem = item;
        objectTypes = types;
        Show(Prefabs.objectTypePrefab, false, (popup) =>
        {
            ObjectTypePopup typePopup = popup.GetComponent<ObjectTypePopup>();
            if (typePopup != null)
                typePopup.SetProperties(roomObject, item, types);
        });
    }

    public void ShowEmmaPopup()
    {
        if (hideEmmaRoutine != null)
            StopCoroutine(hideEmmaRoutine);
        hideEmmaRoutine = null;

        EmmaPopup.SetActive(true);
        EmmaPopup.transform.SetAsLastSibling();
        EmmaPopup.SendMessage("SlideIn", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Emma slides out first, then the popup turns off.
    /// </summary>
    public void HideEmmaPopup()
    {
        if (hideEmmaRoutine == null && EmmaPopup.activeSelf)
            hideEmmaRoutine = StartCoroutine(hideEmma());
    }

    IEnumerator hideEmma()
    {
        yield return Yielders.Get(closeTime);
        EmmaPopup.SetActive(false);
        hideEmmaRoutine = null;
    }

    /// <summary>
    /// A click-blocking overlay over everything; children "Quote", "Background" and "Spinner" are
    /// shown as asked.
    /// </summary>
    public void ShowLoadingPopup(bool showQuote, bool showBackground, bool showSpinner)
    {
        loadingPopup.SetActive(true);
        loadingPopup.transform.SetAsLastSibling();
        SetPart(loadingPopup.transform, "Quote", showQuote);
        SetPart(loadingPopup.transform, "Background", showBackground);
        SetPart(loadingPopup.transform, "Spinner", showSpinner);
        RaycastHandler.CAN_CLICK = false;
    }

    public void HideLoadingPopup()
    {
        loadingPopup.SetActive(false);
        RaycastHandler.CAN_CLICK = queue.Count == 0;
    }

    /// <summary>
    /// The bonus-word popup (ExtraWord) with the player's count from PuzzleUIHandler's
    /// ExtraWordHandler; a reward waiting makes it the claim popup.
    /// </summary>
    public void ShowExtraWordInfoPopup()
    {
        if (Prefabs == null)
            return;

        Show(Prefabs.extraWordPrefab, false, (popup) =>
        {
            ExtraWord extraWord = popup.GetComponent<ExtraWord>();
            ExtraWordHandler ewh = PuzzleUIHandler.Instance != null ? PuzzleUIHandler.Instance.extraWordHandler : null;
            if (extraWord != null && ewh != null)
                extraWord.UpdateVisuals(ewh.progressWords, ewh.maxWords, ewh.reward);
        });
    }

    /// <summary>
    /// One bonus word added: ExtraWordProgress reads the count itself and closes after its bar.
    /// </summary>
    public void ShowExtraWordProgressPopup()
    {
        if (Prefabs != null)
            Show(Prefabs.extraWordProgressPrefab, false);
    }

    static void SetPart(Transform root, string name, bool active)
    {
        Transform t = FindChild(root, name);
        if (t != null)
            t.gameObject.SetActive(active);
    }
}
