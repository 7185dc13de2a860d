/*
 * Asks for the data and age consents before the splash screen continues. Both toggles start on.
 * ClickedOkey accepts only when both are on; otherwise it pulses a hand hint over each toggle that
 * is off. On acceptance the choice is saved as ACCEPTED_GDPR, the popup animates closed and is
 * destroyed, and SplashScript may proceed. SetTexts fills the wording and the link from a server
 * result.
 */
using TMPro;
using UnityEngine;

public class GDPRPopup : MonoBehaviour
{
    public SplashScript splashScript;
    public GameObject firstToggleOn;
    public GameObject firstToggleOff;

    public GameObject secondToggleOn;
    public GameObject secondToggleOff;

    public CanvasGroup firstHand;
    public CanvasGroup secondHand;

    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI ageText;
    public TextMeshProUGUI acceptText;
    public TextMeshProUGUI readMoreText;
    public TextMeshProUGUI playText;

    public string readMoreLink;

    private Coroutine firstRoutine;
    private Coroutine secondRoutine;

    private bool firstToggle = true;
    private bool secondToggle = true;

    /// <summary>
    /// Cleared after acceptance, so taps during the close animation do nothing.
    /// </summary>
    private bool canClick = true;

    /// <summary>
    /// The setter shows the matching on or off object, keeping the toggle's visuals in step with
    /// its value.
    /// </summary>
    public bool FirstToggle
    {
        get { return firstToggle; }
        set
        {
            firstToggle = value;
            firstToggleOn.SetActive(firstToggle);
            firstToggleOff.SetActive(!firstToggle);
        }     
    }
    public bool SecondToggle
    {
        get { return secondToggle; }
        set
        {
            secondToggle = value;
            secondToggleOn.SetActive(secondToggle);
            secondToggleOff.SetActive(!secondToggle);
        }
    }

    public void ToggleFirst()
    {
        FirstToggle = !firstToggle;
    }
    public void ToggleSecond()
    {
        SecondToggle = !secondToggle;
    }

    public void ClickedReadMore()
    {
        Application.OpenURL(readMoreLink);
    }

    public void ClickedOkey()
    {
        if (!canClick) return;
        if (!FirstToggle)
        {
            // A running hint is stopped first, so only one coroutine animates that hand.
            if(firstRoutine != null)
            {
                StopCoroutine(firstRoutine);
                firstRoutine = null;
            }
            firstRoutine = StartCoroutine(ShowHand(firstHand));
        }
        if (!SecondToggle)
        {
            if(secondRoutine != null)
            {
                StopCoroutine(secondRoutine);
                secondRoutine = null;
            }
            secondRoutine = StartCoroutine(ShowHand(secondHand));
        }

        if (FirstToggle && SecondToggle)
        {
            PlayerPrefs.SetInt("ACCEPTED_GDPR", 1);
            PlayerPrefs.Save();
            // The object is destroyed 0.25 seconds later, giving the close trigger time to play.
            Destroy(gameObject, 0.25f);
            GetComponent<Animator>().SetTrigger("TriggerClose");
            AudioHandler.Instance.PlayCenterMenuCloseSound();
            RaycastHandler.CAN_CLICK = true;
            splashScript.allowContinue = true;
            canClick = false;
        }
    }

    /// <summary>
    /// Plays once: it fades the hand in, pulses it to half scale and back, then fades it out, about
    /// 1.1 seconds in all.
    /// </summary>
    public System.Collections.IEnumerator ShowHand(CanvasGroup cg)
    {
        LeanTween.cancel(cg.gameObject);
        cg.gameObject.transform.localScale = Vector3.one;
        LeanTween.alphaCanvas(cg, 1f, 0.25f);
        yield return Yielders.Get(0.1f);
        LeanTween.scale(cg.gameObject, new Vector3(0.5f, 0.5f, 1), 0.5f).setLoopPingPong(1);
        yield return Yielders.Get(1f);
        LeanTween.alphaCanvas(cg, 0f, 0.1f);
    }

    public void SetTexts(UserDataTextResult udtr)
    {
        descriptionText.text = udtr.Text;
        ageText.text = udtr.AgePermissionText;
        acceptText.text = udtr.DataPermissionText;
        readMoreText.text = udtr.ReadMoreLinkText;
        playText.text = udtr.AcceptText;
        readMoreLink = udtr.ReadMoreLink;
    }
}
