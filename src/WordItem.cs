using TMPro;
using UnityEngine;

/// <summary>
/// One row of the word pick list, numbered by its index.
/// </summary>
public class WordItem : MonoBehaviour
{
    public int index;
    public TextMeshProUGUI indexText;

    public void SetIndex(int index)
    {
        this.index = index;
        if (indexText != null)
        {
            indexText.text = (index + 1) + ".";
        }
    }
}
