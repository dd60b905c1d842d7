/*
 * Collects an hour and a minute from text input and schedules an iOS local notification whose body
 * is the title text. The time is counted from midnight today.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.iOS;

public class NotificateLater : MonoBehaviour {

    int hour;
    int minute;
    public GameObject title;
    public GameObject caution;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnHourChanged(string text)
    {
        // A failed parse leaves the field at 0.
        int.TryParse(text, out hour);
    }

    public void OnMinuteChanged(string text)
    {
        int.TryParse(text, out minute);
    }

    public void SetTitle(string text)
    {
        title.GetComponent<Text>().text = text;
    }

    public void OnNotificateLaterButtonClick()
    {
        LocalNotification notification = new LocalNotification();
        // Hour 25 becomes 1:00 tomorrow; a time already passed today gives a past fireDate.
        notification.fireDate = System.DateTime.Today.AddHours(hour).AddMinutes(minute);
        notification.alertBody = title.GetComponent<Text>().text;
        NotificationServices.ScheduleLocalNotification(notification);
    }
}
