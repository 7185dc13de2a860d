using System;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The house scene's HUD: coin and star counters, the start screen and the to-do and play buttons.
/// </summary>
public class UIHandler : MonoBehaviour
{
    public static UIHandler Instance;

    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI starsText;
    public GameObject startScreen;

    public GameObject todoButton;
    public GameObject playButton;

    private Coroutine addCoinsRoutine;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Arriving from the puzzle, the loading curtain opens once the house is here.
    /// </summary>
    void Start()
    {
        // After the splash (or on the first load) the house loads the player's content and
        // progress and shows the start screen; coming back from a level it syncs the currency and
        // progress and goes straight in.
        if (SplashScript.ComingFromSplash || !MetaGameManager.instance.Loaded)
            StartCoroutine(MetaGameManager.instance.InitiateMetaGame());
        else
            MetaGameManager.instance.currency.Sync(() => StartCoroutine(MetaGameManager.instance.SyncMetaGameProgress(null)), true);

        if (LoadingHandler.instance != null)
            LoadingHandler.instance.PlayThirdAnimation(() =>
            {
                if (AudioHandler.Instance != null)
                    AudioHandler.Instance.RefreshMixers();
                LoadingHandler.instance.Hide();
            });
    }

    public void AddCoins(int amount, float addTime, float delay)
    {
        AddCoins((long)amount, addTime, delay);
    }

    public void AddCoins(long amount, float addTime, float delay)
    {
        if (addCoinsRoutine != null)
        {
            StopCoroutine(addCoinsRoutine);
        }
        addCoinsRoutine = StartCoroutine(addCoins(amount, addTime, delay));
    }

    /// <summary>
    /// The new total is stored at once; the counter counts up to it over addTime after the delay.
    /// </summary>
    IEnumerator addCoins(long amount, float addTime, float delay)
    {
        long fromCoins = MetaGameCurrency.instance.Coins;
        long coins = fromCoins + amount;

        PlayerPrefs.SetString("COINS", coins + string.Empty);

        yield return Yielders.Get(delay);

        if (addTime <= 0)
            addTime = 1f;

        for (float t = 0; t < 1f; t += Time.deltaTime / addTime)
        {
            coinsText.text = string.Empty + (long)Mathf.Lerp(fromCoins, coins, t);
            yield return null;
        }

        MetaGameCurrency.instance.Coins = coins;
        addCoinsRoutine = null;
    }

    public void DefaultHidePlayButtons()
    {
        EnableTodoButton(false);
        EnablePlayButton(false);
    }

    public void EnableTodoButton(bool enable)
    {
        todoButton.SetActive(enable);
    }

    public void EnablePlayButton(bool enable)
    {
        playButton.SetActive(enable);
    }

    public void EnablePlayableButtons()
    {
        EnableTodoButton(true);
        EnablePlayButton(true);
    }

    // The daily tab of the to-do popup (tasks, daily reward, settings).
    public const int DailyRewardTab = 1;

    // The splash's reward shown already, so each unclaimed reward opens the popup once.
    private static IList shownRewards;

    /// <summary>
    /// The splash keeps the day's reward from LogActivity (which answers once an hour only); the
    /// to-do popup then opens on its daily tab with the streak day and the week's rewards.
    /// </summary>
    public void ShowDailyReward()
    {
        if (TodoListDailyRewardTab.CurrentDay < 0 || TodoListDailyRewardTab.CurrentReward == 0 || TodoListDailyRewardTab.CurrentRewards == shownRewards)
            return;

        shownRewards = TodoListDailyRewardTab.CurrentRewards;
        PlayerPrefs.SetString("DAILY_REWARD_DATE", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        PlayerPrefs.Save();

        PopupHandler.Instance.ShowTodoPopup(DailyRewardTab);
    }
}
