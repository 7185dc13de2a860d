/*
 * When pressed, the button dims and locks itself, every PlayerPrefs key is erased and saved, and
 * FirstSplash reloads, so the game starts over from cleared local progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ToBeContinuedPopup : MonoBehaviour
{
    public CanvasGroup buttonCG;

    public void PressedButton()
    {
        buttonCG.alpha = 0.5f;
        buttonCG.interactable = false;
        PlayerPrefs.DeleteAll ();
        PlayerPrefs.Save ();
        SceneManager.LoadScene ("FirstSplash");
    }
}
