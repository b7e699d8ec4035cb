// Android local notifications: there is no device here, so they are kept in a list, and each one scheduled is logged.
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationManager : NotificationManager
{
    /// <summary>
    /// Each entry is "id:seconds:text", so the same id scheduled twice gives two entries.
    /// </summary>
    public List<string> scheduled = new List<string>();

    protected override void ScheduleNotification(string notificationStr, int remainingSeconds, int notificationId)
    {
        scheduled.Add(notificationId + ":" + remainingSeconds + ":" + notificationStr);
        // The log shows the delay both as days, hours, minutes and seconds and as the UTC moment
        // it falls on, which is now plus remaining seconds.
        Debug.Log("Notification " + notificationId + " scheduled in " + Utils.SecondsToDHMS(remainingSeconds) + " (" + System.DateTime.UtcNow.AddSeconds(remainingSeconds).ToString("yyyy-MM-dd HH:mm:ss") + " UTC): " + notificationStr);
    }

    protected override void ShowNotification(string notificationStr, int notificationId)
    {
        Debug.Log(notificationStr);
    }

    /// <summary>
    /// Cancelling empties only the recorded list.
    /// </summary>
    protected override void CancelLocalNotifications()
    {
        scheduled.Clear();
    }

    public override void InitializeNotifications()
    {
    }

    public override byte[] GetToken()
    {
        // There is no push token here: callers get null bytes and an empty string.
        return null;
    }

    public override string GetTokenString()
    {
        return string.Empty;
    }
}
