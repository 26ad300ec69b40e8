using System;
using UnityEngine;

//Wraps the phone's push notification service: schedules a notification to show at a given time.
//Always there: ResourceData calls CurInstance without checking it.
public class PushNotificationSystem
{
    static readonly PushNotificationSystem curInstance = new PushNotificationSystem();

    public static PushNotificationSystem CurInstance { get { return curInstance; } }

    public void SendNotification(string channel, string message, DateTime notificationTime)
    {
        PushNotifications.Schedule(channel, message, notificationTime);
    }
}
