/*
 * Every 30th frame, copies GameHandler's event time-left text into textObject and hides menuObject
 * once the event's end date has passed.
 */
using TMPro;
using UnityEngine;

public class EventUpdateTime : MonoBehaviour
{
    public GameObject menuObject;
    public TextMeshProUGUI textObject;
    private void Update()
    {
        if (Time.frameCount % 30 == 0)
        {
            textObject.text = GameHandler.Instance.EventTimeLeft;
            System.TimeSpan diff = GameHandler.Instance.EventEndDate.Subtract(System.DateTime.Now);
            if (diff.TotalSeconds < 0)
            {
                menuObject.SetActive(false);
            }
        }
    }
}
