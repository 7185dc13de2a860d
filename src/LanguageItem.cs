/*
 * Sets the localization language directly and reloads FirstSplash. The clicked flag makes repeat
 * taps do nothing until the scene reload.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageItem : MonoBehaviour
{
	public ClosePopup closePopup;
	bool clicked = false;
	public string Language = "English";

	public void Clicked ()
	{
		if (clicked)
			return;
		clicked = true;
		LocalizationManager.CurrentLanguage = Language;
		MetaGameManager.ShouldAutoStartPreTask = false;
		SceneManager.LoadScene ("FirstSplash");
	}
}
