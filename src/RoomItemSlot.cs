/*
 * Item picture in a room: SetImage fades it in over one second to white when owned or to a black
 * silhouette otherwise; FadeInImage brings a newly won item to white.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RoomItemSlot : MonoBehaviour
{
    public int itemIndex;
    public Image itemImage;

    public void SetImage(Sprite sprite, bool owned)
    {
        itemImage.sprite = sprite;
        itemImage.color = new Color(1, 1, 1, 0);

        var color = new Color(0, 0, 0, 1);

        if (owned)
        {
            color = new Color(1, 1, 1, 1);
        }

        LeanTween.color(itemImage.GetComponent<RectTransform>(), color, 1.0f);
    }

    public void FadeInImage(Room r, bool alreadyInitiated)
    {
        var color = new Color(1, 1, 1, 1);

        LeanTween.color(itemImage.GetComponent<RectTransform>(), color, 1.0f);

        // Counts the item only when told the items were loaded earlier; otherwise the load already
        // counted it.
        if (alreadyInitiated)
        {
            r.AddItemsAmount();
        }
    }
}
