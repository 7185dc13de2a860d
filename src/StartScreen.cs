/*
 * Gates entry to the game after the splash. The screen shows only when
 * SplashScript.ComingFromSplash is set; otherwise onboarding starts and the screen destroys itself
 * at once. Play starts onboarding and fades the screen out before destroying it. Connect runs the
 * backend Facebook login, and if it asks which save to keep, a popup offers cloud or device and
 * the choice goes back through a second connect. The server choice wipes local progress and
 * reloads FirstSplash, while the device choice refreshes currencies and continues like Play.
 */
using UnityEngine;
using System.Collections;

public class StartScreen : MonoBehaviour
{
    public CanvasGroup cg;

    public GameObject PlayButton;
    public GameObject ConnectButton;

    void Awake()
    {
        if (!SplashScript.ComingFromSplash)
        {
            MetaGameManager.instance.StartOnboarding();
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
            Destroy(gameObject);
            return;
        }
        // The start screen shows once after the splash; the house's later loads go straight in.
        SplashScript.ComingFromSplash = false;
        
        if (PlayerPrefs.GetInt("FBConnected", 0) == 1)
            ConnectButton.SetActive(false);
    }

    public void PressedPlay()
    {
        Jallano.TrackEvent("pressed_play", false, false);

        // Blocks further presses while the fade runs; the screen is destroyed at its end.
        cg.interactable = false;
        FadeOut();
    }

    public void PressedConnect()
    {
        Jallano.TrackEvent("pressed_facebook", false, false);

        // Stays non-interactable until the connect callback; only a Fail result turns it back on.
        cg.interactable = false;
        ConnectToFacebook();
    }

    void FadeOut()
    {
        MetaGameManager.instance.StartOnboarding();
        LeanTween.alphaCanvas(cg, 0, 0.45f).setOnComplete(delegate
        {
            cg.blocksRaycasts = false;
            Destroy(gameObject);
        });
    }

    void ConnectToFacebook()
    {
        WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
        {
            if (fbConnectResult == FbConnectResult.SelectSession)
            {
                StartCoroutine(showSelectSession(ssr));
                // Fades and stops catching clicks but is not destroyed here, since the popup's
                // callbacks start coroutines on this component.
                LeanTween.alphaCanvas(cg, 0, 0.45f);
                cg.blocksRaycasts = false;
            }
            else if (fbConnectResult == FbConnectResult.Success)
            {
                StartCoroutine(UpdateCurrencies());
                FadeOut();
            }
            else if (fbConnectResult == FbConnectResult.Fail)
                cg.interactable = true;

        }, FbConnectType.Unknown);
    }

    IEnumerator showSelectSession(ServerSessionResults ssr0)
    {
        yield return null;
        // The first button callback picks the server (cloud) save and the second the device save,
        // matching the two labels passed last.
        PopupHandler.Instance.ShowCommonPopup(MetaGameManager.GetI2Term("FacebookTitle"),
        MetaGameManager.GetI2Term("FacebookDesc") + "\n\n" +
         MetaGameManager.GetI2Term("FacebookCloud") + "\n" + MetaGameManager.GetI2Term("FacebookLastPlayed") + " " + ssr0.LastChange.ToLocalTime() + "\n" + MetaGameManager.GetI2Term("FacebookCoinsAmount") + " " + ssr0.Coins

        , null, () =>
        {
            StartCoroutine(selectedSession(FbConnectType.Server));
        }, () =>
        {
            StartCoroutine(selectedSession(FbConnectType.Device));
        }, MetaGameManager.GetI2Term("FacebookCloud"), MetaGameManager.GetI2Term("FacebookMobile"));
    }

    IEnumerator selectedSession(FbConnectType type)
    {
        yield return null;
        WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
        {
            if (fbConnectResult == FbConnectResult.Success)
            {
                if (type == FbConnectType.Server)
                {
                    //Server updated now restart app
                    PlayerPrefs.SetInt("ONBOARDING_STEP", -1);
                    // Local progress and the pre-task auto start are cleared before the reload, so
                    // nothing from the device session carries into the restarted app.
                    BasePuzzleHandler.ClearAllProgress();
                    MetaGameManager.ShouldAutoStartPreTask = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("FirstSplash");
                }
                else
                {
                    StartCoroutine(UpdateCurrencies());
                    PopupHandler.Instance.HideCommonPopup();
                    FadeOut();
                }
            }

            else if (fbConnectResult == FbConnectResult.Fail)
            {
                // Unlike the first connect, a failure here does not re-enable the buttons; it
                // closes the popup and carries on as if Play was pressed.
                PopupHandler.Instance.HideCommonPopup();
                FadeOut();
            }
        }, type);
    }

    IEnumerator UpdateCurrencies()
    {

        yield return MetaGameManager.instance.InitiateMetaGameCurrency();
    }

}
