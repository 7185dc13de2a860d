/*
 * Painting frame in a room, matched by its pictureIndex. InitImage applies the same reached-or-not
 * test as the room's painting pass, then downloads the image, sets the camera material and adds
 * one to the room's painting counter. With skip it goes straight to animateRoutine, which loads
 * the image while leaving it transparent, then after one second plays a sound and fades it in.
 * SetImage shows a sprite at full opacity and SetInvisible hides the frame by alpha alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RoomPaintingSlot : MonoBehaviour
{
    public int pictureIndex;
    public Image paintingImage;
    public Material material;
    /// <summary>
    /// Passed to the camera lookup to pick the material the painting is drawn with.
    /// </summary>
    public long cameraScore = 3;

    public IEnumerator InitImage(Room r, bool skip = false)
    {
        material = paintingImage.material;

        int ti = GameHandler.Instance.activeImageInformation.clr.RoomPaintingTotalIndex;
        int ri = (int)GameHandler.Instance.activeImageInformation.clr.Room;
        int extraIndex = GameHandler.Instance.activeImageInformation.clr.IsPaintingLevel ? -1 : 0;

        // The reveal path ignores progress, so a newly earned painting is shown whatever the level
        // results say.
        if (skip)
        {
            yield return animateRoutine(r);
            yield break;
        }

        if (ri < r.listIndex)
        {
            yield break;
        }
        else if (ri > r.listIndex)
        {
            // we can go ahead    
        }
        else if (ti + extraIndex < pictureIndex)
        {
            yield break;
        }

        string url = IxsavelWWW.API_URL + "get_painting_image.php" +
            "?r=" + r.listIndex +
            "&ri=" + pictureIndex +
            "&l=" + GameHandler.Get("LocaleID");

        yield return StartCoroutine(WwwManager.Instance.GetSpriteFromURL(url, (sprite) =>
        {
            CameraItem camera = ProgressHandler.Instance.GetCamera(cameraScore);
            Material mat = camera.uiMaterial;

            paintingImage.material = mat;
            paintingImage.enabled = false;
            paintingImage.enabled = true;

            SetImage(sprite);

            r.AddPaintingsAmount();
        }));
    }

    IEnumerator animateRoutine(Room r)
    {
        string url = IxsavelWWW.API_URL + "get_painting_image.php" +
           "?r=" + r.listIndex +
           "&ri=" + pictureIndex +
           "&l=" + GameHandler.Get("LocaleID");

        yield return StartCoroutine(WwwManager.Instance.GetSpriteFromURL(url, (sprite) =>
        {
            CameraItem camera = ProgressHandler.Instance.GetCamera(cameraScore);
            Material mat = camera.uiMaterial;

            paintingImage.material = mat;
            paintingImage.enabled = false;
            paintingImage.enabled = true;

            // The colour is left alone, so the painting keeps the zero alpha given in Awake until
            // animateRoutineTwo fades it in.
            paintingImage.sprite = sprite;
            paintingImage.gameObject.SetActive(false);
            paintingImage.gameObject.SetActive(true);

            r.AddPaintingsAmount();
        }));

        // The one-second pause is counted from the image's arrival, not from the start of the
        // reveal.
        yield return StartCoroutine(animateRoutineTwo());
    }

    IEnumerator animateRoutineTwo()
    {
        yield return Yielders.Get(1.0f);

        AudioHandler.Instance.PlayNewPaintingSound();
        // The tween runs on its own, so this coroutine ends as the fade begins and the caller's
        // next wait overlaps the fade.
        LeanTween.alpha(paintingImage.GetComponent<RectTransform>(), 1, 1.0f);
    }

    public void SetImage(Sprite sprite)
    {
        paintingImage.sprite = sprite;

        var color = new Color(1, 1, 1, 1);

        paintingImage.color = color;
    }

    public void SetInvisible()
    {
        var color = new Color(1, 1, 1, 0);

        paintingImage.color = color;
    }
}
