/*
 * Restarts the app flow by loading the FirstSplash scene when the button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashInternetPopup : MonoBehaviour
{
    public void PressedRestart()
    {
        SceneManager.LoadScene ("FirstSplash");
    }
}
