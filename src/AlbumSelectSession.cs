/*
 * Animated popup offering two choices. SelectSession stores a description and two callbacks, and
 * ClickedCloud or ClickedMobile invokes the matching one if it is set. Enabling the object resets
 * and replays the open animation; Hide plays the closing one and deactivates the object when it
 * ends.
 */
using UnityEngine;
using TMPro;

public class AlbumSelectSession : MonoBehaviour
{

    public TextMeshPro descrTextObject;
    public GameObject content;
    public SpriteRenderer bg;

    private System.Action cloudCallback;
    private System.Action mobileCallback;

    private void OnEnable()
    {
        // Reset to hidden before Show so that every enable replays the open tween from zero.
        content.transform.localScale = Vector3.zero;
        bg.color = new Color(1, 1, 1, 0f);
        Show();
    }

    public void Show()
    {
        AudioHandler.Instance.PlayCenterMenuOpenSound();
        LeanTween.alpha(bg.gameObject, 1, 0.4f).setFrom(0).setEase(LeanTweenType.easeOutQuad);
        LeanTween.scale(content, new Vector3(1, 1, 1), 0.4f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
    }

    public void Hide()
    {
        AudioHandler.Instance.PlayCenterMenuCloseSound();
        LeanTween.alpha(bg.gameObject, 0, 0.1f).setFrom(1).setEase(LeanTweenType.easeOutQuad);
        LeanTween.scale(content, Vector3.zero, 0.4f).setFrom(new Vector3(1, 1, 1)).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            // Deactivating at the end means the next SetActive(true) runs OnEnable again.
            gameObject.SetActive(false);
        });
    }

    public void SelectSession(string descriptionText, System.Action cloudCallback, System.Action mobileCallback)
    {
        descrTextObject.text = descriptionText;
        // Callbacks are kept until replaced, and clicking a choice does not hide the popup.
        this.cloudCallback = cloudCallback;
        this.mobileCallback = mobileCallback;
    }

    public void ClickedCloud()
    {
        if (cloudCallback != null)
        {
            cloudCallback.Invoke();
        }
    }

    public void ClickedMobile()
    {
        if(mobileCallback != null)
        {
            mobileCallback.Invoke();
        }
    }

}
