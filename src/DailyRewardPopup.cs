/*
 * Shows the chest-reward popup, with a row of tiered cells claimed in turn and a separate daily
 * chest. Each claim method asks WordMemoriesBackend for a chest. On success it stores the next
 * unlock time in PlayerPrefs, schedules a push, and hands the granted coins and any item to
 * ChestHandler's chest popup. SetCells and SetDailyCell rebuild the cells only from those
 * PlayerPrefs keys, so they run on Start and again after every claim reply, whether it succeeded
 * or not. CHEST_ACTIVE and CHEST_UNLOCK_DATE hold the row's state; DAILY_CHEST_UNLOCK_DATE and
 * DAILY_MEMORIES_PLAYED hold the daily chest's.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Globalization;

public class DailyRewardPopup : MonoBehaviour
{
    public CanvasGroup cg;
    public DailyRewardCell[] cells;
    public DailyRewardCell dailyCell;
    public GameObject exitButton;

    /// <summary>
    /// Index into cells of the chest that is counting down, or -1 for none; SetCells reloads it
    /// from CHEST_ACTIVE every time it runs.
    /// </summary>
    int activeChest = -1;

    private void Start()
    {
        SetDailyCell();
        SetCells();
    }

    public void StartNextCountdown(int tier)
    {
        // The cell after the claimed tier becomes active, wrapping to the first: with three cells,
        // tier 1 gives index 1 and tier 3 gives index 0.
        int index = tier - 1;
        if (index == cells.Length - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
        // All cells hide while the request runs, and SetCells in the callback draws them again.
        foreach (var item in cells)
        {
            item.SetHidden();
        }



        int memLevels = (int)GameHandler.Instance.activeImageInformation.clr.Room;
        // The room sent with the claim runs from 2 up to, but not including, the active image's
        // room value, since the int overload of Random.Range excludes its upper bound.
        int randomRoom = UnityEngine.Random.Range(2, memLevels);
        // The next countdown starts only once the server has granted this chest; the cells show
        // the stored state again either way.
        WordMemoriesBackend.ClaimRewardChest(tier, (RoomList)randomRoom, (r) =>
        {
            if (r != null && r.Success)
            {
                activeChest = index;
                var cell = cells[activeChest];
                // The countdown length follows the tier of the newly active cell, not the tier
                // just claimed.
                long chestSec = ChestHandler.CHEST1_TIME_SECONDS;
                if (cell.tier == 2)
                {
                    chestSec = ChestHandler.CHEST2_TIME_SECONDS;
                }
                if (cell.tier == 3)
                {
                    chestSec = ChestHandler.CHEST3_TIME_SECONDS;
                }

                // The date is stored in the invariant culture, so a later change of the device's
                // region still reads it back.
                DateTime unlockDate = DateTime.Now.AddSeconds(chestSec);
                // The push is timed to fire when the cell's countdown ends.
                PushManager.SchedulePush(PushTypes.Chests, "CHEST_" + cell.tier, "\U0001F4AC " + GameHandler.Get("ChestPushMessage" + cell.tier) + "\U0001f3e1\U0001F4B0", System.DateTime.Now.AddSeconds(chestSec));
                PlayerPrefs.SetInt("CHEST_ACTIVE", activeChest);
                PlayerPrefs.SetString("CHEST_UNLOCK_DATE", unlockDate.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();

                var goldItemObject = Instantiate(Resources.Load("Prefabs/ChestItems/ChestGold")) as GameObject;
                ChestItem chestGoldItem = goldItemObject.GetComponent<ChestItem>();
                chestGoldItem.amount = r.CoinsGranted;
                // When an item is granted, the chest popup opens only after the item's sprite has
                // downloaded, so both items appear together.
                if (r.ItemGained)
                {
                    var itemObject = Instantiate(Resources.Load("Prefabs/ChestItems/ChestItem")) as GameObject;
                    ChestItem chestRewardItem = itemObject.GetComponent<ChestItem>();
                    chestRewardItem.roomIndex = (int)r.ItemRoom;
                    chestRewardItem.itemIndex = r.ItemRoomPosition;
                    StartCoroutine(WwwManager.Instance.GetSpriteFromURL(r.ItemImageUrl, (sprite) =>
                    {
                        chestRewardItem.SetItemSprite(sprite);
                        ChestHandler.instance.SetItems(new ChestItem[] { chestGoldItem, chestRewardItem });
                        ChestHandler.instance.ShowChestPopup();
                    }));
                }
                else
                {
                    ChestHandler.instance.SetItems(new ChestItem[] { chestGoldItem });
                    ChestHandler.instance.ShowChestPopup();
                }
            }
            SetCells();
        });
    }

    private void SetCells()
    {
        var datetimenow = DateTime.Now;
        activeChest = PlayerPrefs.GetInt("CHEST_ACTIVE", -1);
        // With no stored date, the 2001 default lies far in the past, so diff is negative and an
        // active chest shows as claimable.
        DateTime unlockDate = DateTime.Parse(PlayerPrefs.GetString("CHEST_UNLOCK_DATE", "01/01/2001"), CultureInfo.InvariantCulture);
        TimeSpan diff = unlockDate.Subtract(datetimenow);

        if (activeChest == -1)
        {//no active chest
            foreach (var item in cells)
            {
                item.SetHidden();
            }
            cells[0].SetClaimable();
        }
        else
        {
            for (int i = 0; i < cells.Length; i++)
            {
                // Cells before the active one count as already claimed: with activeChest 1 of
                // three cells, cell 0 shows claimed, cell 1 shows its own state and cell 2 stays
                // hidden.
                if (i < activeChest)
                {
                    cells[i].SetClaimed();
                }
                else
                {
                    cells[i].SetHidden();
                }
            }
            var cell = cells[activeChest];
            // A negative difference means the unlock time has already passed.
            if (diff.TotalSeconds < 0)
            {
                cell.SetClaimable();
            }
            else
            {
                cell.SetWaiting(diff);
            }
        }
    }

    /// <summary>
    /// Once the server grants the daily chest, the played counter is reset and its timer restarted
    /// in one step.
    /// </summary>
    public void StartDailyCountdown()
    {
        // Captured before the request, so the next unlock is measured from the tap rather than
        // from the server's reply.
        var datetimenow = DateTime.Now;
        int memLevels = (int)GameHandler.Instance.activeImageInformation.clr.Room;
        int randomRoom = UnityEngine.Random.Range(2, memLevels);
        // Tier 4 is the daily chest, matching CHEST4_TIME_SECONDS and the CHEST_4 push id used
        // below.
        WordMemoriesBackend.ClaimRewardChest(4, (RoomList)randomRoom, (r) =>
        {
            if (r != null && r.Success)
            {
                PlayerPrefs.SetInt("DAILY_MEMORIES_PLAYED", 0);
                PlayerPrefs.SetString("DAILY_CHEST_UNLOCK_DATE", datetimenow.AddSeconds(ChestHandler.CHEST4_TIME_SECONDS).ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
                PushManager.SchedulePush(PushTypes.Chests, "CHEST_" + 4, "\U0001F4AC " + GameHandler.Get("ChestPushMessage4") + "\U0001f3e1\U0001F4B0", System.DateTime.Now.AddSeconds(ChestHandler.CHEST4_TIME_SECONDS));
                var goldItemObject = Instantiate(Resources.Load("Prefabs/ChestItems/ChestGold")) as GameObject;
                ChestItem chestGoldItem = goldItemObject.GetComponent<ChestItem>();
                chestGoldItem.amount = r.CoinsGranted;
                if (r.ItemGained)
                {
                    var itemObject = Instantiate(Resources.Load("Prefabs/ChestItems/ChestItem")) as GameObject;
                    ChestItem chestRewardItem = itemObject.GetComponent<ChestItem>();
                    chestRewardItem.roomIndex = (int)r.ItemRoom;
                    chestRewardItem.itemIndex = r.ItemRoomPosition;
                    StartCoroutine(WwwManager.Instance.GetSpriteFromURL(r.ItemImageUrl, (sprite) =>
                    {
                        chestRewardItem.GetComponentInChildren<SpriteRenderer>().sprite = sprite;
                        ChestHandler.instance.SetItems(new ChestItem[] { chestGoldItem, chestRewardItem });
                        ChestHandler.instance.ShowChestPopup();
                    }));
                }
                else
                {
                    ChestHandler.instance.SetItems(new ChestItem[] { chestGoldItem });
                    ChestHandler.instance.ShowChestPopup();
                }
            }
            SetDailyCell();
        });
    }
    private void SetDailyCell()
    {
        var datetimenow = DateTime.Now;
        string dailyUnlock = PlayerPrefs.GetString("DAILY_CHEST_UNLOCK_DATE", string.Empty);
        DateTime unlockDate = new DateTime();
        // With no stored date, a first unlock 30 minutes ahead is set and a matching push is
        // scheduled. Once that date is stored, this branch does not run again.
        if (string.IsNullOrEmpty(dailyUnlock))
        {
            //User never opened daily chest.
            PushManager.SchedulePush(PushTypes.Chests, "CHEST_" + 4, "\U0001F4AC " + GameHandler.Get("ChestPushMessage4") + "\U0001f3e1\U0001F4B0", System.DateTime.Now.AddMinutes(30));

            unlockDate = System.DateTime.Now.AddMinutes(30);
        }
        else
        {
            unlockDate = DateTime.Parse(dailyUnlock, CultureInfo.InvariantCulture);
        }
        // Writing the date back stores the first-run value; for an already stored date it writes
        // the same value again.
        PlayerPrefs.SetString("DAILY_CHEST_UNLOCK_DATE", unlockDate.ToString(CultureInfo.InvariantCulture));
        TimeSpan diff = unlockDate.Subtract(datetimenow);
        int playedCount = PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED", 0);
        // The played count is capped at 5, the number needed to open the daily chest, so 7 plays
        // show as 5.
        playedCount = Mathf.Clamp(playedCount, 0, 5);
        // Both conditions must hold. With 5 plays and 10 minutes still left, the cell keeps
        // waiting and receives the remaining time and the count.
        if (playedCount >= 5 && diff.TotalSeconds < 0)
        {
            dailyCell.SetDailyClaimable();
        }
        else
        {
            dailyCell.SetDailyWaiting(diff, playedCount);
        }
    }

    public void ShowExtraChestInfo()
    {
    }
}
