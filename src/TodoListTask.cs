/*
 * One row of the to-do list. SetProperties binds a UserMetaGameTodoItem, sizes the row to its
 * title and can attach a hand pointer. Clicked spends stars on the item through StarEffect and
 * HouseHandler, or starts play with the price when stars are short. Rows marked inviteTask instead
 * share an invite link and reward 25 coins, and the clicked flag blocks repeated taps while an
 * action is pending.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DanielLochner.Assets.SimpleSideMenu;
using I2.Loc;
using SmartLocalization;
using DG.Tweening;

public class TodoListTask : MonoBehaviour
{
    public GameObject Container;
    public Image Background;
    public TextMeshProUGUI TaskNameText;
    public TextMeshProUGUI TaskRequirementText;
    public Image TaskRequirementIcon;
    RectTransform rectTransform;

    public UserMetaGameTodoItem item;
    TodoListPopup popup;
    bool clicked;

    public bool inviteTask;

    public void SetProperties(UserMetaGameTodoItem item, bool shouldHighlight = false, TodoListPopup popup = null)
    {
        this.item = item;
        this.popup = popup;
        if (shouldHighlight) {
            // Tapping the hand acts like clicking the row, and it marks the active task of the
            // active WorldEmmaTaskChain as completed when there is one.
            HandPopup.instance.Show(TaskRequirementText.transform, delegate {
                Clicked();
                if (WorldEmmaTaskChain.ActiveTaskChain != null && WorldEmmaTaskChain.ActiveTaskChain.ActiveTask != null) {
                    WorldEmmaTaskChain.ActiveTaskChain.ActiveTask.completed = true;
                }
            }, 1f);
        }

        TaskNameText.text = item.Name;
        TaskRequirementText.text = "" + item.StarsPrice;

        rectTransform = GetComponent<RectTransform>();

        float initialHeight = 158.7f;
        float height = initialHeight;
        float baseLineHeight = 76.81f;
        // Example: a two-line title with preferredHeight 153.62 gives 1 extra line, so the height
        // is 158.7 + 76.81 = 235.51; a one-line title keeps 158.7.
        float extraLinesForTaskTitle = TaskNameText.preferredHeight / baseLineHeight - 1;
        height = initialHeight + baseLineHeight * extraLinesForTaskTitle;
        float width = rectTransform.sizeDelta.x;
        rectTransform.sizeDelta = new Vector2(width, height);
    }

    public void ClickedInvite()
    {
        if (clicked)
            return;

        clicked = true;
        string name = "Player";
        name = WordMemoriesBackend.FirstName;

		// The player's name goes into the link only when the FBConnected flag is set.
		if (PlayerPrefs.GetInt("FBConnected", 0) == 0) {
			name = string.Empty;
		}

        Jallano.GenerateInviteLink(delegate (string link) {
            JallanoUtils.ShareText("Share via:", MetaGameManager.GetI2Term("InviteFriendTitle"), MetaGameManager.GetI2Term("InviteFriendText") + " " + link, delegate (bool success) {
                // Reset on every share result, so a cancelled share allows another try.
                clicked = false;
                if (success) {
                    var args = new System.Collections.Generic.Dictionary<string, string>();
                    args.Add("share_type", "task_lisk");
                    Jallano.TrackMultiParametricEvent("app_share", args);
                    // add resorces
                    WordMemoriesBackend.AddCoins(25, delegate (bool success1, UserCurrencyResults results) {
                        if (success1) {
                            PlayerPrefs.SetInt("CAN_INVITE_TASK", 0);
                            PlayerPrefs.Save();
                            UIHandler.Instance.AddCoins(25, 1f, 1.2f);
                            AddCoinVisual.instance.AddCoins(25, 5, 2);
                            PopupHandler.Instance.HideTodoPopup();
                        }
                    });
                }
            }, null);
        }, "task_list", name, PlayerPrefs.GetString("uid"));
    }

    public void Clicked()
    {
        if (inviteTask)
        {
            ClickedInvite();
            return;
        }

		if (MetaGameCurrency.instance.Stars >= item.StarsPrice)
		{
			// The popup turns non-interactive here even if a star move is already running, so
			// popup must not be null on this path.
			popup.cg.interactable = false;
			if (!clicked) {
				clicked = true;
				// The last callback decrements Stars by one per call. The other callback looks up
				// the item's room object, spends the star on it, closes the popup and destroys
				// this row.
				StarEffect.instance.Move(TaskRequirementIcon.rectTransform.position, item.StarsPrice, () => {
					HouseRoomObject roomObject = HouseHandler.instance.GetObject(item.ItemId);
					roomObject.SpendStar(item,()=>{});
					PopupHandler.Instance.HideTodoPopup();
					Destroy(gameObject);
				}, () => {
					MetaGameCurrency.instance.Stars--;
				});
			}
		}
		else
		{
			// Without enough stars the popup closes and HouseHandler receives the star price to
			// start play.
			PopupHandler.Instance.HideTodoPopup();
			HouseHandler.instance.PressedPlayButton (item.StarsPrice);
		}
    }
}
