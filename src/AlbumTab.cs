/*
 * One tab in a group of album tabs. Pressed shrinks the tab, and LateUpdate restores its size on
 * any mouse release. Released activates this tab, deactivates the others and asks the album
 * handler to switch to this tab's page. The Active setter moves and tints the tab between its
 * raised and lowered looks.
 */
using UnityEngine;

public class AlbumTab : MonoBehaviour
{
    public AlbumHandler albumHandler;
    public GameObject tabPage;

    // Sprites
    public SpriteRenderer bg, darkBg, icon;
    public AlbumTab[] otherTabs;

    // Properties
    private bool active;
    public bool startActive;
    public bool requireFacebook;
    /// <summary>
    /// Set by Pressed so that Released only acts on a tap that started on this tab.
    /// </summary>
    private bool pressed = false;

    private bool isLoggedIn = true;

    // Start is called before the first frame update
    void Start()
    {
        Active = startActive;
    }

    public void CheckFBRequirement()
    {
        // Only tabs marked requireFacebook swap to the dark background when not logged in.
        if (requireFacebook)
        {
            isLoggedIn = Facebook.Unity.FB.IsLoggedIn;
            bg.enabled = isLoggedIn;
            darkBg.enabled = !isLoggedIn;
        }
    }

    public void Pressed()
    {
        pressed = true;
        LeanTween.scale(gameObject, new Vector3(0.95f, 0.95f, 0.95f), 0.1f).setEase(LeanTweenType.easeOutQuad);
    }

    void LateUpdate()
    {
        if (pressed && Input.GetMouseButtonUp(0))
        {
            pressed = false;
            LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad);
        }
    }

    public void Released()
    {
        if (!pressed)
        {
            return;
        }

        // Tapping the tab that is already active does nothing.
        if (Active)
        {
            return;
        }
        
        // Unactivate other tabs
        foreach (AlbumTab tab in otherTabs)
        {
            tab.Active = false;
        }

        // Activate this
        Active = true;
        albumHandler.SwitchToPage(tabPage, 5, false);
    }

    public bool Active
    {
        set
        {
            active = value;

            // Move
            Vector3 pos = transform.localPosition;
            // Active tabs sit at y 0 with a white tint; inactive ones drop by 0.099 and take brown
            // and grey tints. The move tween runs even when the value does not change.
            if (value)
            {
                pos.y = 0;
                bg.color = new Color(1, 1, 1, 1f);
                icon.color = new Color(1, 1, 1, 1f);
            }
            else
            {
                pos.y = -0.099f;
                bg.color = new Color(161f / 255f, 137f / 255f, 112f / 255f, 1f);
                icon.color = new Color(162 / 255f, 162 / 255f, 162 / 255f);
            }

            LeanTween.moveLocal(gameObject, pos, 0.1f).setEase(LeanTweenType.easeOutQuad);

        }
        get
        {
            return active;
        }
    }
}
