using System;
using UnityEngine;

/// <summary>
/// One of the picture cameras the player unlocks with score: how worn its pictures look (dirt,
/// sepia, greyscale, pixels), the paper they are printed on and the material the house shows them with.
/// </summary>
[Serializable]
public class CameraItem
{
    public string name;

    /// <summary>
    /// The score from which this camera is the player's.
    /// </summary>
    public long cameraScore;

    public float dirtFactor;
    public float sepiaFactor;
    public float greyscaleFactor;
    public float pixelizeFactor;

    public Sprite cameraPaper;
    public Material uiMaterial;
}
