/*
 * Fills one news list entry with a date, headline, body and icon, and sizes it by whether the
 * entry has a link. It reports a computed height to the caller through a callback before the icon
 * has loaded. A coroutine then loads the icon, either from a bundled resource or from a URL
 * through WwwManager, and fades it in.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System;

public class NewsItem : MonoBehaviour {
    public Image Icon;
    public TextMeshProUGUI Date;
    public TextMeshProUGUI Header;
    public TextMeshProUGUI Text;
    public CanvasGroup LoadingIcon;
    public GameObject ReadMoreButton;
    public string linkURL;
    private float textHeight;

    public void SetProperties(string urlIcon, string url, DateTime date, string headerText, string text, Action<float> loadedCallback) {
        if(string.IsNullOrEmpty(url)){
            ReadMoreButton.SetActive (false);
            Vector2 sizeDelta = GetComponent<RectTransform> ().sizeDelta;
            sizeDelta.y = 267.9f;
            GetComponent<RectTransform> ().sizeDelta = sizeDelta;
        } else {
            Vector2 sizeDelta = GetComponent<RectTransform> ().sizeDelta;
            sizeDelta.y = 358.3f;
            GetComponent<RectTransform> ().sizeDelta = sizeDelta;
            linkURL = url;
        }

        // The date has no zero padding, so day 5 of month 3 shows as 5/3/ and then the year.
        Date.text = date.Day+"/"+date.Month+"/"+date.Year;
        Header.text = headerText;
        Text.text = text;
        Text.ForceMeshUpdate ();

        // ForceMeshUpdate just above makes the bounds reflect the new text. The height adds 130
        // without a link or 275 with one, so 400 of text with a link gives 675.
        textHeight = Text.bounds.size.y + (string.IsNullOrEmpty (url) ? 130 : 275);

        LeanTween.alphaCanvas (GetComponent<CanvasGroup> (), 1, 1);

        // The callback runs synchronously, before the icon coroutine starts, so the caller gets
        // the height without waiting for the image.
        loadedCallback (textHeight);

        StartCoroutine (loadImage (urlIcon));
    }

    public void OpenUrl() {
        Application.OpenURL (linkURL);
    }

    IEnumerator loadImage(string url) {
        if(string.IsNullOrEmpty(url)) {
            Icon.sprite = Resources.Load<Sprite>("Sprites/NewsIcon_Default");
        } else {
			yield return WwwManager.Instance.GetSpriteFromURL(url, (Sprite sprite) => {
                Icon.sprite = sprite;
            });
        }
        LeanTween.alphaCanvas (Icon.GetComponent<CanvasGroup> (), 1, 1);
    }
}
