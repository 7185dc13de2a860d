using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using I2.Loc;

public class TodoListTaskTab : MonoBehaviour
{
    public TodoListPopup popup;
	public RectTransform content;
	public UnityEngine.UI.ScrollRect scrollRect;
	public static bool ShouldHighlightFirstTask = false;

	public CanvasGroup tasksCG;

    public GameObject NoTodoItems;

    public TodoListTask task;
    public GameObject InviteFriendTask;
    public Transform tasksParent;
    
    private List<GameObject> tasks = new List<GameObject>();

    public void OnEnable()
    {
		// Kept hidden until the rows are built and the fade starts.
		tasksCG.alpha = 0f;
        for (int i = 0; i < tasks.Count; i++)
        {
            Destroy(tasks[i].gameObject);
        }
        tasks.Clear();
		scrollRect.enabled = true;

        WordMemoriesBackend.GetUserMetaGameTodo(delegate (UserMetaGameTodo todo) {
            if (todo != null)
            {
                int counter = 0;
                // Unity reports a destroyed component as null, so a response that arrives after
                // the tab is gone is ignored.
                if (this != null) {
                    NoTodoItems.SetActive(false);

                    foreach (UserMetaGameTodoItem ti in todo.Items)
                    {
                        // The first item consumes ShouldHighlightFirstTask, so the hand pointer
                        // appears once each time the flag is set.
                        if (counter == 0 && ShouldHighlightFirstTask)
                        {
                            CreateTask(ti, true);
                            ShouldHighlightFirstTask = false;
                        }
                        else
                        {
                            CreateTask(ti);
                        }
                        counter++;
                    }

                    // An empty list logs out_of_content and shows the placeholder; the invite row
                    // can still be added after it.
                    if (todo.Items.Count == 0)
                    {
                        Dictionary<string, string> args = new Dictionary<string, string>();
                        Jallano.LogEvent("out_of_content", args);

                        NoTodoItems.SetActive(true);
                    }

                    // The invite row is added only at onboarding step -1, and CreateInviteTask
                    // also requires CAN_INVITE_TASK to still be 1.
                    if (MetaGameOnboarding.instance.OnboardingStep == -1)
                    {
                        CreateInviteTask();
                    }

                    float height = 0f;

                    foreach (GameObject taskObject in tasks)
                    {
                        height += taskObject.GetComponent<RectTransform>().sizeDelta.y;
                    }

                    content.sizeDelta = new Vector2(content.sizeDelta.x, height);

					// The content starts 150 units above its place and snaps back when the 0.4
					// second fade finishes; targetY holds the original y that the lambda restores.
					Vector3 pos = content.transform.localPosition;
					float targetY = content.transform.localPosition.y;
					pos.y += 150f;
					content.transform.localPosition = pos;

					tasksCG.LeanAlpha(1f, 0.4f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() => {
						
						pos.y = targetY;
						content.transform.localPosition = pos;

						Resources.UnloadUnusedAssets();

						// With less than 1294.1 units of content the ScrollRect is disabled;
						// OnEnable enables it again each time.
						if (content.sizeDelta.y < 1294.1f)
						{
							scrollRect.enabled = false;
						}
					});
				}
            }
        });
    }

    private void CreateInviteTask()
    {
        bool canInvite = PlayerPrefs.GetInt("CAN_INVITE_TASK", 1) == 1;
        

        if (!canInvite)
            return;
        GameObject go = Instantiate(InviteFriendTask.gameObject) as GameObject;
        go.transform.parent = tasksParent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);

        tasks.Add(go);
    }

    private void CreateTask(UserMetaGameTodoItem ti, bool shouldHighlight = false)
    {
        GameObject _task = Instantiate(task.gameObject) as GameObject;
        _task.transform.parent = tasksParent;
        _task.transform.localPosition = Vector3.zero;
        _task.transform.localScale = Vector3.one;
        _task.SetActive(true);
        // Passing popup lets the row lock the popup's CanvasGroup when stars are spent.
        _task.GetComponent<TodoListTask>().SetProperties(ti, shouldHighlight, popup);

        tasks.Add(_task);
    }
}
