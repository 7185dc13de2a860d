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

    /// <summary>
    /// The server answers a new day's reward at most once a day (LogActivity); then the daily popup
    /// opens with the streak day and the week's rewards.
    /// </summary>
    public void ShowDailyReward()
    {
        WordMemoriesBackend.LogActivity((bool success, int day, long reward, IList rewards) =>
        {
            if (!success)
                return;

            // TODO when TodoListDailyRewardTab is in the build: CurrentDay = day; CurrentReward = (int)reward; CurrentRewards = rewards;
            PlayerPrefs.SetString("DAILY_REWARD_DATE", DateTime.Now.ToString());
            PlayerPrefs.Save();

            PopupHandler.Instance.ShowDailyPopup();
        });
    }
}
