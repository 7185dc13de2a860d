/*
 * Shows the extra-word progress bar in a popup and lets the player claim its coin reward.
 * UpdateVisuals stores the counts and resets the text tween. When a reward is waiting, it hides
 * the back button and starts animate, which fills the bar and counts the text up, then pulses the
 * text and activates the coin. Otherwise it sets the bar width directly. ClaimReward gates the
 * claim coroutine, which pays out coins, clears both these counters and the shared
 * ExtraWordHandler's, then closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExtraWord : MonoBehaviour
{
    public TextMeshProUGUI barText;
    public RectTransform barMask;
    public float maxWidth = 885;
    public RectTransform backButton;
    public GameObject extraWordBox;
    public Animator claimCoin;

    private int progressWords;
    private int maxWords = 10;
    private int reward;

    public bool canClaim;
    public bool claiming;

    /// <summary>
    /// canClaim depends only on reward being above zero, not on progress reaching maxWords. With no
    /// reward the bar is set at once: progress 4 of 10 gives 0.4 × 885 = 354 width and the text
    /// "4/10".
    /// </summary>
    public void UpdateVisuals(int progressWords, int maxWords, int reward)
    {
        this.progressWords = progressWords;
        this.maxWords = maxWords;
        this.reward = reward;
        canClaim = (reward > 0);

        claimCoin.SetTrigger("Idle");

        // Stops any ping-pong scale loop left on the text by an earlier claimable state, and
        // resets the scale because cancelling leaves it mid-pulse.
        LeanTween.cancel(barText.gameObject);
        barText.transform.localScale = Vector3.one;

        barText.text = 0 + "/" + maxWords;

        if (canClaim)
        {
            backButton.gameObject.SetActive(false);
            // The full maxWidth is passed, so a claimable bar fills completely whatever
            // progressWords is.
            StartCoroutine(animate(progressWords, maxWords, true, maxWidth));
            return;
        }
        else
        {
            backButton.gameObject.SetActive(true);
        }

        float barPercent = (float)progressWords / (float)maxWords;
        float nextBarWidth = barPercent * maxWidth;

        barMask.sizeDelta = new Vector2(0, 145.4f);
        barMask.sizeDelta = new Vector2(nextBarWidth, 145.4f);

        barText.text = progressWords + "/" + maxWords;

        if (canClaim)
        {
            backButton.gameObject.SetActive(false);

            LeanTween.scaleX(barText.gameObject, 1.1f, 0.5f).setLoopPingPong();
            barText.text = progressWords + "/" + maxWords; 
            claimCoin.SetTrigger("Active");
        }
        else
        {
            barText.text = progressWords + "/" + maxWords;
        }
    }

    /// <summary>
    /// Waits 0.5 s, then runs the width and counter tweens side by side for 1 s each. The next 1 s
    /// wait lets both end before the final text replaces the truncated counter value.
    /// </summary>
    private IEnumerator animate(int progressWords, int maxWords, bool canClaim, float barWidth)
    {
        barMask.sizeDelta = new Vector2(0, 145.4f);

        yield return Yielders.Get(0.5f);

        LeanTween.value(0, barWidth, 1f).setOnUpdate(
            (float val) =>
            {
                barMask.sizeDelta = new Vector2(val, 145.4f);
            });

        LeanTween.value(0, progressWords, 1f).setOnUpdate(
            (float val) =>
            {
                barText.text = ((int)val) + "/" + maxWords;
            });

        yield return Yielders.Get(1f);

        if (canClaim)
        {
            LeanTween.scaleX(barText.gameObject, 1.1f, 0.5f).setLoopPingPong();
            barText.text = progressWords + "/" + maxWords;
            claimCoin.SetTrigger("Active");
        }
        else
        {
            barText.text = progressWords + "/" + maxWords;
        }
    }

    public void ClaimReward()
    {
        if (!canClaim)
        {
            return;
        }

        if (claiming)
        {
            return;
        }

        if (reward == 0)
        {
            return;
        }

        claiming = true;
        claimCoin.SetTrigger("Click");

        AudioHandler.Instance.PlayRewardSound();
        StartCoroutine(claim());
    }

    /// <summary>
    /// Zeroing the shared ExtraWordHandler as well as these fields makes the next popup start from
    /// zero.
    /// </summary>
    private IEnumerator claim()
    {
        LeanTween.cancel(barText.gameObject);

        // Reward
        AddCoinVisual.instance.AddCoins(reward, 8);
        PuzzleUIHandler.Instance.AddCoins(reward, 1f, 1.2f);

        canClaim = false;

        yield return Yielders.Get(1f);

        claimCoin.SetTrigger("Idle");

        progressWords = 0;
        reward = 0;

        var ewh = PuzzleUIHandler.Instance.extraWordHandler;
        ewh.progressWords = 0;
        ewh.reward = 0;
        
        GetComponent<ClosePopup>().Close();
        GetComponent<ClosePopup>().PlayLetterBoxClosed();
    }

    public void ShowExtraWordInfoPopup()
    {
        PopupHandler.Instance.ShowExtraWordInfoPopup();
    }
}
