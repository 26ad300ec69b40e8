// Stands in for the phone's push notification service (local notifications scheduled for a later time), a plain
// stand-in: nothing is shown. It records the notifications it is asked to schedule, so a test can read them.
using System;
using System.Collections.Generic;

public static class PushNotifications
{
    public struct Scheduled
    {
        public string channel;
        public string message;
        public DateTime time;
    }

    static readonly List<Scheduled> s_Scheduled = new List<Scheduled>();

    // Schedules a notification to show at time.
    public static void Schedule(string channel, string message, DateTime time)
    {
        lock (s_Scheduled)
            s_Scheduled.Add(new Scheduled { channel = channel, message = message, time = time });
    }

    // The notifications scheduled so far, oldest first.
    public static List<Scheduled> All
    {
        get { lock (s_Scheduled) return new List<Scheduled>(s_Scheduled); }
    }

    public static void Reset()
    {
        lock (s_Scheduled)
            s_Scheduled.Clear();
    }
}
