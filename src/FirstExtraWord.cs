/*
 * Runs a three-step overlay. StageOne parks the circle masks and both panels off to the right at x
 * 2000, fades in the CanvasGroup on this object, and slides the first panel in after 0.25 s.
 * StageTwo slides that panel out left, brings in the second panel and the masks, and moves the
 * hand. StageThree closes through ClosePopup. StageTwo animates from the positions StageOne set,
 * so the order matters.
 */
using UnityEngine;

public class FirstExtraWord : MonoBehaviour
{
    public RectTransform circleMasks;
    public RectTransform okPanel1;
    public RectTransform okPanel2;
    public RectTransform hand;

    public void StageOne()
    {
        Vector3 pos = circleMasks.localPosition;
        pos.x = 2000;
        circleMasks.localPosition = pos;

        pos = okPanel1.localPosition;
        pos.x = 2000;
        okPanel1.localPosition = pos;

        pos = okPanel2.localPosition;
        pos.x = 2000;
        okPanel2.localPosition = pos;

        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1f, 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveLocalX(okPanel1.gameObject, 0, 0.25f).setDelay(0.25f).setEase(LeanTweenType.easeOutQuad);
        AudioHandler.Instance.PlayTalkSlideInSound(0.25f);
    }

    public void StageTwo()
    {
        LeanTween.moveLocalX(okPanel1.gameObject, -2000, 0.25f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveLocalX(okPanel2.gameObject, 0, 0.25f).setEase(LeanTweenType.easeOutQuad);

        LeanTween.moveLocalX(circleMasks.gameObject, 0, 0.25f).setEase(LeanTweenType.easeOutQuad);
        // The hand is not parked in StageOne, so it moves from its scene position.
        LeanTween.moveLocalX(hand.gameObject, 430, 0.25f).setEase(LeanTweenType.easeOutQuad);
        AudioHandler.Instance.PlayTalkSlideInSound(0);
    }

    public void StageThree()
    {
        GetComponent<ClosePopup>().Close();
        AudioHandler.Instance.PlayTalkSlideOutSound();
    }
}
