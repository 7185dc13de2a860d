/*
 * Runs a popup whose buttons ask the backend either to send the user's data info or to remove that
 * data, each behind a confirmation dialog. A confirmed action hides the dialog and shows a loading
 * popup while the backend call runs. When the call returns, the loading popup is hidden and the
 * result is reported in another common popup, shown 0.3 seconds later through Invoke. A successful
 * removal logs out, wipes all PlayerPrefs and loads the FirstSplash scene; the other outcomes end
 * by closing this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserInfoPopup : MonoBehaviour
{
    /// <summary>
    /// Shared guard for both action buttons. The first press of either one clears it, so any later
    /// press on this instance returns at once.
    /// </summary>
    private bool                    canClick            = true;

    public void ClickedViewButton()
    {
        if (!canClick) return;
        else canClick = false;

        // A missing FBConnected key reads as 0, so a user who never stored the flag gets the
        // not-connected message instead of the confirmation.
        if (PlayerPrefs.GetInt("FBConnected", 0) == 0)
            PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRequestNotFB"),
            () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, null, null, "Yes", "No");
        else
        {
            PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRequestAYS"), null,
                () =>
                {
                    PopupHandler.Instance.HideCommonPopup();
                    PopupHandler.Instance.ShowLoadingPopup(false, false, true);
                    WordMemoriesBackend.RequestDataInfo((success) =>
                    {
                        // The loading popup is hidden before a result message is chosen, so it is
                        // down on both the success and failure paths.
                        PopupHandler.Instance.HideLoadingPopup();
                        if (success)
                            RequestSent();
                        else
                            Invoke("ShowRequestErrorMsg", 0.3f);
                    });
                },
                () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, GameHandler.Get("UserInfoRequestYes"), GameHandler.Get("UserInfoRequestNo"));
        }           
    }

    public void ClickedRemoveButton()
    {
        if (!canClick) return;
        else canClick = false;

        PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRemoveAYS"), null,
            () => {
                PopupHandler.Instance.HideCommonPopup();
                PopupHandler.Instance.ShowLoadingPopup(false, false, true);
                WordMemoriesBackend.RequestDataRemoval((success) =>
                {
                    PopupHandler.Instance.HideLoadingPopup();

                    if (success)
                    {
                        WordMemoriesBackend.CompleteLogout();

                        // Save follows DeleteAll so the cleared preferences are written out before
                        // the scene changes.
                        PlayerPrefs.DeleteAll();
                        PlayerPrefs.Save();
                        SceneManager.LoadScene("FirstSplash");
                    }
                    else
                    {
                        // The error popup is only scheduled here, 0.3 seconds ahead, so the
                        // HideCommonPopup call below runs before it appears.
                        FailedToRemoveInfo();
                        PopupHandler.Instance.HideCommonPopup();
                    }
                });
            }, 
            () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, GameHandler.Get("UserInfoRemoveYes"), GameHandler.Get("UserInfoRemoveNo"));
    }

    public void ClickedReadMore()
    {
        Application.OpenURL("http://www.gamestudio.example/user-data");
    }

    public void Close()
    {
        GetComponent<ClosePopup>().Close();
        GetComponent<ClosePopup>().PlayCenterMenuClosed();
    }

    private void RequestSent()
    {
        // Invoke calls DelayedShowRequestSent by name after 0.3 seconds, so that method's name
        // must stay in step with this string.
        Invoke("DelayedShowRequestSent", 0.3f);
    }
    private void DelayedShowRequestSent()
    {
        PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRequestSentCase"),
            () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, null, null, "Yes", "No");
    }

    private void ShowRequestErrorMsg()
    {
        PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRequestFailed"),
            () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, null, null, "Yes", "No");
    }

    private void FailedToRemoveInfo()
    {
        // ShowErrorMsg is also called by name, and the same rule applies to it.
        Invoke("ShowErrorMsg", 0.3f);
    }
    private void ShowErrorMsg()
    {
        PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("UserInfoTitle"), GameHandler.Get("UserInfoRemoveFailed"),
            () => { PopupHandler.Instance.HideCommonPopup(); Close(); }, null, null, "Yes", "No");
    }
}
