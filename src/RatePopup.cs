using UnityEngine;

/// <summary>
/// The rate popup a task chain's ShowRatePopup opens: rate sends the player to the store, later
/// just closes.
/// </summary>
public class RatePopup : MonoBehaviour
{
    public void ClickedRate()
    {
        WordMemoriesBackend.RateApp();
        GetComponent<ClosePopup>().Close();
    }

    public void ClickedLater()
    {
        GetComponent<ClosePopup>().Close();
    }
}
