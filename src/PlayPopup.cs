/*
 * Popup actions for the loading flow. Play resumes loading through HouseHandler and closes this
 * popup. Abort hides the loading screen after its cancel animation finishes.
 */
using UnityEngine;
using TMPro;


public class PlayPopup : MonoBehaviour
{
    private void Awake()
    {
        
    }
	public void PressedPlay()
    {

        HouseHandler.instance.ContinueLoadingGame();

        GetComponent<ClosePopup>().Close();
        GetComponent<ClosePopup>().PlayCenterMenuClosed();
    }

    public void AbortLoading()
    {
        if (LoadingHandler.instance != null) {
            LoadingHandler.instance.CancelAnimation(() => {
                LoadingHandler.instance.Hide();
            });
        }

    }
}
