/*
 * Entry points for small shop buttons: rewarded video for coins, the offer wall, social follow
 * links and purchase restore. RestorePurchase reports its result in the common popup, choosing the
 * RestoreYes or RestoreNo text by success, and the popup's Ok action just closes it.
 */
using UnityEngine;
using WordMemories;
public class ShopTinyButton : MonoBehaviour
{
    public void ShowRewardVideo()
    {
        IxsavelSupersonicManager.Instance.ShowRewardedVideo(RewardType.coins);
    }

    public void ShowOfferWall()
    {
        IxsavelSupersonicManager.Instance.ShowOfferwall();
    }

    public void FollowInstagram()
    {
        WordMemoriesBackend.FollowInstagram();
    }

    public void LikeFacebook()
    {
        WordMemoriesBackend.LikeFacebook();
    }

    public void RestorePurchase()
    {
        // Both outcomes use the same popup layout and differ only in the message term.
        IAPManager.Instance.RestorePurchases((bool success) =>
        {
            if (success)
            {
                PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("Restore"),
                GameHandler.Get("RestoreYes"),
                () => {
                    PopupHandler.Instance.HideCommonPopup();
                },
                null, null, GameHandler.Get("Ok"), "No");
            }
            else
            {
                PopupHandler.Instance.ShowCommonPopup(GameHandler.Get("Restore"),
                GameHandler.Get("RestoreNo"),
                () => {
                    PopupHandler.Instance.HideCommonPopup();
                },
                null, null, GameHandler.Get("Ok"), "No");
            }
         });
    }

}
