using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The variant choice for a piece of furniture: one ObjectTypePopupItem a variant. Choosing an item
/// previews it on the furniture (ObjectTypePopupItem.Selected); confirming keeps it, either by
/// completing the to-do item it was bought with or, on a long press of an owned item, by changing
/// the saved type. Closing without confirming puts the previous variant back.
/// </summary>
public class ObjectTypePopup : MonoBehaviour
{
    public ObjectTypePopupItem itemPrefab;
    public Transform itemParent;
    public CanvasGroup buttonCG;

    // Coins a variant the player does not own yet costs when an owned item is changed.
    public int changePrice = 50;

    [HideInInspector] public List<ObjectTypePopupItem> items = new List<ObjectTypePopupItem>();
    [HideInInspector] public HouseRoomObject roomObject;
    [HideInInspector] public UserMetaGameTodoItem todoItem;
    [HideInInspector] public bool clicked;

    private int startType;
    private bool confirmed;

    /// <summary>
    /// A variant's type is its child index under the furniture, which is what switchToType takes.
    /// </summary>
    public void SetProperties(HouseRoomObject roomObject, UserMetaGameTodoItem todoItem, GameObject[] types)
    {
        this.roomObject = roomObject;
        this.todoItem = todoItem;
        startType = (int)roomObject.SelectedType;
        clicked = false;
        buttonCG.alpha = 0.5f;
        buttonCG.interactable = false;

        long coins = MetaGameCurrency.instance.Coins;
        foreach (GameObject type in types)
        {
            if (type == null || type.transform.parent != roomObject.transform)
                continue;

            int index = type.transform.GetSiblingIndex();
            ObjectTypePopupItem item = Instantiate(itemPrefab, itemParent);
            item.name = "Type" + index;
            item.gameObject.SetActive(true);
            item.popup = this;
            item.type = index;
            item.alreadyOwns = todoItem != null || PlayerPrefs.GetInt(OwnsKey(index), 0) == 1;
            item.changeCost = item.alreadyOwns ? 0 : changePrice;
            item.coinsFrame.SetActive(!item.alreadyOwns);
            item.ownsFrame.SetActive(item.alreadyOwns && todoItem == null);
            item.SetAffordable(coins);

            SpriteRenderer sprite = type.GetComponentInChildren<SpriteRenderer>(true);
            if (sprite != null)
                item.image.sprite = sprite.sprite;
            items.Add(item);
        }
    }

    ObjectTypePopupItem SelectedItem
    {
        get { return items.Find(i => i.Selected); }
    }

    string OwnsKey(int type)
    {
        return "owns_" + roomObject.ItemId + "_type_" + type;
    }

    /// <summary>
    /// The confirm button: keeps the selected variant.
    /// </summary>
    public void Confirm()
    {
        ObjectTypePopupItem selected = SelectedItem;
        if (!clicked || selected == null || confirmed)
            return;

        confirmed = true;
        buttonCG.interactable = false;
        int type = selected.type;

        if (todoItem != null)
        {
            // Buying the to-do item with the chosen variant, as SpendStar does for a fixed type.
            todoItem.Complete(type, selected.changeCost, (result) =>
            {
                if (result != UserMetaGameCompleteTodoResultType.Success)
                {
                    Failed();
                    return;
                }
                Owned(type, selected.changeCost);
                HouseRoomObjectVariant.playFirstAnimation = true;
                WorldEmmaTaskChain chain = WorldEmmaTaskChain.GetTaskChain(todoItem.TaskId, null);
                if (chain != null)
                    chain.Execute(HouseHandler.instance.worldEmma, NextTask, null, PreOrPostTask.Post);
                Close(false);
            });
            return;
        }

        MetaGameContentItem content = MetaGameManager.instance.GetItem(roomObject.ItemId);
        if (type == startType || content == null || PlayerPrefs.GetInt(OwnsKey(startType), 0) == 0)
        {
            // Nothing to save: the same variant, or an item not bought yet, which only previews.
            Close(true);
            return;
        }

        WordMemoriesBackend.ChangeUserMetaGameTodoItem(content.Id, type, selected.changeCost, (result) =>
        {
            if (result == null || !result.Success || result.Result != UserMetaGameCompleteTodoResultType.Success)
            {
                Failed();
                return;
            }
            Owned(type, selected.changeCost);
            Close(false);
        });
    }

    /// <summary>
    /// After the bought item's story the list's next item becomes the current task; a room that it
    /// opens and that a task chain unlocks opens with its animation.
    /// </summary>
    static void NextTask()
    {
        MetaGameManager.instance.GetTodoList((todo) =>
        {
            HouseRoomObject next = MetaGameManager.instance.CurrentRoomObject;
            if (next != null && next.shouldUnlockRoom && next.unlockWithAnimation && next.roomToUnlock.UnlocksFromTaskChain && !next.roomToUnlock.Unlocked)
                next.roomToUnlock.UnlockRoomWithAnimation(() => { });
        });
    }

    void Owned(int type, int price)
    {
        PlayerPrefs.SetInt(OwnsKey(type), 1);
        PlayerPrefs.Save();
        if (price > 0)
            MetaGameCurrency.instance.Coins = MetaGameCurrency.instance.Coins - price;
        startType = type;
    }

    void Failed()
    {
        confirmed = false;
        buttonCG.interactable = true;
        Debug.LogWarning("ObjectTypePopup: the server did not keep the chosen variant");
    }

    /// <summary>
    /// The close button: leaves without keeping a choice.
    /// </summary>
    public void Cancel()
    {
        if (!confirmed)
        {
            // TodoListTask took the to-do item's stars off only locally; the server still holds them.
            if (todoItem != null)
                MetaGameCurrency.instance.Sync(null, true);
            Close(true);
        }
    }

    void Close(bool revert)
    {
        if (revert && roomObject != null && (int)roomObject.SelectedType != startType)
            roomObject.StartCoroutine(roomObject.switchToType(startType, 0, false, false, false));

        ClosePopup close = GetComponent<ClosePopup>();
        if (close != null)
            close.Close();
        else
            Destroy(gameObject);
    }
}
