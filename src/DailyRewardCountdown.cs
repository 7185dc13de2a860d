/*
 * Shows a fixed countdown that starts at 3h:59m from Awake, drops one minute after each
 * Yielders.Get(60) wait, and stops once it reaches 0h:00m.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DailyRewardCountdown : MonoBehaviour
{
    public TextMeshProUGUI countDownText;
    DateTime start;
    DateTime now;
    TimeSpan timeSpan;
    public GameObject panel1;
    public GameObject panel2;
    public GameObject panel3;
    public GameObject panel4;

    int minutes = 59;
    int hours = 3;

    private void Awake()
    {
        start = DateTime.Now;
        now = DateTime.Now;
        timeSpan = now.Subtract(start);
        StartCoroutine(Countdown());
        countDownText.text = hours + "h:" + minutes + "m";
    }

    IEnumerator Countdown()
    {
        while (hours > 0 || minutes > 0)
        {
            yield return Yielders.Get(60);

            // Minute 0 wraps into the previous hour, so 3h:00m becomes 2h:59m.
            if (minutes > 0)
            {
                minutes--;
            }
            else if (minutes == 0)
            {
                minutes = 59;
                hours--;
            }

            // Single-digit minutes are padded, so 7 shows as 07m.
            if (minutes > 9)
            {
                countDownText.text = hours + "h:" + minutes + "m";
            }
            else
            {
                countDownText.text = hours + "h:0" + minutes + "m";
            }

        }



    }
}
