/*
 * Drives a two-icon settings switch for sound effects, music, chest push notifications or the
 * Facebook link, chosen by the inspector flags. OnEnable reads the current state from
 * AudioHandler, PushManager or the FBConnected PlayerPrefs key and shows the matching icon, and
 * ToggleHandlePos flips that state along with the icon. The Facebook path is asynchronous: the
 * backend callback may ask the player to pick between the cloud and device session in a popup, and
 * the chosen type is sent back through a second connect call.
 */
using UnityEngine;
using System.Collections;
using WordMemories;

public class SettingsToggle : MonoBehaviour
{
    public GameObject iconOn;
    public GameObject iconOff;

    /// <summary>
    /// Each flag enables its own branch in OnEnable and ToggleHandlePos. If several are set, every
    /// branch runs in order and the last one decides the icon. With none set, the component does
    /// nothing.
    /// </summary>
    public bool soundButton;
    public bool musicButton;
    public bool pushButton;
    public bool facebookButton;

    void OnEnable()
    {
        if (soundButton)
        {
            // A volume below -79 counts as off, so the -80 written by ToggleHandlePos shows the
            // off icon, while the 0 or -5 it writes when switching on shows the on icon.
            if (AudioHandler.Instance.EffectsVolume < -79)
                SetIconOff();
            else
                SetIconOn();
        }

        if (musicButton)
        {
            if (AudioHandler.Instance.MusicVolume < -79)
                SetIconOff();
            else
                SetIconOn();
        }

        if (pushButton)
        {
			// This toggle reads and writes only the Chests push type.
			bool status = PushManager.GetPushSetting(PushTypes.Chests);

            if (!status)
                SetIconOff();
            else
                SetIconOn();
        }
        if (facebookButton)
        {
            // This component only reads FBConnected, so the icon reflects whatever value other
            // code has stored; a missing key defaults to 0 and shows off.
            if (PlayerPrefs.GetInt("FBConnected", 0) == 0)
                SetIconOff();
            else
                SetIconOn();
        }
    }

    public void ToggleHandlePos()
    {
        if (soundButton)
        {
            if (AudioHandler.Instance.EffectsVolume < -79)
            {
                // Effects come back at 0 but music comes back at -5, so the two restore levels
                // differ.
                AudioHandler.Instance.EffectsVolume = 0;
                SetIconOn();
            }
            else
            {
                AudioHandler.Instance.EffectsVolume = -80;
                SetIconOff();
            }
        }

        if (musicButton)
        {
            if (AudioHandler.Instance.MusicVolume < -79)
            {
                AudioHandler.Instance.MusicVolume = -5;
                SetIconOn();
            }
            else
            {
                AudioHandler.Instance.MusicVolume = -80;
                SetIconOff();
            }
        }
        if (pushButton)
        {
	        bool status = PushManager.GetPushSetting(PushTypes.Chests);

            if (status)
            {
				PushManager.SetPushSetting(PushTypes.Chests, false);
                SetIconOff();
            }
            else
            {
				PushManager.SetPushSetting(PushTypes.Chests, true);
                SetIconOn();
            }
        }

        if (facebookButton)
        {
            // Unlike the other branches, the icon is not changed here; it waits for the backend
            // callback inside ConnectToFacebook or DisconnectFromFacebook.
            if (PlayerPrefs.GetInt("FBConnected", 0) == 0)
                ConnectToFacebook();
            else
                DisconnectFromFacebook();
        }
    }

    private void SetIconOn()
    {
        iconOn.SetActive(true);
        iconOff.SetActive(false);
    }

    private void SetIconOff()
    {
        iconOn.SetActive(false);
        iconOff.SetActive(true);
    }

    private void ConnectToFacebook()
    {
        // The first connect passes FbConnectType.Unknown. A SelectSession result defers to the
        // popup, and a result other than the three handled leaves the icon as it is.
        WordMemoriesBackend.ConnectToFacebook((FbConnectResult fbConnectResult, ServerSessionResults ssr) =>
        {
            if (fbConnectResult == FbConnectResult.SelectSession)
            {
                StartCoroutine(showSelectSession(ssr));
            }
            else if (fbConnectResult == FbConnectResult.Success)
            {
                StartCoroutine(UpdateCurrencies());
                SetIconOn();
            }
            else if (fbConnectResult == FbConnectResult.Fail)
            {
                SetIconOff();
            }

        }, FbConnectType.Unknown);
    }

    private void DisconnectFromFacebook()
    {
        WordMemoriesBackend.DisconnectFromFacebook((bool success) =>
        {
            if (success)
            {
                SetIconOff();
            }
            else
            {
                SetIconOn();
            }
        });
    }

    /// <summary>
    /// Builds the choice text from localized terms plus the server session's last-change time
    /// converted to local time and its coin count; a session with 500 coins, for example, adds a
    /// line ending in 500. The two callbacks reconnect with Server or Device type respectively.
    /// </summary>
    private System.Collections.IEnumerator showSelectSession(ServerSessionResults ssr)
    {
        yield return null;

        PopupHandler.Instance.ShowCommonPopup(MetaGameManager.GetI2Term("FacebookTitle"), MetaGameManager.GetI2Term("FacebookDesc") + "\n\n" + MetaGameManager.GetI2Term("FacebookCloud") +
																			"\n" + MetaGameManager.GetI2Term("FacebookLastPlayed") + " " + ssr.LastChange.ToLocalTime().ToString() +
																			"\n" + MetaGameManager.GetI2Term("FacebookCoinsAmount") + " " + ssr.Coins.ToString() + string.Empty,
                                            null,
                                                () => 
                                                    StartCoroutine(selectedSession(FbConnectType.Server)),
                                                () =>
                                                    StartCoroutine(selectedSession(FbConnectType.Device)),
																MetaGameManager.GetI2Term("FacebookCloud"),
																MetaGameManager.GetI2Term("FacebookMobile"));
    }

    /// <summary>
    /// Repeats the connect with the chosen type. Server resets the onboarding step to -1, clears
    /// all puzzle progress, turns off the automatic pre-task start and reloads the FirstSplash
    /// scene. Device keeps local progress, refreshes currencies and closes the popup.
    /// </summary>
    private System.Collections.IEnumerator selectedSession(FbConnectType type)
    {
        yield return null;
        WordMemoriesBackend.ConnectToFacebook((FbConnectResult fbConnectResult, ServerSessionResults ssr) =>
        {
            if (fbConnectResult == FbConnectResult.Success)
            {
                SetIconOn();
                if (type == FbConnectType.Server)
                {
                    PlayerPrefs.SetInt("ONBOARDING_STEP", -1);
                    BasePuzzleHandler.ClearAllProgress();
                    MetaGameManager.ShouldAutoStartPreTask = false;
                    UnityEngine.SceneManagement.SceneManager.LoadScene("FirstSplash");
                }
                else
                {
                    StartCoroutine(UpdateCurrencies());
                    PopupHandler.Instance.HideCommonPopup();
                }
            }
            else if (fbConnectResult == FbConnectResult.Fail)
            {
                SetIconOff();
                PopupHandler.Instance.HideCommonPopup();
            }
        }, type);
    }

    /// <summary>
    /// Wraps the currency refresh in a coroutine so the backend callbacks can start it with
    /// StartCoroutine.
    /// </summary>
    private System.Collections.IEnumerator UpdateCurrencies()
    {
        yield return MetaGameManager.instance.InitiateMetaGameCurrency();
    }
}
