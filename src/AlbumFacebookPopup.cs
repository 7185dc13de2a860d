/*
 * Runs the Facebook connect popup: enabling it fades in the backdrop and pops in the content, and
 * Skip or a finished connection plays the close animation, which deactivates the object. Connect
 * asks WordMemoriesBackend to connect, and when the result is SelectSession, showSelectSession
 * offers a choice and reconnects with the chosen type. Reconnecting as Server reloads the
 * FirstSplash scene. Reconnecting as Device, or a plain success, copies coins and score into
 * GameHandler when results come back and refreshes friends' progress through AlbumHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbumFacebookPopup : MonoBehaviour
{
    public AlbumHandler handler;
    public AlbumSelectSession selectSession;
    public GameObject content;
    public SpriteRenderer bg;

    void OnEnable()
    {
        // Resetting scale and alpha here makes every enable start the tweens from hidden.
        content.transform.localScale = Vector3.zero;
        bg.color = new Color(1, 1, 1, 0);
        Show();
    }

    public void Show()
    {
        AudioHandler.Instance.PlayCenterMenuOpenSound();

        LeanTween.alpha(bg.gameObject, 1f, 0.4f).setFrom(0).setEase(LeanTweenType.easeInOutSine);
        LeanTween.scale(content, new Vector3(1, 1, 1), 0.4f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
    }

    public void Hide()
    {
        AudioHandler.Instance.PlayCenterMenuCloseSound();

        LeanTween.alpha(bg.gameObject, 0f, 0.1f).setFrom(1).setEase(LeanTweenType.easeInOutSine);
        // Only the scale tween's completion deactivates the object; the 0.1-second alpha fade ends
        // well before it.
        LeanTween.scale(content, Vector3.zero, 0.4f).setFrom(new Vector3(1, 1, 1)).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void Skip()
    {
        Hide();
    }

    public void Connect()
    {
        // A result other than SelectSession, Success or Fail leaves the popup open.
        WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) => {
            if (fbConnectResult == FbConnectResult.SelectSession)
            {
                StartCoroutine(showSelectSession(ssr));
            }
            else if (fbConnectResult == FbConnectResult.Success)
            {
                // Coins and score are copied only when the backend returned session results.
                if(ssr != null)
                {
                    GameHandler.Instance.Coins = ssr.Coins;
                    GameHandler.Instance.Score = ssr.Score;
                }
                handler.GetFriendsProgress();
                Hide();
            }
            else if (fbConnectResult == FbConnectResult.Fail)
            {
                Hide();
            }
        }, FbConnectType.Unknown);
    }

    IEnumerator showSelectSession(ServerSessionResults ssr0)
    {
        // Waits one frame before activating the select-session popup.
        yield return null;

        selectSession.gameObject.SetActive(true);

        // Joins the GameHandler.Get texts for the four keys with the server's last change time
        // converted to local time and its coin count, one item per line after a blank line.
        string extraInfo = GameHandler.Get("FacebookDesc") + "\n\n" +
                           GameHandler.Get("FacebookCloud") + "\n" +
                           GameHandler.Get("FacebookLastPlayed") + " " + ssr0.LastChange.ToLocalTime() + "\n" +
                           GameHandler.Get("FacebookCoinsAmount") + " " + ssr0.Coins + "";

        selectSession.SelectSession(extraInfo, () =>
        {
            WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
            {
                if (fbConnectResult == FbConnectResult.Success)
                {
                    // Auto-start of the pre-task is turned off before the scene reloads.
                    MetaGameManager.ShouldAutoStartPreTask = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("FirstSplash");
                }
                else if (fbConnectResult == FbConnectResult.Fail)
                {
                    // A failed Server reconnect closes only the select-session popup, leaving this
                    // popup shown.
                    selectSession.Hide();
                }
            }, FbConnectType.Server);
        }, () =>
        {
            WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) => {
                if (fbConnectResult == FbConnectResult.Success)
                {
                    handler.GetFriendsProgress();
                    if (ssr != null)
                    {
                        GameHandler.Instance.Coins = ssr.Coins;
                        GameHandler.Instance.Score = ssr.Score;
                    }
                    selectSession.Hide();
                    Hide();
                }
                else if (fbConnectResult == FbConnectResult.Fail)
                {
                    selectSession.Hide();
                    Hide();
                }
            }, FbConnectType.Device);
        });
    }
}
