/*
 * Fills a sale popup when it is enabled: it asks Jallano for the sales campaign for the active
 * level, reads offer values from the campaign's AppExtra JSON, looks up the matching store product
 * and shows price, coin amount, a reward icon and a ticking time-left label. ShowSale does this
 * inside the campaign callback, then starts countdownRoutine and the clock animation; OnDisable
 * stops both. Buy uses the product and coinAmount set by ShowSale and the campaign set through
 * SetSaleCampaign, so it relies on a campaign having loaded. FormatTimeSpan turns spans into
 * rich-text labels.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class SalePopup : MonoBehaviour
{
	public GameObject wallet, sack, briefcase, chest, safe;
	public TextMeshProUGUI walletPercent, sackPercent, briefcasePercent, chestPercent, safePercent;
	public GameObject line;
	public ClockRotate clockRotate;
	public TextMeshProUGUI coinAmountText, priceText, defaultPriceText, timeLeftText;

	private IAPIxsavelProduct product, defaultProduct;
	private JallanoSalesCampaign saleCampaign;
	/// <summary>
	/// Loop flag for countdownRoutine; cleared on disable or once the remaining time runs out.
	/// </summary>
	bool countingDown;
	/// <summary>
	/// Time left when the popup was shown; the countdown subtracts elapsed time from this fixed
	/// value.
	/// </summary>
	System.TimeSpan ts;
	long coinAmount;

	void OnEnable()
	{
		ShowSale();
	}

    private void ShowSale()
    {
        Jallano.GetSalesCampaign(GameHandler.Instance.activeImageInformation.clr.LevelOrder, (saleCampaign, action) =>
        {
            // Stored before the null check, so a missing campaign also replaces the one Buy would
            // use.
            SetSaleCampaign(saleCampaign);
            if (saleCampaign != null)
            {
                IDictionary appExtra = MiniJSON.Json.Deserialize(saleCampaign.AppExtra) as IDictionary;
                Prime31.Utils.logObject(appExtra);
                StopAllCoroutines();
                print("ASDFSD");

                // Appending "" turns each JSON value into a string for Parse; a missing key or
                // non-numeric value makes Parse throw.
                coinAmount = long.Parse(appExtra["offer_amount"] + "");
                coinAmountText.text = coinAmount.ToString();
                int spriteNum = int.Parse(appExtra["sprite_order"] + "");
                int extraCoinPercent = int.Parse(appExtra["extra_coin_percent"] + "");

                string androidSKU = saleCampaign.AndroidSku;

                System.DateTime end = saleCampaign.Ends;
                // Compared against local time, so Ends is treated as a local DateTime.
                ts = end.Subtract(System.DateTime.Now);
                timeLeftText.text = FormatTimeSpan(ts);

                product = IAPManager.Instance.GetProduct(androidSKU);
                // With no store product for the SKU there is nothing to sell, so the popup closes
                // itself.
                if (product == null)
                {
                    this.GetComponent<ClosePopup>().Close();
                    return;
                }
                priceText.text = product.PriceText;

                countingDown = true;

                // A default SKU means a regular price can be shown beside the sale price; without
                // one, that price and line are hidden.
                if (appExtra.Contains("default_android_sku"))
                {
                    string defaultAndroidSKU = appExtra["default_android_sku"] + "";
                    string defaultIOSSKU = appExtra["default_ios_sku"] + "";

                    string defaultSKU = defaultAndroidSKU;

                    defaultProduct = IAPManager.Instance.GetProduct(defaultSKU);
                    defaultPriceText.text = defaultProduct.PriceText;

                    int savings = IAPManager.Instance.GetSavings(defaultSKU, androidSKU);
                }
                else
                {
                    defaultPriceText.gameObject.SetActive(false);
                    line.SetActive(false);
                }


                // 1Wallet
                // 2Sack
                // 3Briefcase
                // 4Chest
                // 5Safe
                switch (spriteNum)
                {
                    case 1:
                        wallet.SetActive(true);
                        walletPercent.text = "+" + extraCoinPercent + "%";
                        break;
                    case 2:
                        sack.SetActive(true);
                        sackPercent.text = "+" + extraCoinPercent + "%";
                        break;
                    case 3:
                        briefcase.SetActive(true);
                        briefcasePercent.text = "+" + extraCoinPercent + "%";
                        break;
                    case 4:
                        chest.SetActive(true);
                        chestPercent.text = "+" + extraCoinPercent + "%";
                        break;
                    case 5:
                        safe.SetActive(true);
                        safePercent.text = "+" + extraCoinPercent + "%";
                        break;
                }
                // The countdown starts last, after ts and countingDown have been set above.
                StartCoroutine(countdownRoutine());
                clockRotate.StartCoroutine(clockRotate.RotateCoroutine());
            }
        });
    }
    public void SetSaleCampaign(JallanoSalesCampaign campaign)
	{
		saleCampaign = campaign;
	}
	/// <summary>
	/// Stopping here means a later OnEnable starts fresh coroutines instead of stacking them.
	/// </summary>
	public void OnDisable()
	{
		StopAllCoroutines();
		clockRotate.StopAllCoroutines();
		countingDown = false;
	}

	IEnumerator countdownRoutine()
	{
		// Real time since startup keeps ticking even when Time.timeScale is changed.
		float time = Time.realtimeSinceStartup;
		print("COUNTDOWNROUTINE");
		while (countingDown)
		{
			yield return Yielders.Get(1f);
			float t = Time.realtimeSinceStartup - time;
			// Elapsed time is cut to whole seconds: 3.9 seconds after start counts as 3.
			System.TimeSpan tSpan = new System.TimeSpan(0, 0, (int)t);
			System.TimeSpan newTS = ts.Subtract(tSpan);
			timeLeftText.text = FormatTimeSpan(newTS);
			// The label has already shown the negative span, which FormatTimeSpan shows as 0S,
			// before the loop ends.
			if (newTS.TotalSeconds < 0)
			{
				countingDown = false;
			}
		}
	}
	public string FormatTimeSpan(System.TimeSpan span)
	{
		// Clamping stops negative parts from showing; a span of -5 seconds fails every check below
		// and reads 0S.
		int days = Mathf.Clamp(span.Days, 0, 31);
		int hours = Mathf.Clamp(span.Hours, 0, 24);
		int minutes = Mathf.Clamp(span.Minutes, 0, 60);
		int seconds = Mathf.Clamp(span.Seconds, 0, 60);
		// The largest nonzero unit picks the format: 1 day 3 hours gives 1D 3H, 2 hours 5 minutes
		// gives 2H 05M, and 45 seconds gives 45S.
		if (span.Days > 0)
		{
			return string.Format("{0:D1}<size=80%>D</size> {1:D1}<size=80%>H</size>", days, hours);
		}
		else if (span.Hours > 0)
		{
			return string.Format("{0:D1}<size=80%>H</size> {1:D2}<size=80%>M</size>", hours, minutes);
		}
		else if (span.Minutes > 0)
		{
			return string.Format("{0:D2}<size=80%>M</size> {1:D2}<size=80%>S</size>", minutes, seconds);
		}
		else
		{
			return string.Format("{0:D1}<size=80%>S</size>", seconds);
		}
	}

	public void Buy()
	{
		PopupHandler.Instance.ShowLoadingPopup(false, true, true);

		// The coin amount parsed from the campaign is passed with the purchase.
		IAPManager.Buy(product.ProductId, (success, msg) =>
		{
			PopupHandler.Instance.HideLoadingPopup();

			if (success)
			{
				// After a successful purchase the campaign's scheduled push is cancelled and the
				// purchase is logged against its step.
				PushManager.CancelPush("SalePush_" + saleCampaign.CampaignPath);
				Jallano.LogSalesCampaignPurchase(saleCampaign.SalesCampaignStepId);
			}
		}, extra:IapExtra.NONE, setCoins: coinAmount);
	}
}
