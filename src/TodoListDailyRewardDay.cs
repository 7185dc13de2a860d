/*
 * Represents one day slot of the daily reward strip. Initialize stores the day number, current day
 * and amount, picks a state, shows the matching object and then calls SetParameters to write the
 * labels. Claim grants the amount and swaps the claimable view for the claimed one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TodoListDailyRewardDay : MonoBehaviour
{

	public enum Day
	{
		Claimable,
		Claimed,
		Next,
	}

	public Day dayState;

	private int day;
	private int currentDay;
	private int amount;

	public TextMeshProUGUI[] nameTexts;
	public TextMeshProUGUI[] amountTexts;

	public GameObject ClaimableObject;
	public GameObject ClaimedObject;
	public GameObject NextObject;

	public AudioSource claimSource;

	public void Claim()
	{
		TodoListDailyRewardTab.CurrentReward = 0;
		claimSource.Play();
		AddCoinVisual.instance.AddCoins(amount, 5, day);
		UIHandler.Instance.AddCoins(amount, 1f, 1.2f);

		ClaimableObject.SetActive(false);
		ClaimedObject.SetActive(true);
	}

	public void Initialize(int day, int currentDay, bool claimed, int amount)
	{
		this.day = day;
		this.currentDay = currentDay;
		this.amount = amount;

		// Example: with currentDay 3, days 1 and 2 are Claimed, day 3 is Claimed or Claimable
		// depending on the flag, and days 4 to 7 are Next.
		if (day == currentDay)
		{
			if (claimed)
			{
				dayState = Day.Claimed;
				ClaimedObject.SetActive(true);
			}
			else
			{
				dayState = Day.Claimable;
				ClaimableObject.SetActive(true);
			}
		}
		else if (day > currentDay)
		{
			dayState = Day.Next;
			NextObject.SetActive(true);
		}
		else
		{
			dayState = Day.Claimed;
			ClaimedObject.SetActive(true);
		}

		SetParameters();
	}

	/// <summary>
	/// Toggling the active flag makes Unity call OnDisable and then OnEnable on its components
	/// again.
	/// </summary>
	public void RefreshListState() {
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public void SetParameters()
	{
		foreach (TextMeshProUGUI _text in nameTexts)
		{
			// Day 4 reads as the localized "Day" term followed by " 4".
			_text.text = GameHandler.Get("Day") + " " + day;
		}

		foreach (TextMeshProUGUI _text in amountTexts)
		{
			_text.text = "x" + amount;
		}

		switch (dayState)
		{
			case Day.Claimable:
				break;

			case Day.Claimed:
				break;

			case Day.Next:
				break;

		}
	}
	
}
