/*
 * Each enable pops the object in with an overshooting scale, fades it in, and floats it up 150
 * units before restoring its saved position and deactivating it.
 */
using UnityEngine;


public class ComingSoonFloat : MonoBehaviour
{
    private Vector3 originalPos;

    private void OnEnable()
    {
        originalPos = transform.position;

        CanvasGroup cg = GetComponent<CanvasGroup>();
        LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.4f).setEaseOutBack().setOvershoot(1.3f).setFrom(new Vector3(0, 0, 0));
        LeanTween.alphaCanvas(cg, 1, 0.5f).setOnComplete(() =>
        {
            // Fading from 1 to 1 holds full opacity for two seconds, so 0.5 + 2 + 0.5 seconds ends
            // the fade-out together with the three-second rise.
            LeanTween.alphaCanvas(cg, 1, 2).setOnComplete(() =>
            {
                LeanTween.alphaCanvas(cg, 0f, 0.5f);
            });
        });
        LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + 150, 3f).setOnComplete(() =>
        {
            gameObject.transform.position = originalPos;
            gameObject.SetActive(false);
        });
    }
}
