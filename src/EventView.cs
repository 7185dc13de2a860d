/*
 * Holds the widgets of one event screen. EventHandler uses three instances, and each instance
 * fills only the widgets its screen has. SetProgress animates the percent text and the bar width
 * from the last value set. Each sprite setter applies one sprite to every image in its array.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventView : MonoBehaviour
{
    public TextMeshProUGUI timeLeftText;
    public Image[] levelImages;
    public Image[] eventIconImages;
    public TextMeshProUGUI eventHandlerText;
    public TextMeshProUGUI eventText;
    public TextMeshProUGUI progressText;
    public Image progressIconImage;
    public TextMeshProUGUI linkText;
    public Image urlCoins;
    public Image claimCoins;
    public RectTransform visitButton;
    public RectTransform claimButton;
    public CanvasGroup hand;
    public AudioClip chestJumpClip;
    public Animator chestAnimator;

    public RectTransform barMask;
    /// <summary>
    /// Width of the bar, in sizeDelta units, at 100%; the mask's width is this value times the
    /// progress fraction.
    /// </summary>
    private float progressMaxWidth = 939;

    /// <summary>
    /// Last fraction passed to SetProgress, used as the next animation's start. It is 0 before the
    /// first call, so the first animation starts from an empty bar.
    /// </summary>
    float oldPercent;

    public void SetTimeLeft(string timeleft)
    {
        timeLeftText.text = timeleft;
    }
    public void SetLevelSprite(Sprite sprite)
    {
        // A null sprite leaves the images unchanged, here and in SetEventIconSprite.
        if (sprite == null) return;
        foreach (var item in levelImages)
        {
            item.sprite = sprite;
        }
    }
    public void SetEventIconSprite(Sprite sprite)
    {
        if (sprite == null) return;
        foreach (var item in eventIconImages)
        {
            item.sprite = sprite;
        }
    }
    public void SetEventHandlerText(string text)
    {
        eventHandlerText.text = text;
    }
    public void SetEventText(string text)
    {
        eventText.text = text;
    }
    public void SetProgress(float percent)
    {
        float target = percent;
        float start = oldPercent;
        oldPercent = percent;
        LeanTween.value(start, target, 1f).setOnUpdate((float val) =>
        {
            // With val 0.75 the text reads 75% and the mask is 704.25 wide. The cast truncates, so
            // 0.999 shows as 99%.
            float i = val * 100;
            progressText.text = (int)i + "%";
            var siz = barMask.sizeDelta;
            siz.x = progressMaxWidth * val;
            barMask.sizeDelta = siz;
        }).setOnComplete(() =>
        {

        });
    }
    public void SetProgressIcon(Sprite sprite)
    {
        progressIconImage.sprite = sprite;
    }
    public void SetLinkText(string text)
    {
        linkText.text = text;
    }
    public void SetURLCoinsActive(bool active)
    {
        urlCoins.gameObject.SetActive(active);
    }

    public void SetClaimCoinsActive(bool active)
    {
        claimCoins.gameObject.SetActive(active);
    }

    public void HideClaimButton()
    {
        claimCoins.gameObject.SetActive(false);
        claimButton.gameObject.SetActive(false);
    }
}
