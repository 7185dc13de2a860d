/*
 * Builds one page of a friends leaderboard. CreateToplist clears the previous entries, sorts
 * friends by score, creates up to five entries for the current page and stacks them in depth. page
 * and pages are static, so all instances share the current page index and page count.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Facebook.Unity;
using System.Linq;

public class AlbumPageToplist : MonoBehaviour
{

    // References
    public AlbumHandler albumHandler;
    public TextMeshPro pageNumberText;
    public AlbumListObject listObject;
    public Transform listParent;
    public TextMeshPro emptyText;

    // Data
    public List<AlbumListObject> listObjects = new List<AlbumListObject>();
    
    /// <summary>
    /// Zero-based page index: entries page*5 to page*5+4 of the sorted list are shown.
    /// </summary>
    public static int page = 0;
    public static int pages = 1;

    public void CreateToplist(List<FriendProgressResult> friends)
    {
        // Remove previous objects
        for (int i = 0; i < listObjects.Count; i++)
        {
            Destroy(listObjects[i].gameObject);
        }
        listObjects.Clear();

        // Empty text
        if(friends.Count > 0)
        {
            emptyText.gameObject.SetActive(false);
        }
        else
        {
            emptyText.gameObject.SetActive(true);
        }

        // Order friends
        List<FriendProgressResult> remainingFriends = new List<FriendProgressResult>(friends);
        remainingFriends = remainingFriends.OrderByDescending(x => x.Score).ToList();
        int friendsLength = remainingFriends.Count;
        // This equals ceil(friends / 5). For example, 0 gives 0, 5 gives round(1.4) = 1, 6 gives
        // round(1.6) = 2, and 11 gives round(2.6) = 3.
        pages = Mathf.RoundToInt(((float)friendsLength / 5f) + 0.4f);

        // Get friends for this page
        int friendMin = page * 5;
        int friendMax = friendMin + 5;

        // Loop through friends
        for (int i = friendMin; i < friendMax; i++)
        {
            // The last page may be short. With 7 friends on page 1, only i = 5 and 6 exist.
            if (i >= friendsLength) 
                continue;

            // Initialize object
            FriendProgressResult friend = remainingFriends[i];
            GameObject listObj = CreateListObject();
            AlbumListObject listComp = listObj.GetComponent<AlbumListObject>();
            // i+1 is the overall rank across pages, not the position on this page.
            listComp.SetProperties(friend.ImageUrl, friend.Name, friend.Score, friend.CompletedLevels, i+1);
            listObjects.Add(listComp);
        }

        // Place the list objects
        var newListOrder = listObjects.OrderByDescending(x => x.CameraScore).ToList();

        // Place objects
        float cameraPos = 0f;
        // Entries are stacked by CameraScore, highest first: the first sits at z 0 and each next
        // one 1.5 lower.
        foreach (AlbumListObject list in newListOrder)
        {
            list.gameObject.SetActive(true);
            Vector3 listPos = list.transform.localPosition;
            listPos.z = cameraPos;
            list.transform.localPosition = listPos;
            cameraPos -= 1.5f;
        }

        // Page number
        pageNumberText.text = (page + 1) + " / " + Mathf.Clamp(pages, 1, 999);

        // Check facebook and show popup
        bool isLoggedIn = FB.IsLoggedIn;
        if(!isLoggedIn)
        {
            // The popup appears every time the list is built without a Facebook login.
            albumHandler.facebookPopup.gameObject.SetActive(true);
        }
    }

    public GameObject CreateListObject()
    {
        // Create object
        GameObject listObject_ = Instantiate(listObject.gameObject);
        // Instances start inactive and are shown only when CreateToplist places them.
        listObject_.transform.parent = listParent;
        listObject_.transform.localPosition = Vector3.zero;
        listObject_.transform.localRotation = Quaternion.identity;
        listObject_.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        listObject_.SetActive(false);

        // Return object
        return listObject_;
    }
}
