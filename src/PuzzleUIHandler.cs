using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Store;
using UnityEngine.UI;
using Firebase.Analytics;

public class PuzzleUIHandler : MonoBehaviour
{
    public static PuzzleUIHandler Instance;

    public ExtraWordHandler extraWordHandler;

    public TextMeshProUGUI coinsText;

    public TextMeshProUGUI starsText;

    public GameObject ClueButtonObject;

    public RewardedAdsButton rewardedAdsButton;

    public Transform starImage;

    /// <summary>
    /// Proxies MetaGameCurrency.instance with no local copy, so reads and writes need that instance
    /// to exist.
    /// </summary>
    public long Coins
    {
        get
        {
            return MetaGameCurrency.instance.Coins;
        }
        set
        {
            MetaGameCurrency.instance.Coins = value;
        }
    }

    public long Stars
    {
        get
        {
            return MetaGameCurrency.instance.Stars;
        }
        set
        {
            MetaGameCurrency.instance.Stars = value;
        }
    }

    public Image CoinShopButton;

    public GameObject finishedTaskObject;
    public RectTransform finishedTaskParent;
    public GameObject todoTaskObject;
    public RectTransform todoTaskParent;
    UserMetaGameTodo todoList;

    public RectTransform boostersLeft;
    public RectTransform boostersRight;

    public bool rewardedAdsAvailability;

    public void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        Resources.UnloadUnusedAssets();

        // The values are written back through the properties, and again from the Sync callback
        // once it completes.
        if (MetaGameCurrency.instance != null)
        {
            Coins = MetaGameCurrency.instance.Coins;
            Stars = MetaGameCurrency.instance.Stars;
            MetaGameCurrency.instance.Sync(() =>
            {
                Coins = MetaGameCurrency.instance.Coins;
                Stars = MetaGameCurrency.instance.Stars;
            }, false);
        }

        // Availability is cached here and updated by RewardedVideoAvailabilityChanged and both
        // Move methods.
        rewardedAdsAvailability = IxsavelSupersonicManager.Instance.IsRewardedVideoAvailable();

        rewardedAdsButton.AdsAvailable = rewardedAdsAvailability;
        
    }

    public void RewardedVideoAvailabilityChanged(bool availability)
    {
        rewardedAdsAvailability = availability;

        rewardedAdsButton.AdsAvailable = availability;
    }

    public void MoveUIOut()
    {
        rewardedAdsAvailability = IxsavelSupersonicManager.Instance.IsRewardedVideoAvailable();

        rewardedAdsButton.AdsAvailable = rewardedAdsAvailability;

        // x 175 is where MoveUIOut leaves the right panel, so a call while already out does
        // nothing; the tweens always start from 0, not the current position.
        if (boostersRight.anchoredPosition.x == 175)
        {
            return;
        }
        LeanTween.value(0, 175, 0.3f).setEase(LeanTweenType.easeInBack).setOnUpdate(val =>
        {
            boostersRight.anchoredPosition = new Vector2(val, 0);
        });
        LeanTween.value(0, -175, 0.3f).setEase(LeanTweenType.easeInBack).setOnUpdate(val =>
        {
            boostersLeft.anchoredPosition = new Vector2(val, 0);
        });
    }

    public void MoveUIIn()
    {
        rewardedAdsAvailability = IxsavelSupersonicManager.Instance.IsRewardedVideoAvailable();

        rewardedAdsButton.AdsAvailable = rewardedAdsAvailability;

        // Boosters refresh their interactable state before sliding back into view.
        var boosterButtons = FindObjectsOfType<BoosterButton>();

        foreach (var item in boosterButtons)
        {
            item.RefreshInteractable();
        }

        LeanTween.value(175, 0, 0.3f).setEase(LeanTweenType.easeInBack).setOnUpdate(val =>
        {
            boostersRight.anchoredPosition = new Vector2(val, 0);
        });
        LeanTween.value(-175, 0, 0.3f).setEase(LeanTweenType.easeInBack).setOnUpdate(val =>
        {
            boostersLeft.anchoredPosition = new Vector2(val, 0);
        });
    }

    public void ShowTodoNotifications()
    {
        StartCoroutine(TodoNotifications());
    }

    public IEnumerator TodoNotifications()
    {
        yield return Yielders.Get(1f);

        // A list cached by an earlier call skips the backend request.
        bool wait = todoList == null;

        if (wait)
        {
            WordMemoriesBackend.GetUserMetaGameTodo((todo) =>
            {
                wait = false;
                todoList = todo;
            });
        }

        // The loop ends only when the backend callback runs; if it delivers null, nothing is
        // spawned and the next call asks again.
        while (wait)
        {
            yield return null;
        }

        if (todoList != null)
        {
            // -1 marks an unset goal; it becomes the sum of all item prices, e.g. prices 5, 10 and
            // 20 give 35.
            if (BasePuzzleHandler.starGoal == -1)
            {
                var coll = WordMemoriesBackend.CurrentTodoList.Items;
                var total = 0;
                foreach (var item in todoList.Items)
                {
                    total += item.StarsPrice;
                }
                BasePuzzleHandler.starGoal = total;
            }

            foreach (var item in todoList.Items)
            {
                GameObject obj;
                // Spawns one finished-task copy for the first item the current stars can afford,
                // then stops; with no affordable item nothing is spawned.
                if (Instance.Stars >= item.StarsPrice)
                {
                    obj = Instantiate(finishedTaskObject);
                    obj.transform.parent = finishedTaskParent;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    obj.SetActive(true);
                    break;
                }
            }
        }

        StartCoroutine(moveTasks(todoTaskParent, 0, todoTaskParent.anchoredPosition.y));
        StartCoroutine(scaleTasks(finishedTaskParent, 0, 1));

        yield return Yielders.Get(3f);



        StartCoroutine(moveTasks(todoTaskParent, 450, todoTaskParent.anchoredPosition.y));
        StartCoroutine(scaleTasks(finishedTaskParent, 1, 0));

        yield return Yielders.Get(1f);

        // Destroys every child except the template object, so repeated notifications do not pile
        // up copies.
        foreach (Transform item in todoTaskParent.transform)
        {
            if (item != todoTaskObject.transform)
            {
                Destroy(item.gameObject);
            }
        }

        foreach (Transform item in finishedTaskParent.transform)
        {
            if (item != finishedTaskObject.transform)
            {
                Destroy(item.gameObject);
            }
        }
    }

    public IEnumerator moveTasks(RectTransform go, float x, float y)
    {
        bool lerping = true;
        float currentLerpTime = 0;
        float lerpTime = 1;

        var from = todoTaskParent.anchoredPosition;
        var to = new Vector2(x, y);

        while (lerping)
        {
            currentLerpTime += Time.deltaTime;
            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }

            float t = currentLerpTime / lerpTime;
            // Smoothstep easing: t 0.25 becomes 0.25²×2.5 = 0.156, while 0.5 and 1 stay unchanged.
            t = t * t * (3f - 2f * t);

            var pos = Vector2.Lerp(from, to, t);
            go.anchoredPosition = pos;

            // currentLerpTime is clamped, so t reaches exactly 1 and the last frame lands on the
            // target.
            if (t >= 1)
            {
                t = 1f;
                lerping = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Same smoothstep as moveTasks, scaling x and y together over 0.4 s.
    /// </summary>
    public IEnumerator scaleTasks(RectTransform go, float from, float to)
    {
        bool lerping = true;
        float currentLerpTime = 0;
        float lerpTime = 0.4f;

        while (lerping)
        {
            currentLerpTime += Time.deltaTime;
            if (currentLerpTime > lerpTime)
            {
                currentLerpTime = lerpTime;
            }

            float t = currentLerpTime / lerpTime;
            t = t * t * (3f - 2f * t);

            var scale = Vector2.Lerp(new Vector2(from, from), new Vector2(to, to), t);
            go.transform.localScale = scale;

            if (t >= 1)
            {
                t = 1f;
                lerping = false;
            }

            yield return null;
        }
    }

    Coroutine addCoinsRoutine;

    /// <summary>
    /// Stops a running count-up first so two routines never write coinsText at once.
    /// </summary>
    public void AddCoins(long amount, float addTime, float delay = 1.2f)
    {
        if (addCoinsRoutine != null)
        {
            StopCoroutine(addCoinsRoutine);
        }
        addCoinsRoutine = StartCoroutine(addCoins(amount, delay));
    }

    IEnumerator addCoins(long amount, float delay = 1.2f)
    {

        long fromCoins = MetaGameCurrency.instance.Coins;

        // The target is fixed from the balance at start and saved to PlayerPrefs under COINS
        // before the delay, e.g. 100 + 50 saves 150.
        float coins = fromCoins + amount;

        PlayerPrefs.SetString("COINS", coins + string.Empty);

        yield return Yielders.Get(delay);

        bool animate = true;

        long current = fromCoins;
        float t = 0;

        while (animate)
        {
            // Lerp is taken before t advances, so the text climbs over about one second; at t 0.5
            // it shows 125 for 100 → 150.
            current = (long)Mathf.Lerp(fromCoins, coins, t);
            t += 1 * Time.deltaTime;

            coinsText.text = string.Empty + current;

            if (t > 1)
            {
                animate = false;
            }
            yield return null;
        }

        // The currency value changes only after the animation; a routine stopped earlier never
        // reaches this line.
        MetaGameCurrency.instance.Coins = (long)coins;
    }

    public void EnableClicksCoinsButton()
    {
        var cg = CoinShopButton.GetComponentInParent<CanvasGroup>();
        cg.interactable = true;
        // Fades the button to full alpha over 0.3 s, skipping the tween when already there; Color
        // is a struct, so tempColor keeps the other channels from the start.
        var from = CoinShopButton.color.a;
        float to = 1;
        if (from != to)
        {
            var tempColor = CoinShopButton.color;
            LeanTween.value(from, to, 0.3f).setOnUpdate(val =>
             {
                 tempColor.a = val;
                 CoinShopButton.color = tempColor;
             });
        }
    }

    public void DisableClickCoinsButton()
    {
        var cg = CoinShopButton.GetComponentInParent<CanvasGroup>();
        cg.interactable = false;
        var from = CoinShopButton.color.a;
        // 0.7 alpha gives the dimmed, disabled look.
        float to = 0.7f;
        if (from != to)
        {
            var tempColor = CoinShopButton.color;
            LeanTween.value(from, to, 0.3f).setOnUpdate(val =>
            {
                tempColor.a = val;
                CoinShopButton.color = tempColor;
            });
        }

    }
}
