/*
 * Links the player to Facebook through WordMemoriesBackend, allowing one tap per popup. A success
 * or a failure closes the popup, and a success also takes coins and score from the returned
 * session when there is one. When the backend asks for a session choice, a common popup offers the
 * cloud session or the one on this device. Each answer reconnects with a fixed connect type, and
 * this popup closes as soon as the choice is offered.
 */
using UnityEngine;

public class FacebookPopup : MonoBehaviour
{
    /// <summary>
    /// Blocks a second connect request. It is never reset, so the button works once per popup
    /// instance.
    /// </summary>
    private bool clicked;

    public void Clicked()
    {
        if (clicked) return;
        clicked = true;
        WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
        {
            // The choice popup is built from a coroutine, not inside this callback.
            if (fbConnectResult == FbConnectResult.SelectSession)
            {
                StartCoroutine(showSelectSession(ssr));
                return;
            }

            // Any other result value leaves the popup open.
            if (fbConnectResult == FbConnectResult.Success)
            {
                if (ssr != null)
                {
                    GameHandler.Instance.Coins = ssr.Coins;
                    GameHandler.Instance.Score = ssr.Score;
                }
                GetComponent<ClosePopup>().PlayCenterMenuClosed();
                GetComponent<ClosePopup>().Close();
            }
            else if (fbConnectResult == FbConnectResult.Fail)
            {
                GetComponent<ClosePopup>().PlayCenterMenuClosed();
                GetComponent<ClosePopup>().Close();
            }
        }, FbConnectType.Unknown);
    }

    private System.Collections.IEnumerator showSelectSession(ServerSessionResults ssr0)
    {
        // Waits one frame before building the choice popup.
        yield return null;
        
        // The message shows when the cloud session last changed, in local time, and its coin
        // count.
        PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("FacebookTitle"),
                                              GameHandler.Get("FacebookDesc") + "\n\n" +
                                              GameHandler.Get("FacebookCloud") + "\n" +
                                              GameHandler.Get("FacebookLastPlayed") + " " + ssr0.LastChange.ToLocalTime() + "\n" +
                                              GameHandler.Get("FacebookCoinsAmount") + " " + ssr0.Coins + "",
                                              null,
                                              () =>
                                              {
                                                  // Choosing the server session resets onboarding,
                                                  // turns off the pre-task autostart and reloads
                                                  // FirstSplash, so the game starts over with that
                                                  // session.
                                                  WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
                                                  {
                                                      if (fbConnectResult == FbConnectResult.Success)
                                                      {
                                                          RaycastHandler.CAN_CLICK = true;
                                                          PlayerPrefs.SetInt("ONBOARDING_STEP", -1);
                                                          MetaGameManager.ShouldAutoStartPreTask = false;
                                                          UnityEngine.SceneManagement.SceneManager.LoadScene("FirstSplash");
                                                      }
                                                      else if (fbConnectResult == FbConnectResult.Fail)
                                                      {
                                                          RaycastHandler.CAN_CLICK = true;
                                                          PopupHandler.Instance.HideCommonPopup();
                                                      }
                                                  }, FbConnectType.Server);
                                              },
                                              () =>
                                              {
                                                  // Choosing the device session carries on playing,
                                                  // though coins and score are still copied from a
                                                  // returned session.
                                                  WordMemoriesBackend.ConnectToFacebook((fbConnectResult, ssr) =>
                                                  {
                                                      if (fbConnectResult == FbConnectResult.Success)
                                                      {
                                                          RaycastHandler.CAN_CLICK = true;
                                                          if (ssr != null)
                                                          {
                                                              GameHandler.Instance.Coins = ssr.Coins;
                                                              GameHandler.Instance.Score = ssr.Score;
                                                          }
                                                          PopupHandler.Instance.HideCommonPopup();
                                                      }
                                                      else if (fbConnectResult == FbConnectResult.Fail)
                                                      {
                                                          RaycastHandler.CAN_CLICK = true;
                                                          PopupHandler.Instance.HideCommonPopup();
                                                      }
                                                  }, FbConnectType.Device);
                                              },
                                              GameHandler.Get("FacebookCloud"),
                                              GameHandler.Get("FacebookMobile"));
        // The choice popup stays open while this popup closes, and the callbacks above handle the
        // answer.
        RaycastHandler.CAN_CLICK = true;
        GetComponent<ClosePopup>().PlayCenterMenuClosed();
        GetComponent<ClosePopup>().Close();
    }
}
