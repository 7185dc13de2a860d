/*
 * Keeps an achievements screen in step with AchievementsManager data and animates progress toward
 * a three-step group reward. AchievementHandler registers two callbacks in Awake; on refresh or
 * progress it walks the manager's Achievements in order, writes each one into the UI slot with the
 * same index and picks a locked, claimable or unlocked state. AchievementPanel claims one
 * achievement through WordMemoriesBackend, and AchievementProgressObj flies a marker to a target
 * and, when flagged, grows the shared group bar. The group counters lastBarNum and
 * lastBarProgCount live on AchievementHandler, are changed by it and by AchievementProgressObj,
 * and are reset to zero by ClaimAchievementGroup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementHandler : MonoBehaviour
{
    /// <summary>
    /// These arrays are parallel: slot i of each belongs to the i-th entry of
    /// AchievementsManager.Instance.Achievements, so each array needs at least as many elements as
    /// there are achievements, or indexing throws.
    /// </summary>
    public TextMeshProUGUI[] achievementName;
    public TextMeshProUGUI[] barProgress;
    public GameObject[] barSize;
    public GameObject[] lockedParent;
    public GameObject[] claimParent;
    public GameObject[] unlockedParent;
    public AchievementPanel[] achievementPanel;

    /// <summary>
    /// lastPanel's child 0 is shown while the group is incomplete and child 1 once lastBarNum
    /// reaches 3.
    /// </summary>
    public GameObject lastPanel;
    public GameObject lastBar;
    public TextMeshProUGUI lastBarProgress;

    /// <summary>
    /// Counts how many 134-unit steps the group bar already holds; AchievementProgressObj reads it
    /// to pick the height its animation starts from.
    /// </summary>
    public int lastBarProgCount;

    public GameObject[] normalIcons;
    public GameObject[] goldIcons;

    /// <summary>
    /// Claimed achievements counted toward the group reward, shown as lastBarNum + "/3".
    /// </summary>
    public int lastBarNum = 0;


    public GameObject achievementProgressObj;
    /// <summary>
    /// The callbacks are assigned with =, not added with +=, so the latest handler to wake replaces
    /// any earlier one.
    /// </summary>
    private void Awake()
    {
        AchievementsManager.RefreshCallback = achievementsRefreshed;
        AchievementsManager.ProgressCallback = achievementsProgressed;
    }

    public void Init()
    {
        lastBarProgress.text = lastBarNum + "/3";
        CheckIfThereAreClaimable();
    }

    /// <summary>
    /// Rebuilds every slot from the manager's data and adds one group-bar step for each achievement
    /// that is both complete and claimed.
    /// </summary>
    private void achievementsRefreshed()
    {
        int achievementNum = 0;
        foreach (var item in AchievementsManager.Instance.Achievements)
        {

            // UserCount is clamped to AchievementCount so the text never reads past full and the
            // equality tests below can match.
            if (item.UserCount > item.AchievementCount)
            {
                item.UserCount = item.AchievementCount;
            }
            achievementPanel[achievementNum].LocalId = item.Id;

            achievementName[achievementNum].text = item.Name;
            barProgress[achievementNum].text = item.UserCount + "/" + item.AchievementCount;
            RectTransform bar = barSize[achievementNum].GetComponent<RectTransform>();

            if (item.UserCount != 0)
            {
                // Equals 400 * UserCount / AchievementCount: 2 of 4 gives 400 / (4 / 2) = 200,
                // full progress gives 400. A zero AchievementCount clamps UserCount to 0 and goes
                // to the else branch.
                bar.sizeDelta = new Vector2(bar.sizeDelta.x, (400 / (((float)item.AchievementCount / (float)item.UserCount))));
            }
            else
            {
                bar.sizeDelta = new Vector2(bar.sizeDelta.x, 0);
            }

            // Complete but unclaimed shows the claim button; any incomplete achievement keeps
            // whatever state its slot already had.
            if (item.UserCount == item.AchievementCount && item.Claimed == false)
            {
                lockedParent[achievementNum].SetActive(false);
                claimParent[achievementNum].SetActive(true);
                unlockedParent[achievementNum].SetActive(false);
            }
            else if (item.UserCount == item.AchievementCount && item.Claimed)
            {
                lockedParent[achievementNum].SetActive(false);
                claimParent[achievementNum].SetActive(false);
                unlockedParent[achievementNum].SetActive(true);
                RectTransform lastBarR = lastBar.GetComponent<RectTransform>();
                // Each claimed achievement adds 134 to the group bar's height, so three steps give
                // 402.
                lastBarR.sizeDelta = new Vector2(lastBarR.sizeDelta.x, lastBarR.sizeDelta.y + 134);
                lastBarNum++;
                lastBarProgCount++;
                lastBarProgress.text = lastBarNum + "/3";
            }

            // Checked inside the loop, so the panel switches as soon as the third claimed
            // achievement is counted.
            if (lastBarNum == 3)
            {
                lastPanel.transform.GetChild(0).gameObject.SetActive(false);
                lastPanel.transform.GetChild(1).gameObject.SetActive(true);
            }

            achievementNum++;
        }

        CheckIfThereAreClaimable();
    }

    /// <summary>
    /// Runs when one achievement advances: it spawns the flying marker, copies the result's fields
    /// onto the matching entry by Id, then redraws every slot as refresh does, without touching the
    /// group bar.
    /// </summary>
    public void achievementsProgressed(AchievementResult achievement)
    {
        // The marker is parented to the UIHandler instance; its AchievementProgressObj plays the
        // flight and, if flagged, the group-bar step.
        GameObject g = Instantiate(achievementProgressObj, new Vector3(0, 0, 17), Quaternion.identity, UIHandler.Instance.transform);
        g.SetActive(true);

        int achievementNum = 0;
        foreach (var item in AchievementsManager.Instance.Achievements)
        {
            if (item.Id == achievement.Id)
            {
                item.Completed = achievement.Completed;
                item.Claimed = achievement.Claimed;
                item.UserCount = achievement.UserCount;
            }

            if (item.UserCount > item.AchievementCount)
            {
                item.UserCount = item.AchievementCount;
            }

            achievementPanel[achievementNum].LocalId = item.Id;

            achievementName[achievementNum].text = item.Name;
            barProgress[achievementNum].text = item.UserCount + "/" + item.AchievementCount;
            RectTransform bar = barSize[achievementNum].GetComponent<RectTransform>();

            if (item.UserCount != 0)
            {
                bar.sizeDelta = new Vector2(bar.sizeDelta.x, (400 / (((float)item.AchievementCount / (float)item.UserCount))));
            }
            else
            {
                bar.sizeDelta = new Vector2(bar.sizeDelta.x, 0);

            }
            if (item.UserCount == item.AchievementCount && item.Claimed == false)
            {
                lockedParent[achievementNum].SetActive(false);
                claimParent[achievementNum].SetActive(true);
                unlockedParent[achievementNum].SetActive(false);
            }
            else if (item.UserCount == item.AchievementCount && item.Claimed)
            {
                lockedParent[achievementNum].SetActive(false);
                claimParent[achievementNum].SetActive(false);
                unlockedParent[achievementNum].SetActive(true);
            }
            achievementNum++;
        }

        CheckIfThereAreClaimable();
    }

    /// <summary>
    /// Swaps between normal and gold icons; a missing AchievementsManager instance is treated as
    /// nothing claimable.
    /// </summary>
    public void CheckIfThereAreClaimable()
    {
        if (AchievementsManager.Instance != null && AchievementsManager.Instance.AchievementClaimable == true)
        {
            foreach (var item in normalIcons)
            {
                item.SetActive(false);
            }
            foreach (var item in goldIcons)
            {
                item.SetActive(true);
            }
        }
        else
        {
            foreach (var item in normalIcons)
            {
                item.SetActive(true);
            }
            foreach (var item in goldIcons)
            {
                item.SetActive(false);
            }
        }
    }

    public void ClaimAchievement()
    {
    }

    /// <summary>
    /// Claims the group reward; only on success does it return all three slots and the group panel
    /// to their locked, empty state, zero both counters, ask the manager to refresh and show a gold
    /// chest holding the granted coins.
    /// </summary>
    public void ClaimAchievementGroup()
    {
        AchievementsManager.Instance.ClaimAchievementGroup((car) =>
        {
            if (car.Success)
            {
                // Slots 0 to 2 are hard-coded, so the screen is expected to have exactly three
                // achievement slots.
                lockedParent[0].SetActive(true);
                lockedParent[1].SetActive(true);
                lockedParent[2].SetActive(true);
                claimParent[0].SetActive(false);
                claimParent[1].SetActive(false);
                claimParent[2].SetActive(false);
                unlockedParent[0].SetActive(false);
                unlockedParent[1].SetActive(false);
                unlockedParent[2].SetActive(false);

                lastPanel.transform.GetChild(0).gameObject.SetActive(true);
                lastPanel.transform.GetChild(1).gameObject.SetActive(false);

                RectTransform lastBarR = lastBar.GetComponent<RectTransform>();
                lastBarR.sizeDelta = new Vector2(lastBarR.sizeDelta.x, 0);
                lastBarNum = 0;
                lastBarProgress.text = lastBarNum + "/3";
                lastBarProgCount = 0;

                // Counters are zeroed first, so the refresh callback counts claimed achievements
                // from zero again.
                AchievementsManager.Instance.Refresh();

                GameObject temp = Instantiate<GameObject>((GameObject)Resources.Load("Prefabs/ChestItems/ChestGold"));
                ChestItem chestCardCoins = temp.GetComponent<ChestItem>();

                chestCardCoins.amount = car.CoinsGranted;

                ChestHandler.instance.SetItems(new ChestItem[] { chestCardCoins });
                ChestHandler.instance.ShowChestPopup();
            }
        });
    }
}

/// <summary>
/// One achievement slot; LocalId is written by AchievementHandler on each redraw and names which
/// achievement ClaimReward claims.
/// </summary>
public class AchievementPanel : MonoBehaviour
{
    public AchievementHandler achievementHandler;
    public long LocalId;
    public int num;

    public bool claimed;

    public GameObject claimedParent;
    public GameObject unlockedParent;

    public GameObject claimedObject;

    public Transform achievementTransform;

    /// <summary>
    /// On a successful backend claim, marks the local entry claimed, swaps the slot to unlocked,
    /// plays coin visuals, credits coins, spawns a marker and updates the gold icons.
    /// </summary>
    public void ClaimReward()
    {
        WordMemoriesBackend.ClaimAchievement(LocalId, (achievementResults) =>
        {
            if (achievementResults.Success)
            {
                // First throws InvalidOperationException if no achievement with this Id is in the
                // manager's list.
                AchievementsManager.Instance.Achievements.First(x => x.Id == LocalId).Claimed = true;

                this.claimedParent.SetActive(false);
                this.unlockedParent.SetActive(true);
                this.claimed = true;
                AddCoinVisual.instance.AddCoins((int)achievementResults.CoinsGranted);
                GameHandler.Instance.AddCoins(achievementResults.CoinsGranted, 1.3f, 1.2f);

                // The claimed marker appears 1.65 units to the right of this panel at z 17, under
                // achievementTransform.
                GameObject g = Instantiate(claimedObject, new Vector3(gameObject.transform.position.x + 1.65f, gameObject.transform.position.y, 17), Quaternion.identity, achievementTransform);
                g.SetActive(true);

                achievementHandler.ClaimAchievement();
                achievementHandler.CheckIfThereAreClaimable();
            }
        });
    }
}

/// <summary>
/// A marker that pops in, flies to target and removes itself; with lastBarProgress set it also adds
/// one step to the group bar.
/// </summary>
public class AchievementProgressObj : MonoBehaviour
{
    public Transform target;
    public Vector3 pos;
    public GameObject particle;

    public bool lastBarProgress;
    public RectTransform barMask;
    public AchievementHandler achievementHandler;
    private void Start()
    {
        // The target position is read once at Start, so later movement of target is not followed.
        Vector3 targetPos = target.transform.position;

        // Scale chain: 0.3 s to full size with a 2x overshoot, 0.2 s hold at full size, then 0.5 s
        // shrink to half size, running alongside the 1 s move.
        LeanTween.scale(this.gameObject, new Vector3(1f, 1f, 1f),  0.3f).setEaseOutBack().setOvershoot(2f).setOnComplete(() => {       
            LeanTween.scale(this.gameObject, new Vector3(1f, 1f, 1f), 0.2f).setOnComplete(() =>
            {

                LeanTween.scale(this.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.5f).setEase(LeanTweenType.easeOutCirc);

            });            
        });

        LeanTween.move(this.gameObject, targetPos, 1f).setEase(LeanTweenType.easeOutCirc).setOnComplete(() => {

            if (lastBarProgress)
            {
                barMask.sizeDelta = new Vector2(100, barMask.sizeDelta.y);
                float height = 134;
                // Starts from the height already filled, for example lastBarProgCount 2 gives 268
                // to 402; the counter is raised at once so a second marker arriving during the
                // 0.75 s tween starts one step higher.
                height *= achievementHandler.lastBarProgCount;
                achievementHandler.lastBarProgCount++;
                LeanTween.value(height, height + 134, 0.75f).setOnUpdate((float val) =>
                {
                    barMask.sizeDelta = new Vector2(100, val);
                });

                // An empty 0.75 s tween used as a timer, so the count text and panel switch change
                // when the bar finishes growing.
                LeanTween.value(0, 1f, 0.75f).setOnComplete(() => {

                    achievementHandler.lastBarNum++;
                    achievementHandler.lastBarProgress.text = achievementHandler.lastBarNum + "/3";
                    if (achievementHandler.lastBarNum == 3)
                    {
                        achievementHandler.lastPanel.transform.GetChild(0).gameObject.SetActive(false);
                        achievementHandler.lastPanel.transform.GetChild(1).gameObject.SetActive(true);
                    }
                });
            }
            // The particle spawns 3 units nearer in z and under this object's parent, so it lives
            // on after this object is destroyed.
            GameObject g = Instantiate(particle, new Vector3(transform.position.x, transform.position.y, transform.position.z - 3f), Quaternion.identity);
            g.transform.SetParent(this.transform.parent);
            g.transform.localScale = new Vector3(1f, 1f, 1f);

            AudioHandler.Instance.PlayAchievementProgressSound();

            // The value tweens above have no target object, and their callbacks refer only to
            // barMask and achievementHandler.
            Destroy(this.gameObject);

        });
    }
}
