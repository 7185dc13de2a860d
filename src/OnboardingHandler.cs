using UnityEngine;

/// <summary>
/// Holds the room collection's scripted sequences while Emma speaks: emmaWait is raised when her
/// speech popup opens and drops once the player has closed it.
/// </summary>
public class OnboardingHandler : MonoBehaviour
{
    public static OnboardingHandler Instance;

    public bool emmaWait;

    void Awake()
    {
        Instance = this;
    }

    public void ToggleEmmaWait(bool wait)
    {
        emmaWait = wait;
    }

    /// <summary>
    /// The wait ends when Emma's speech popup is no longer shown.
    /// </summary>
    void Update()
    {
        if (!emmaWait)
        {
            return;
        }
        GameObject popup = PopupHandler.Instance != null ? PopupHandler.Instance.EmmaPopup : null;
        if (popup == null || !popup.activeInHierarchy)
        {
            emmaWait = false;
        }
    }
}
