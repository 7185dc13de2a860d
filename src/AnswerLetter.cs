/*
 * Controls how visible an answer letter and its child sprites are. FadeIn and FadeOut tween Alpha
 * from its current value, and the Alpha setter applies that value to every SpriteRenderer under
 * the object, keeping a duplicate letter's main sprite hidden.
 */
using UnityEngine;

public class AnswerLetter : MonoBehaviour
{
    public BrickLetter brickLetter;
    public AnswerWord answerWord;
    public int charIndex = -1;
    public bool duplicateLetter;
    public SpriteRenderer spriteRenderer;
    public GameObject bonusObject;
    private float alpha = 1;

    public void FadeIn(float time = 1, System.Action onComplete = null)
    {
        // Starts from the current Alpha, so FadeIn(0.5) at 0.3 goes from 0.3 to 1 in half a
        // second.
        LeanTween.value(Alpha, 1, time).setOnUpdate(
            (float value) =>
            {
                Alpha = value;
            }
        ).setOnComplete(onComplete);
    }

    public void FadeOut(float time = 1, System.Action onComplete = null)
    {
        LeanTween.value(Alpha, 0, time).setOnUpdate(
           (float value) =>
           {
               Alpha = value;
           }
        ).setOnComplete(onComplete);
    }

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            alpha = value;
            // Out-of-range input is clamped: 1.4 stores 1, and -0.2 stores 0.
            alpha = Mathf.Clamp(alpha, 0, 1);

            Color col = spriteRenderer.color;
            col.a = alpha;
            SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spr in sprites)
            {
                // Every renderer found, including this object's own, takes the main sprite's RGB
                // as well as the alpha, so child tints are overwritten.
                spr.color = col;
            }
            if (duplicateLetter)
            {
                // A duplicate letter's main sprite stays at alpha 0 while its children still fade.
                spriteRenderer.color = new Color(col.r, col.g, col.b, 0);
            }
            else
            {
                spriteRenderer.color = col;
            }
        }
    }
}
