/*
 * Shows one day of a daily login reward, with its day number and coin amount, and switches between
 * its past, today and future panels.
 */
using UnityEngine;
using TMPro;

public class DailyRewardDay : MonoBehaviour {

    public TextMeshProUGUI dayText;
    public TextMeshProUGUI rewardText;
    public GameObject past;
    public GameObject today;
    public GameObject future;
    public int day = 1;
    public int reward = 15;

    private void Awake()
    {
        dayText.text = "" + day;
        rewardText.text = "+" + reward;
    }

    public void SetFutureDay()
    {
        past.SetActive(false);
        today.SetActive(false);
        future.SetActive(true);
    }

    public void SetToday()
    {
        past.SetActive(false);
        today.SetActive(true);
        future.SetActive(false);
        // Each call grants the coins again, so calling SetToday twice pays the reward twice.
        GameHandler.Instance.AddCoins(reward, 1f, 1.2f);
    }

    public void SetPastDay()
    {
        past.SetActive(true);
        today.SetActive(false);
        future.SetActive(false);
    }
}
