/*
 * Shows one album page for a package. SetProperties fills in the title, lock, quote, completion
 * marker and share buttons by comparing the package id with the handler's active package. It then
 * loads a decoration prefab and starts async downloads of the page picture and the friend avatars.
 * SetSprite and the friend callbacks run when those downloads finish; each scales its image
 * against a measuring shape and fades it in. The canShare flag lets only one share request run per
 * page at a time, and a successful share hides the coin reward icon.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class AlbumPage : MonoBehaviour
{
    // *** REFERENCES ***

    // Container
    public GameObject container;

    // Picture
    public SpriteRenderer picture;
    public SpriteMask spriteMask;

    // Lock
    public SpriteRenderer lockSprite, lockFade, coinsIcon;

    // Texts
    public TextMeshPro title, quote;

    // Completed
    public GameObject completedObject;

    // Share buttons
    public GameObject[] shareButtons;

    // Friends
    public GameObject[] friendObjects;
    /// <summary>
    /// Set only once avatar downloads have been started. The early returns for null or no matching
    /// friends leave it false, so a later LoadFriends call can try again.
    /// </summary>
    private bool friendsLoaded = false;
    /// <summary>
    /// True while share buttons are shown and no share request is in flight. It is cleared while a
    /// share runs and restored in that share's callback.
    /// </summary>
    private bool canShare = false;

    // *** INTEGERS/FLOATS/BOOLS ***

    public int pageNumber;
    /// <summary>
    /// Package id of this page, copied in SetProperties. It drives the lock comparison, the friend
    /// filter, the shared-pack key and both share calls.
    /// </summary>
    long pack = 0L;

    private Sprite loadedSprite;
    private PackageResult package;

    // Use this for initialization
    void Start ()
    {
        // Set picture alpha to 0
        
        picture.color = new Color(1, 1, 1, 0f);
    }

    public void SetProperties(PackageResult package, List<FriendProgressResult> friends, bool disableShareButtons)
    {
        container.SetActive(true);

        this.package = package;

        //Set the active package obj in the albumHandler to this instance
        //This is used by the facebook cover sharing
        AlbumHandler.instance.activePackageResult = package;

        // Title
        title.text = package.Name;

        // Set properties
        long currentPackage = AlbumHandler.instance.activePackage;
        // Lock and completion compare this id with the active package. With activePackage 3, pack
        // 4 is locked, pack 3 is open but not completed, and pack 2 is completed.
        pack = package.Id;

        // Load page decoration
        GameObject decoration = Instantiate(Resources.Load("Prefabs/PageDecorations/PageDecoration_" + pack)) as GameObject;
        // The decoration prefab is looked up by package id under Resources and parented to the
        // container. Its local transform is then reset, with a 90 degree rotation about x.
        decoration.transform.parent = container.transform;
        decoration.transform.localPosition = Vector3.zero;
        decoration.transform.localRotation = Quaternion.Euler(90, 0, 0);
        decoration.transform.localScale = Vector3.one;
        decoration.SetActive(true);

        // Lock
        lockSprite.enabled = currentPackage < pack;
        lockFade.enabled = currentPackage < pack;

        // Quote
        if (lockFade.enabled == false)
        {
            quote.text = package.Quote;
        }
        else
        {
            quote.text = string.Empty;
        }
        
        // Completed
        completedObject.SetActive(currentPackage > pack);
        // The share decision starts from completion and replaces the passed argument, so only
        // completed pages can show share buttons. The checks below can still turn them off.
        disableShareButtons = !completedObject.activeInHierarchy;

        // Remove coins if already shared
        if (PlayerPrefs.GetInt("SHARED_PACK_" + pack + "_l_" + GameHandler.Get("LocaleID"), 0) == 1)
        {
            // A stored value of 1 under this pack and locale key marks an earlier share, so the
            // coin reward icon is hidden.
            coinsIcon.gameObject.SetActive(false);
        }

        // Pass shares
        if (AlbumHandler.instance.completedPackage)
        {
            disableShareButtons = true;
        }
        if (lockSprite.enabled)
        {
            disableShareButtons = true;
        }

        // Toggle share buttons
        if (disableShareButtons)
        {
            // The coin icon goes with the buttons, since no share can be made from this page.
            coinsIcon.gameObject.SetActive(false);

            // Hide share buttons
            for (int i = 0; i < shareButtons.Length; i++)
            {
                shareButtons[i].SetActive(false);
            }
        }
        else
        {
            // This is the only path that enables sharing.
            canShare = true;
        }
        
        //step 1: load the stamp sprite, set it to the picture variable
        StartCoroutine(WwwManager.Instance.GetSpriteFromURL(package.ImageUrl, (sprite) => {
            // Runs when the download coroutine delivers the sprite. Until then the picture stays
            // transparent, as set in Start.
            SetSprite(sprite);
        }));
      
        // Load friends
        LoadFriends(friends);

    }

    public void LoadFriends(List<FriendProgressResult> friends)
    {
        if (friendsLoaded)
        {
            return;
        }

        // Turn off all sprites
        for (int i = 0; i < friendObjects.Length; i++)
        {
            friendObjects[i].SetActive(false);
        }

        // Only load the friends who have finished this chapter
        if (friends == null)
        {
            return;
        }
        // Only friends whose PackageId equals this page's id are kept.
        List<FriendProgressResult> packageFriends = new List<FriendProgressResult>();
        for (int i = 0; i < friends.Count; i++)
        {
            if (friends[i].PackageId == pack)
            {
                packageFriends.Add(friends[i]);
            }
        }

        // Load friends
        if (packageFriends.Count == 0)
        {
            return;
        }
        
        GameObject[] objects = friendObjects;
        // objects refers to the same array as friendObjects, so this shuffle reorders
        // friendObjects itself and each friend lands in a random slot.
        reshuffle(objects);

        // At most five friends are shown. With 8 matching friends, only the first five start
        // downloads.
        for (int i = 0; i < Mathf.Clamp(packageFriends.Count, 0, 5); i++)
        {
            // Copy of the loop index for the callback, which runs after the loop has moved on.
            int savedIndex = i;
            StartCoroutine(WwwManager.Instance.GetSpriteFromURL(packageFriends[savedIndex].ImageUrl, (spr) => {
                // Set sprite
                friendObjects[savedIndex].SetActive(true);

                // Get sprites
                SpriteRenderer iconSprite = friendObjects[savedIndex].transform.Find("FriendIcon").GetComponent<SpriteRenderer>();
                SpriteRenderer measureSprite = friendObjects[savedIndex].transform.Find("MeassureSprite").GetComponent<SpriteRenderer>();
                SpriteRenderer fbIconObject = friendObjects[savedIndex].transform.Find("FBIcon").GetComponent<SpriteRenderer>();

                // Set sprites
                iconSprite.color = new Color(1, 1, 1, 0);
                measureSprite.color = new Color(1, 1, 1, 0);
                fbIconObject.color = new Color(1, 1, 1, 0);
                // Every part starts at zero alpha so the fade-in below starts from invisible.
                friendObjects[savedIndex].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

                // Set texts
                iconSprite.sprite = spr;

                // Rescale sprite
                float iconSpriteAR = iconSprite.bounds.size.x / iconSprite.bounds.size.y;
                float measureSpriteAR = measureSprite.bounds.size.x / measureSprite.bounds.size.y;
                // Fits the avatar inside the measuring sprite: a narrower image is matched by
                // height, a wider one by width. For example, a 1x2 icon against a 1x1 measure has
                // aspect 0.5 < 1, so the scale is 1/2 and the icon becomes 0.5x1.
                if (iconSpriteAR < measureSpriteAR)
                {
                    // smaller AR
                    iconSprite.transform.localScale = new Vector3(measureSprite.bounds.size.y / iconSprite.bounds.size.y, measureSprite.bounds.size.y / iconSprite.bounds.size.y, 1);
                }
                else
                {
                    // larger AR
                    iconSprite.transform.localScale = new Vector3(measureSprite.bounds.size.x / iconSprite.bounds.size.x, measureSprite.bounds.size.x / iconSprite.bounds.size.x, 1);
                }

                // Fade in
                LeanTween.alpha(friendObjects[savedIndex], 1, 1).setEase(LeanTweenType.easeOutQuad);
            }));
        }
        // Set as soon as the downloads are started, not when they finish.
        friendsLoaded = true;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place: each slot t swaps with a random slot from t to the end, since
    /// the int Random.Range excludes its max.
    /// </summary>
    void reshuffle( GameObject[] objects)
    {
        
        for (int t = 0; t < objects.Length; t++)
        {
            GameObject tmp = objects[t];
            int r = UnityEngine.Random.Range(t, objects.Length);
            objects[t] = objects[r];
            objects[r] = tmp;
        }
    }

    public void ShareToInstagram()
    {
        if (!canShare)
        {
            return;
        }
        // Cleared before the request so repeated taps are ignored until the callback restores it,
        // whether or not the share succeeded.
        canShare = false;
        
        AlbumHandler.instance.ShareInstagram(pack, (success) => {
            if (success)
            {
                coinsIcon.gameObject.SetActive(false);
            }
            canShare = true;
        });
    }

    public void ShareToFacebook()
    {
        if (!canShare)
        {
            return;
        }
        // Both share methods use the same flag, so a Facebook tap is also ignored while an
        // Instagram share is running.
        canShare = false;

        AlbumHandler.instance.ShareFacebook(pack, (success) => {
            if (success)
            {
                coinsIcon.gameObject.SetActive(false);
            }
            canShare = true;
        });
    }

    void OnEnable()
    {
        // Check if the sprite is loaded
        if (loadedSprite == null)
        {
            return;
        }
    }
    public void SetSprite(Sprite sprite)
    {
        picture.sprite = sprite;

        // Adjust size
        picture.transform.localScale = Vector3.one;
        // Scale is reset to one first so that RescaleSprite measures the sprite's own bounds, not
        // a size left over from an earlier image.
        picture.transform.localScale = RescaleSprite(picture, spriteMask);

        LeanTween.alpha(picture.gameObject, 1, 1).setEase(LeanTweenType.easeOutQuad);
        
    }

    /// <summary>
    /// Returns a uniform scale that makes the sprite cover the mask: a wider sprite is matched by
    /// height, a narrower one by width. For example, a 4x2 sprite against a 1x1 mask has aspect 2
    /// &gt; 1, so the scale is 1/2, giving 2x1, which fills the mask and overflows it sideways.
    /// </summary>
    Vector3 RescaleSprite(SpriteRenderer sprite, SpriteMask measureSprite)
    {
        // Get final scale
        float spriteAR = sprite.bounds.size.x / sprite.bounds.size.y;
        float measureSpriteAR = measureSprite.bounds.size.x / measureSprite.bounds.size.y;
        Vector3 newScale = Vector3.one;
        if (spriteAR > measureSpriteAR)
        {
            // meassureSprite is smaller
            newScale = new Vector3(measureSprite.bounds.size.y / sprite.bounds.size.y, measureSprite.bounds.size.y / sprite.bounds.size.y, 1);
        }
        else
        {
            // meassureSprite is larger
            newScale = new Vector3(measureSprite.bounds.size.x / sprite.bounds.size.x, measureSprite.bounds.size.x / sprite.bounds.size.x, 1);
        }

        return newScale;
    }

}
