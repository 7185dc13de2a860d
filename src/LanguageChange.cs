/*
 * Changes the game language when the chosen one differs from the current one. It shows a loading
 * popup, clears progress, resets the room popup and applies the language, then sends localeID to
 * the backend. The callback ignores the success flag, re-enables clicks, turns off pre-task
 * auto-start and reloads FirstSplash.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageChange : MonoBehaviour
{
	public string language;
    public int localeID = 1;

	public void preChangeLanguage ()
	{
		GameHandler.Instance.changeToLanguage = this.language;
		if (GameHandler.Instance.changeToLanguage != LocalizationManager.CurrentLanguage) {
			PopupHandler.Instance.ShowLoadingPopup (false, true, true);
			GameHandler.Instance.ClearProgress ();
			RoomPopup.Instance.Reset ();
            GameHandler.Instance.changeLanguage();
            WordMemoriesBackend.SetLocale(localeID, (bool success) => {
				RaycastHandler.CAN_CLICK = true;
				MetaGameManager.ShouldAutoStartPreTask = false;
				SceneManager.LoadScene ("FirstSplash");
			});

		}

	}
}
