using System;
using UnityEngine;
using System.Globalization;

//The game's clock: UTC corrected by the server. Once the server's time is known (LogInUser's answer),
//GetUTCTime is that time plus the time passed since; before that it is the device's UTC time.
public class CustomTimeManager {

    /// <summary>
    /// Created eagerly: there is one clock for the whole game.
    /// </summary>
    private static CustomTimeManager curInstance = new CustomTimeManager();

    public static CustomTimeManager CurInstance
    {
        get { return curInstance; }
    }

    private object timeLock = new object();
    private bool serverTimeSet = false;
    private DateTime serverTimeAtLogin;
    private float loginRealtime;

    public DateTime GetUTCTime()
    {
        // The three fields change together under the lock, so a reader never sees a clock that is
        // only half set.
        lock (timeLock)
        {
            if (!serverTimeSet)
            {
                return DateTime.UtcNow;
            }

            // Time.realtimeSinceStartup ignores timeScale and pauses. Example: server 12:00:00 set
            // at realtime 30 s gives 12:01:05 at realtime 95 s.
            return serverTimeAtLogin + TimeSpan.FromSeconds(Time.realtimeSinceStartup - loginRealtime);
        }
    }

    //Seeds the clock with the server's UTC time (the answer of LogInUser).
    public void SetServerTime(DateTime serverTime)
    {
        lock (timeLock)
        {
            serverTimeAtLogin = DateTime.SpecifyKind(serverTime, DateTimeKind.Utc);
            loginRealtime = Time.realtimeSinceStartup;
            serverTimeSet = true;
        }
    }

    //Parses the server's time, yyyy-MM-ddTHH:mm:ss (UTC), as a UTC DateTime.
    public static DateTime ParseISO8601Time(string rawTime)
    {
        // Text with no offset is taken as UTC; text with an offset is converted to UTC. Anything
        // else throws FormatException.
        return DateTime.ParseExact(rawTime.Trim(), new string[] { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK" },
            CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }
}
