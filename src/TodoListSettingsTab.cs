/*
 * Forwards the settings tab's buttons to PopupHandler, which opens the user info popup or the
 * language popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TodoListSettingsTab : MonoBehaviour {
    public void OpenGDPRPopup()
    {
        PopupHandler.Instance.ShowUserInfoPopup();
	}

    public void OpenLanguagePopup() {
		PopupHandler.Instance.ShowLanguagePopup();
    }

	public CanvasGroup optionsCG;
}
