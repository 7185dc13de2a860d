using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress through the cameras: the camera a score has unlocked, and the marker the
/// picture's camera moves with.
/// </summary>
public class ProgressHandler : MonoBehaviour
{
    public static ProgressHandler Instance;

    public Transform position;

    /// <summary>
    /// Ordered by cameraScore, lowest first.
    /// </summary>
    public List<CameraItem> cameras = new List<CameraItem>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The camera of the player's score (the stars ever earned).
    /// </summary>
    public CameraItem GetActiveCamera()
    {
        long score = MetaGameCurrency.instance != null ? MetaGameCurrency.instance.TotalStars : 0;
        return GetCamera(score);
    }

    /// <summary>
    /// The best camera the score reaches; the first one below every threshold.
    /// </summary>
    public CameraItem GetCamera(long cameraScore)
    {
        if (cameras.Count == 0)
        {
            return new CameraItem();
        }
        CameraItem found = cameras[0];
        foreach (CameraItem item in cameras)
        {
            if (item.cameraScore <= cameraScore)
            {
                found = item;
            }
        }
        return found;
    }
}
