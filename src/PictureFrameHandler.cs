/*
 * Applies a camera item's look to the picture frame: dirt overlay alpha, the sepia, greyscale and
 * pixelize shader values, and the background paper sprite.
 */
using UnityEngine;

public class PictureFrameHandler : MonoBehaviour
{
    public SpriteRenderer dirtSprite;
    public Material masterPictureMat;

    public void ShowAnswersAndLetters()
    {
        GameHandler.Instance.ShowAnswersAndBricks();
    }

    public void SetPictureQuality()
    {
        CameraItem ci = ProgressHandler.Instance.GetActiveCamera();    
        // Custom levels use the camera from GetCamera(99999) instead of the active one.
        if(GameHandler.Instance.customLevel)
        {
            ci = ProgressHandler.Instance.GetCamera(99999);
        }       
        // Only the alpha changes; the dirt sprite keeps its colour.
        Color currentC = dirtSprite.color;
        currentC.a = ci.dirtFactor;
        dirtSprite.color = currentC;
        masterPictureMat.SetFloat("_SepiaIntensity", ci.sepiaFactor);
        masterPictureMat.SetFloat("_GreyscaleIntensity", ci.greyscaleFactor);
        masterPictureMat.SetFloat("_PixelizeIntensity", ci.pixelizeFactor);

        transform.Find("Background").GetComponent<SpriteRenderer>().sprite = ci.cameraPaper;
      
    }
}
