/*
 * Per-lamp sprites and full glow alpha that NightObject fades.
 */
using UnityEngine;

public class NightLamp : MonoBehaviour
{
    public SpriteRenderer glow;
    public SpriteRenderer fade;
    public bool hideUnderRoof;
    public float glowAlpha = 1f;
}
