using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The album's owner: fills the chapter pages from the server's packages, the friends' progress
/// into the pages and the leaderboard, switches the tab pages and shares a completed chapter.
/// Chapters follow the rooms: the chapter of the player's current room is the active one, earlier
/// ones are completed and later ones locked.
/// </summary>
public class AlbumHandler : MonoBehaviour
{
    public static AlbumHandler instance;

    // Chapter pages, one per package in server order.
    public AlbumPage[] pages;
    // The tab pages (chapters, leaderboard); one is shown at a time.
    public GameObject[] tabPages;
    public AlbumPageToplist toplist;
    public AlbumFacebookPopup facebookPopup;

    // Coins a chapter's first share pays.
    public long shareCoins = 25;

    [HideInInspector] public long activePackage;
    [HideInInspector] public PackageResult activePackageResult;
    [HideInInspector] public bool completedPackage;
    [HideInInspector] public int currentPage;

    private List<PackageResult> packages = new List<PackageResult>();
    private List<FriendProgressResult> friends = new List<FriendProgressResult>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Opening the album asks for the player's level (its room is the active chapter), then the
    /// chapters and the friends' progress.
    /// </summary>
    void OnEnable()
    {
        WwwManager.Instance.GetLevel((ImageInformation info) =>
        {
            activePackage = (long)info.clr.Room;
            WordMemoriesBackend.GetPackages((PackagesResults results) =>
            {
                packages = results != null && results.Packages != null ? new List<PackageResult>(results.Packages) : new List<PackageResult>();
                SetPages();
                GetFriendsProgress();
            });
        });
    }

    void SetPages()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (i < packages.Count)
            {
                pages[i].pageNumber = i;
                pages[i].SetProperties(packages[i], friends, false);
            }
            else
            {
                pages[i].container.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the tab page and hides the others; pageNumber is remembered as the page the album is
    /// on, and instant skips the fade.
    /// </summary>
    public void SwitchToPage(GameObject page, int pageNumber, bool instant)
    {
        currentPage = pageNumber;
        foreach (GameObject p in tabPages)
        {
            if (p != page)
            {
                p.SetActive(false);
            }
        }
        page.SetActive(true);
        if (!instant)
        {
            LeanTween.alpha(page, 1f, 0.2f).setFrom(0f).setEase(LeanTweenType.easeOutQuad);
        }

        // The leaderboard is refreshed when it is shown.
        if (toplist != null && page == toplist.gameObject)
        {
            GetFriendsProgress();
        }
        LoadPagesFriends();
    }

    /// <summary>
    /// A page can start its downloads only while it is shown, so the pages of a hidden tab load
    /// their friends when the tab is shown again.
    /// </summary>
    void LoadPagesFriends()
    {
        for (int i = 0; i < pages.Length && i < packages.Count; i++)
        {
            if (pages[i].gameObject.activeInHierarchy)
            {
                pages[i].LoadFriends(friends);
            }
        }
    }

    /// <summary>
    /// A player not logged in to Facebook has no friends: the leaderboard is built empty and offers
    /// the connect popup.
    /// </summary>
    public void GetFriendsProgress()
    {
        WordMemoriesBackend.GetFriendsProgress((FriendsProgressResults results) =>
        {
            friends = results != null && results.Friends != null ? new List<FriendProgressResult>(results.Friends) : new List<FriendProgressResult>();
            LoadPagesFriends();
            if (toplist != null && toplist.gameObject.activeInHierarchy)
            {
                toplist.CreateToplist(friends);
            }
        });
    }

    public void ShareInstagram(long packId, Action<bool> onDone)
    {
        Share(packId, p => p.InstagramImageUrl, onDone);
    }

    public void ShareFacebook(long packId, Action<bool> onDone)
    {
        Share(packId, p => p.FacebookShareUrl, onDone);
    }

    /// <summary>
    /// Shares the chapter's name with the link the network takes.
    /// </summary>
    void Share(long packId, Func<PackageResult, string> url, Action<bool> onDone)
    {
        PackageResult package = GetPackage(packId);
        if (package == null)
        {
            onDone(false);
            return;
        }
        JallanoUtils.ShareText("Share via:", package.Name, url(package), (success) => Shared(packId, success, onDone), null);
    }

    /// <summary>
    /// The first share of a chapter in this language pays its coins; later shares pay nothing.
    /// </summary>
    void Shared(long packId, bool success, Action<bool> onDone)
    {
        string key = "SHARED_PACK_" + packId + "_l_" + GameHandler.Get("LocaleID");
        if (!success || PlayerPrefs.GetInt(key, 0) == 1)
        {
            onDone(success);
            return;
        }
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
        WordMemoriesBackend.AddCoins(shareCoins, (bool ok, UserCurrencyResults currency) =>
        {
            if (ok && currency != null)
            {
                // The counter counts up to the server's new total.
                GameHandler.Instance.Coins = currency.Coins - shareCoins;
                GameHandler.Instance.AddCoins(shareCoins, 1f, 0f);
            }
            onDone(true);
        });
    }

    PackageResult GetPackage(long packId)
    {
        return packages.Find(p => p.Id == packId);
    }
}
