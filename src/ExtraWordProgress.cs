/*
 * Plays a short popup that advances the bar by one word. Start reads the shared ExtraWordHandler
 * counters and passes them to UpdateVisuals. That places the bar and text one word back, plays the
 * found sound and starts animate. Animate tweens both to the current count, then closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExtraWordProgress : MonoBehaviour
{
    public TextMeshProUGUI barText;
    public RectTransform barMask;
    public float maxWidth = 885;

    private IEnumerator Start()
    {
        var ewh = PuzzleUIHandler.Instance.extraWordHandler;

        UpdateVisuals(ewh.progressWords, ewh.maxWords, ewh.reward);
        yield return null;
    }

    public void UpdateVisuals(int progressWords, int maxWords, int reward)
    {
        // At zero progress the bar starts at zero too.
        int oldProgressWords = Mathf.Max(progressWords - 1, 0);

        LeanTween.cancel(barText.gameObject);
        barText.transform.localScale = Vector3.one;

        barText.text = (oldProgressWords) + "/" + maxWords;

        // Example: progress 3 of 10 starts at 2/10 × 885 = 177 width and tweens to 3/10 × 885 =
        // 265.5, with the text going from "2/10" to "3/10".
        float barPercent = (float)oldProgressWords / (float)maxWords;
        float barWidth = barPercent * maxWidth;

        barPercent = (float)progressWords / (float)maxWords;
        float nextBarWidth = barPercent * maxWidth;

        barMask.sizeDelta = new Vector2(barWidth, 145.4f);

        AudioHandler.Instance.PlayExtraWordFound();
        StartCoroutine(animate(barWidth, nextBarWidth, oldProgressWords, progressWords, maxWords));
    }

    private IEnumerator animate(float from, float to, int fromInteger, int toInteger, int maxWords)
    {
        yield return Yielders.Get(0.3f);

        LeanTween.value(from, to, 0.75f).setOnUpdate(
            (float val) =>
            {
                barMask.sizeDelta = new Vector2(val, 145.4f);
            });

        LeanTween.value(fromInteger, toInteger, 0.35f).setOnUpdate(
            (float val) =>
            {
                barText.text = ((int)val) + "/" + maxWords;
            });

        // This 1 s wait outlasts both tweens (0.75 s and 0.35 s), so they finish before the popup
        // closes.
        yield return Yielders.Get(1f);

        GetComponent<ClosePopup>().Close();
        GetComponent<ClosePopup>().PlayCenterMenuClosed();
    }
}
