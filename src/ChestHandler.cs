using System.Collections;
using UnityEngine;

/// <summary>
/// Shows an opened chest's rewards: the caller hands over the reward items (ChestItem objects made
/// from the "Prefabs/ChestItems" prefabs) and shows the popup; opening the chest lays the items
/// out, gives each its reward and closes the popup a moment later. Also holds the waiting times of
/// the timed reward chests (tiers 1 to 3 in a chain, 4 the daily chest).
/// </summary>
public class ChestHandler : MonoBehaviour
{
    public static ChestHandler instance;

    public const long CHEST1_TIME_SECONDS = 60 * 60;
    public const long CHEST2_TIME_SECONDS = 2 * 60 * 60;
    public const long CHEST3_TIME_SECONDS = 4 * 60 * 60;
    public const long CHEST4_TIME_SECONDS = 24 * 60 * 60;

    public GameObject chestPopup;
    public Transform itemParent;
    public Animator chestAnimator;
    public GameObject openButton;

    // Horizontal distance between two items laid out side by side.
    public float itemSpacing = 2.5f;
    // How long the opened chest stays up before it closes by itself.
    public float closeDelay = 5f;

    private ChestItem[] items = new ChestItem[0];
    private bool opened;
    private Coroutine closeRoutine;

    void Awake()
    {
        instance = this;
        chestPopup.SetActive(false);
    }

    /// <summary>
    /// The items wait hidden in the popup until the chest opens; items set earlier, shown or not,
    /// are dropped.
    /// </summary>
    public void SetItems(ChestItem[] chestItems)
    {
        DestroyItems();
        items = chestItems;
        foreach (var item in items)
        {
            item.transform.SetParent(itemParent, false);
            item.gameObject.SetActive(false);
        }
    }

    public void ShowChestPopup()
    {
        if (closeRoutine != null)
        {
            StopCoroutine(closeRoutine);
            closeRoutine = null;
        }
        opened = false;
        chestPopup.SetActive(true);
        chestPopup.transform.SetAsLastSibling();
        openButton.SetActive(true);
        chestAnimator.SetBool("Open", false);
    }

    /// <summary>
    /// The chest button: shows the items side by side and gives each one its reward.
    /// </summary>
    public void OpenChest()
    {
        if (opened || !chestPopup.activeSelf)
        {
            return;
        }
        opened = true;
        openButton.SetActive(false);
        chestAnimator.SetBool("Open", true);

        float left = -(items.Length - 1) * itemSpacing / 2f;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].transform.localPosition = new Vector3(left + i * itemSpacing, 0, 0);
            items[i].gameObject.SetActive(true);
            items[i].GiveReward();
        }

        closeRoutine = StartCoroutine(closeAfter(closeDelay));
    }

    IEnumerator closeAfter(float delay)
    {
        yield return Yielders.Get(delay);
        closeRoutine = null;
        CloseChestPopup();
    }

    /// <summary>
    /// Closes the popup; an unopened chest keeps its items for the next time it is shown.
    /// </summary>
    public void CloseChestPopup()
    {
        if (closeRoutine != null)
        {
            StopCoroutine(closeRoutine);
            closeRoutine = null;
        }
        if (opened)
        {
            DestroyItems();
            opened = false;
        }
        chestPopup.SetActive(false);
    }

    void DestroyItems()
    {
        foreach (var item in items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        items = new ChestItem[0];
    }
}
