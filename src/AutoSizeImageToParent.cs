using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AutoSizeImageToParent : MonoBehaviour
{
    Image image;
    public bool strictSize;

    void OnEnable()
    {
        image = GetComponent<Image>();
        SizeToParent(image);
    }

    /// <summary>
    /// Padding is a fraction of the parent's size: 0.1 leaves 90% of the width and height.
    /// </summary>
    private Vector2 SizeToParent(Image image, float padding = 0)
    {
        RectTransform parent = image.transform.parent == null ? null : image.transform.parent.GetComponentInParent<RectTransform>();
        RectTransform imageTransform = image.GetComponent<RectTransform>();
        if (!parent) { return imageTransform.sizeDelta; } //Check if Image has a parent, if not, then exit

        padding = 1 - padding;
        float w = 0, h = 0;
        // Throws if the image has no texture; the height must be non-zero.
        float ratio = (float) image.mainTexture.width / (float) image.mainTexture.height;

        // This could also be a desired target aspect ratio
        Rect p = new Rect(0, 0, parent.rect.width, parent.rect.height);

        // Based on the dimensions of the panel and the height/width, fit the image perfectly,
        // inscribed inside the panel
        if (Mathf.RoundToInt(imageTransform.eulerAngles.z) % 180 == 90)
        {
            //Invert the bounds if the image is rotated
            p.size = new Vector2(p.height, p.width);
        }

        //Size by height first
        if (strictSize)
        {
            h = p.height * padding;
            w = h * ratio;
            // If it doesn't fit, fall back to width;
            if (w > p.width * padding)
            {
                w = p.width * padding;
                h = w / ratio;
            }
            imageTransform.sizeDelta = new Vector2(w, h);
        }
        else
        {
            w = p.width * padding;
            h = p.height * padding;
            // Non-strict mode makes a square from the larger side before the ratio is applied.
            if (h > w) //Make sure we maximize in available space
            {
                w = h;
            }
            else
            {
                h = w;
            }
        }


        // Only the non-strict square gets the aspect ratio, on its width: for a 200x100 texture
        // (ratio 2) and a square of 100x100 the image becomes 200x100.
        if (!strictSize)
        {
            imageTransform.sizeDelta = new Vector2(w * ratio, h);
        }
        return imageTransform.sizeDelta;
    }


}
