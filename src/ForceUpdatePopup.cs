/*
 * Opens the store page at StoreUrl on each tap unless UpdateButtonClicked is set.
 */
using UnityEngine;

public class ForceUpdatePopup : MonoBehaviour
{

    public string StoreUrl;

    public bool UpdateButtonClicked = false;

    public void UpdateClicked()
    {
        if (!UpdateButtonClicked)
        {
            Application.OpenURL(StoreUrl);
        }
    }
}
