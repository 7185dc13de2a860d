/*
 * Sets up one chest reward, either a gold amount or a room item, and readies its look each time
 * the object is enabled. Gold shows its amount as "+N" in a child text, while an item's sprite is
 * scaled to fit inside the bounds of the measuring sprite. GiveReward then pays it out, adding
 * coins for gold or storing the room and item indices in PlayerPrefs for an item. SetItemSprite
 * has to run before the object is enabled, since OnEnable leaves the scale alone while the sprite
 * is missing.
 */
using System;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChestItem : MonoBehaviour
{
    public enum Type
    {
        Item,
        Gold
    }

    public Type type;

    public long amount;

    public SpriteRenderer spriteObject;

    public SpriteRenderer meassureSprite;

    public int roomIndex;

    public int itemIndex;

    private void OnEnable()
    {
        if (type == Type.Gold)
        {
            GetComponentInChildren<TextMeshPro>().text = "+" + amount;
            return;
        }

        switch (type)
        {
            case Type.Item:
                // An item with no sprite yet, or with no measuring sprite, keeps whatever scale it
                // already has.
                if (spriteObject.sprite == null)
                {
                    return;
                }

                if (meassureSprite == null)
                {
                    return;
                }

                // Measured at its own size, so enabling it again fits it the same way.
                spriteObject.transform.localScale = Vector3.one;
                // Width over height for each; an item 1 wide and 2 high gives 0.5, and a measure 2
                // wide and 1 high gives 2.
                var itemSpriteRatio = spriteObject.bounds.size.x / spriteObject.bounds.size.y;
                var meassureSpriteRatio = meassureSprite.bounds.size.x / meassureSprite.bounds.size.y;

                // A narrower item is scaled to the measure's height, and any other item to its
                // width, so it fits inside with its shape kept; the 1×2 item in the 2×1 frame
                // scales by 1/2, to 0.5×1.
                if (itemSpriteRatio < meassureSpriteRatio)
                {
                    spriteObject.transform.localScale = new Vector3(
                        meassureSprite.bounds.size.y / spriteObject.bounds.size.y,
                        meassureSprite.bounds.size.y / spriteObject.bounds.size.y,
                        1);
                }
                else
                {
                    spriteObject.transform.localScale = new Vector3(
                        meassureSprite.bounds.size.x / spriteObject.bounds.size.x,
                        meassureSprite.bounds.size.x / spriteObject.bounds.size.x,
                        1);
                }

                break;
        }
    }

    /// <summary>
    /// Gold counts up on the coin display; a room item waits for its reveal in the room collection.
    /// </summary>
    public void GiveReward()
    {
        if (type == Type.Gold)
        {
            GameHandler.Instance.AddCoins(amount, 1f, 1.2f);
            AddCoinVisual.instance.AddCoins3D(8, 3);
        }
        else
        {
            // An item reward only records which room and item were won, and PlayerPrefs.Save
            // writes the two keys to storage at once.
            PlayerPrefs.SetInt("NEW_ITEM_ROOM", roomIndex);
            PlayerPrefs.SetInt("NEW_ITEM_INDEX", itemIndex);
            PlayerPrefs.Save();
        }
    }

    public void SetItemSprite(Sprite sprite)
    {
        spriteObject.sprite = sprite;
    }
}
