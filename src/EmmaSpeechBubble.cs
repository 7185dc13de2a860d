/*
 * Shows a list of texts in a bubble one at a time, moving on when a click is released. SetTexts
 * loads the list and shows the first text. Released moves on only after the grow tween has
 * finished and set canClick. Each step shrinks the bubble, waits 0.2 seconds, swaps the text and
 * grows the bubble again.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class EmmaSpeechBubble : MonoBehaviour
{
    public TextMeshPro speechText;

    public BoxCollider collider;

    public GameObject textParent;

    public string[] texts;

    private int currentTextIndex;

    private bool canClick;

    public void SetTexts(params string[] texts)
    {
        this.texts = texts;
        speechText.text = string.Empty;

        if (texts.Length > 0)
        {
            speechText.text = texts[0];
        }

        // The collider that takes clicks is on only while a later text remains, so a single text
        // can't be advanced.
        collider.enabled = texts.Length > 1;

        currentTextIndex = 0;
    }

    public void Released()
    {
        if (canClick) NextText();
    }

    public void NextText()
    {
        StartCoroutine(nextText());
    }

    IEnumerator nextText()
    {
        Hide();
        currentTextIndex++;

        // Stepping past the last text leaves the bubble hidden with clicks off.
        if (currentTextIndex == texts.Length)
        {
            collider.enabled = false;
            yield break;
        }

        yield return Yielders.Get(.2f);

        speechText.text = texts[currentTextIndex];

        // Reaching the last text turns clicks off, so it stays on screen.
        if (currentTextIndex == texts.Length - 1)
        {
            collider.enabled = false;
        }

        Show();
    }

    public void Show()
    {
        if (texts.Length <= 0) return;

        LeanTween.scaleX(textParent, 1, .2f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { canClick = true; });
        LeanTween.scaleY(textParent, 1, .2f).setEase(LeanTweenType.easeInOutSine);
    }

    public void Hide()
    {
        canClick = false;

        LeanTween.scaleX(textParent, 0, .2f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.scaleY(textParent, 0, .2f).setEase(LeanTweenType.easeInOutSine);
    }
}
