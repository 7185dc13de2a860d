/*
 * Drives one reward cell in the daily reward popup. The cell runs in one of two modes, chosen by
 * isDaily: a free chest cell that switches between its past, today and future panels, or a daily
 * chest cell whose bar fills toward five memories played. The Set methods put the cell into a
 * state. The waiting states store a TimeSpan and start countdownRoutine, which updates the label
 * after each Yielders.Get(1) wait and makes the cell claimable once the span runs out. Claim then
 * hands control to the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyRewardCell : MonoBehaviour
{
    // Free chest reward reward settings:

    [Header("Free chest reward cell settings")]

    public GameObject TodayPanel;     // Panel to toggle on click when the card is able to be claimed

    public GameObject PastPanel;      // Panel to toggle on click when the card is claimed

    public GameObject FuturePanel;    // Panel to toggle for all other cards if the user hasn't opened the card of the day yet
    public GameObject lockIcon;       // LockIcon to toggle for the card of the day

    public TextMeshProUGUI timeText;  // Time that remains until the user can claim his card

    public Sprite darkBG;

    public Sprite lightBG;

    public DailyRewardPopup Popup;    // Reference to the Daily reward popup

    public Image image;               // Background image of the Cell

    public Button button;             // Button component of the Cell

    public ParticleSystem claimParticles;

    public bool canClaim;

    /// <summary>
    /// Keeps countdownRoutine looping. It is cleared when the span runs out or when the cell is
    /// disabled.
    /// </summary>
    bool countingDown;
    /// <summary>
    /// Remaining time when the countdown started. The routine subtracts elapsed real time from this
    /// value instead of changing it.
    /// </summary>
    TimeSpan ts;

    // Daily reward cell settings:

    [Header("Daily reward cell settings")]

    public bool isDaily;
    public Sprite silhouetteSprite;
    public Sprite closedChestSprite;
    public Sprite openChestSprite;
    public Image chestImage;

    public RectTransform barMask;

    public TextMeshProUGUI barText;

    /// <summary>
    /// Passed to Popup.StartNextCountdown when a free chest cell is claimed.
    /// </summary>
    public int tier = 1;
    /// <summary>
    /// Bar height at five memories played; sizeDelta.y is scaled from 0 up to this value.
    /// </summary>
    public float barMaxFill = 406;

    public void SetDailyWaiting(TimeSpan ts, int memoriesPlayed)
    {
        this.ts = ts;
        barText.text = FormatTimeSpan(ts);

        // A negative span means the daily wait is over, so the label shows progress instead of
        // time. Otherwise a new wait has begun and the stored count is reset to 0.
        if (ts.TotalSeconds < 0)
        {
            barText.text = memoriesPlayed + "/5";
        }
        else
        {
            PlayerPrefs.SetInt("DAILY_MEMORIES_PLAYED", 0);
        }
        PlayerPrefs.Save();

        chestImage.sprite = silhouetteSprite;
        // Example: 3 memories give 3 / 5 = 0.6, so the height is 0.6 × 406 = 243.6 with the
        // default max. memoriesPlayed is not clamped here, so a count above 5 gives a height above
        // barMaxFill.
        float normalizedFill = memoriesPlayed / 5f;
        float fill = normalizedFill * barMaxFill;

        barMask.sizeDelta = new Vector2(100, fill);

        canClaim = false;
        button.interactable = false;
        // Stopping first leaves only one routine writing the label. When countdownRoutine itself
        // calls this method, this also ends the calling routine.
        StopAllCoroutines();
        countingDown = true;
        StartCoroutine(countdownRoutine());
        claimParticles.Stop();
    }

    public void SetDailyClaimable()
    {
        chestImage.sprite = closedChestSprite;
        barMask.sizeDelta = new Vector2(100, barMaxFill);
        barText.text = GameHandler.Get("ClaimChest");
        canClaim = true;
        button.interactable = true;
        claimParticles.Play();
    }

    void OnDisable()
    {
        // The countdown does not resume on re-enable; a Set method has to be called again.
        countingDown = false;
        StopAllCoroutines();
    }

    public void SetClaimable()
    {
        PastPanel.SetActive(false);
        FuturePanel.SetActive(false);
        TodayPanel.SetActive(true);
        timeText.text = GameHandler.Get("ClaimChest");
        lockIcon.SetActive(false);
        canClaim = true;
        button.interactable = true;
        image.sprite = lightBG;
        claimParticles.Play();
    }

    public void SetClaimed()
    {
        PastPanel.SetActive(true);
        FuturePanel.SetActive(false);
        TodayPanel.SetActive(false);
        button.interactable = false;
        image.sprite = darkBG;
        claimParticles.Stop();
    }

    public void SetHidden()
    {
        button.interactable = false;
        image.sprite = darkBG;
        PastPanel.SetActive(false);
        FuturePanel.SetActive(true);
        TodayPanel.SetActive(false);
        claimParticles.Stop();
    }

    public void SetWaiting(TimeSpan ts)
    {
        this.ts = ts;
        PastPanel.SetActive(false);
        FuturePanel.SetActive(false);
        TodayPanel.SetActive(true);
        timeText.text = FormatTimeSpan(ts);
        lockIcon.SetActive(true);
        canClaim = false;
        button.interactable = false;
        image.sprite = darkBG;
        countingDown = true;
        claimParticles.Stop();

        StopAllCoroutines();
        countingDown = true;
        StartCoroutine(countdownRoutine());
    }

    public void StartCountdown()
    {
        // Only dims the cell; no timer is started here.
        button.interactable = false;
        image.sprite = darkBG;
    }

    public void Claim()
    {
        LeanTween.scale(gameObject, transform.localScale * 0.9f, 0.5f).setEase(LeanTweenType.punch);

        // A daily cell leaves its reset to the popup. A free chest cell marks itself claimed
        // before the popup starts the countdown for its tier.
        if (isDaily)
        {
            Popup.StartDailyCountdown();
        }
        else
        {
            SetClaimed();
            Popup.StartNextCountdown(tier);
        }
    }

    IEnumerator countdownRoutine()
    {
        // realtimeSinceStartup ignores Time.timeScale, so a paused or slowed game does not stretch
        // the countdown.
        float time = Time.realtimeSinceStartup;
        while (countingDown)
        {
            yield return Yielders.Get(1);


            // Get current time in comparison to time saved when value was stored              
            float t = Time.realtimeSinceStartup - time;

            // Only whole seconds count: 2.7 s elapsed becomes 2 s.
            TimeSpan tSpan = new TimeSpan(0, 0, (int)t);

            TimeSpan newTS = ts.Subtract(tSpan);


            if (isDaily)
            {
                barText.text = FormatTimeSpan(newTS);
            }
            else
            {
                timeText.text = FormatTimeSpan(newTS);
            }

            if (newTS.TotalSeconds < 0)
            {
                countingDown = false;

                if (isDaily)
                {
                    // A daily cell becomes claimable only at five memories played. Below that,
                    // SetDailyWaiting receives the negative span, shows the count and restarts
                    // this routine, so the stored count is re-read about once per second until it
                    // reaches 5.
                    int num = PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED", 0);

                    num = Mathf.Clamp(num, 0, 5);

                    if(num >= 5)
                    {
                        SetDailyClaimable();
                    }
                    else
                    {
                        SetDailyWaiting(newTS, num);
                    }
                }
                else
                {
                    SetClaimable();
                }
            }
        }
    }


    /// <summary>
    /// Shows the two largest units, with the unit letters at 80% size through TextMeshPro rich-text
    /// tags. Examples: 1 day 5 h gives 1D 5H, 2 h 7 m gives 2H 07M, and 45 s gives 45S. A negative
    /// span falls through to the seconds branch and clamps to 0S.
    /// </summary>
    public string FormatTimeSpan(TimeSpan span)
    {
        int d = Mathf.Clamp(span.Days, 0, 31);
        int h = Mathf.Clamp(span.Hours, 0, 24);
        int m = Mathf.Clamp(span.Minutes, 0, 60);
        int s = Mathf.Clamp(span.Seconds, 0, 60);

        if (span.Days > 0)
        {
            return string.Format("{0:D1}<size=80%>D</size> {1:D1}<size=80%>H</size>", d, h);
        }
        else if (span.Hours > 0)
        {
            return string.Format("{0:D1}<size=80%>H</size> {1:D2}<size=80%>M</size>", h, m);

        }
        else if (span.Minutes > 0)
        {
            return string.Format("{0:D2}<size=80%>M</size> {1:D2}<size=80%>S</size>", m, s);
        }
        else
        {
            return string.Format("{0:D1}<size=80%>S</size>", s);
        }
    }
}
