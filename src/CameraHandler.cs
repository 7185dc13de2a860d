using UnityEngine;

/// <summary>
/// The scene's cameras: the one that shows the game world and the one that draws the UI.
/// </summary>
public class CameraHandler : MonoBehaviour
{
    public static CameraHandler Instance;

    public Camera GameCamera;
    public Camera UICamera;

    void Awake()
    {
        Instance = this;
        if (GameCamera == null)
        {
            GameCamera = Camera.main;
        }
        if (UICamera == null)
        {
            UICamera = GameCamera;
        }
    }
}
