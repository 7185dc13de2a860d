using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;
using I2.Loc;
using DG.Tweening;

public class TodoListDailyRewardTab : MonoBehaviour
{

	public GameObject dailyRewardDay;
	public RectTransform dayParent;
	public static int CurrentDay = -1;
	public static int CurrentReward = 0;
	public static IList CurrentRewards;

	private List<GameObject> days = new List<GameObject>();

	public static TimeSpan GetRewardTimeSpan()
	{
		DateTime lastDatetime = TodoListDailyRewardTab.GetLastSavedDate();
		DateTime newDatetime = DateTime.Now;
		TimeSpan ts = newDatetime.Subtract(lastDatetime);
		return ts;
	}

	public static DateTime GetLastSavedDate()
	{
		// An empty stored date falls back to now, so GetRewardTimeSpan then returns about zero.
		string rewardDateCheck = PlayerPrefs.GetString("DAILY_REWARD_DATE", string.Empty);
		DateTime lastTimestamp = DateTime.Now;

		if (rewardDateCheck.Length > 0) {
			lastTimestamp = DateTime.Parse(rewardDateCheck, System.Globalization.CultureInfo.InvariantCulture);
		}

		return lastTimestamp;
	}
		
	public void OnEnable()
	{
		for(int i=0;i<days.Count;i++) {
			Destroy(days[i].gameObject);
		}
		days.Clear();

		DateTime now = DateTime.Now;

		// Resolves to noon of the next local day, replacing the current time taken above.
		now = DateTime.Today.AddDays(1);
		now = now.AddHours(12);
		
		string body = "⭐ " + MetaGameManager.GetI2Term("DailyRewardPush") + " 🏡";
		
		PushManager.SchedulePush(PushTypes.Other, "DailyRewardPush", body, now);

		// The server gave the day's reward with the activity; the counter shows it once it is claimed.
		if (CurrentReward > 0)
			MetaGameCurrency.instance.Coins = MetaGameCurrency.instance.Coins - CurrentReward;
		// The cast to int and the clamp keep the displayed value between 0 and 100000.
		long frozenCoins = MetaGameCurrency.instance.Coins;
		frozenCoins = Mathf.Clamp((int)frozenCoins, 0, 100000);
		UIHandler.Instance.coinsText.text = "" + frozenCoins;

		for (int i = 0; i < 7; i++)
		{
			GameObject day = createDay();
			// CurrentRewards needs at least seven entries, each a dictionary with a reward_amount
			// value; concatenating it with an empty string lets int.Parse read either a string or
			// a number.
			IDictionary dict = CurrentRewards[i] as IDictionary;
			int rewardAmount = int.Parse(dict["reward_amount"] + "");
			// Day numbers run from 1 to 7, so with CurrentDay -1 every slot is Next; a nonzero
			// CurrentReward leaves today claimable.
			day.GetComponent<TodoListDailyRewardDay>().Initialize(i + 1, CurrentDay, CurrentReward == 0, rewardAmount);
			day.SetActive(true);
			days.Add(day);
		}
	}

	public void OnDisable()
	{
		MetaGameCurrency.instance.Sync( null, true );
	}

	public GameObject createDay()
	{
		GameObject _task = Instantiate(dailyRewardDay) as GameObject;
		_task.transform.parent = dayParent;
		_task.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		_task.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		return _task;
	}
}
