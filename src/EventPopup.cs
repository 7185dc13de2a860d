/*
 * Popup actions for the loading flow. Play resumes loading through HouseHandler, then closes this
 * popup through its ClosePopup component. Abort cancels the loading animation.
 */
using UnityEngine;
using TMPro;


public class EventPopup : MonoBehaviour
{
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI DescriptionText;

    public TextMeshProUGUI barText;
    public float maxWidth;

    private int TargetAmount = 10;
    private int CurrentAmount;

    public void Initialized()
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
        if (LoadingHandler.instance != null)
        {
            // Hide runs in the cancel callback, so the loading screen stays up until the cancel
            // animation ends.
            LoadingHandler.instance.CancelAnimation(() =>
            {
                LoadingHandler.instance.Hide();
            });
        }

    }
}
