/*
 * Forwards LoadMain to the linked SplashScript's Begin.
 */
using UnityEngine;

public class FirstSplashScript : MonoBehaviour
{
    public SplashScript splashScreen;

    public void LoadMain()
    {
        splashScreen.Begin();
    }
}
