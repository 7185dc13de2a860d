/*
 * Fills this object's TextMeshPro label with the backend support string whenever it is enabled.
 */
using UnityEngine;
using WordMemories;

public class SettingsUserText : MonoBehaviour 
{
    void OnEnable()
    {
        GetComponent<TMPro.TextMeshProUGUI>().text = string.Empty + WordMemoriesBackend.SettingsSupportString;
    }
}
