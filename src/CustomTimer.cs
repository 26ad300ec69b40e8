/*
 * Keeps a timed window as two UTC instants, each held both as a six-integer structure for saving
 * and as a DateTime for arithmetic. Each constructor fills all four fields from one input form.
 * The end check and the remaining time compare the end DateTime against CustomTimeManager's
 * current UTC time.
 */
using System;
using System.Globalization;

//A start/end pair of UTC times kept both as the save file's six-field structure and as DateTime.
//"Now" is always CustomTimeManager's server-corrected UTC time.
public class CustomTimer {

    public struct CustomTimeStruct
    {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;

        public CustomTimeStruct(DateTime inputTime)
        {
            // Converting first makes a Local input store its UTC fields.
            inputTime = as_utc(inputTime);

            year = inputTime.Year;
            month = inputTime.Month;
            day = inputTime.Day;
            hour = inputTime.Hour;
            minute = inputTime.Minute;
            second = inputTime.Second;
        }
    }

    private CustomTimeStruct timeStart;
    private CustomTimeStruct timeEnd;

    private DateTime systemTimeStart;
    private DateTime systemTimeEnd;

    public CustomTimeStruct TimeStart
    {
        get { return timeStart; }
    }

    public CustomTimeStruct TimeEnd
    {
        get { return timeEnd; }
    }

    public DateTime SystemTimeStart
    {
        get { return systemTimeStart; }
    }

    public DateTime SystemTimeEnd
    {
        get { return systemTimeEnd; }
    }

    public CustomTimer(CustomTimeStruct startTime, CustomTimeStruct endTime)
    {
        timeStart = startTime;
        timeEnd = endTime;

        systemTimeStart = convert_to_system_struct(startTime);
        systemTimeEnd = convert_to_system_struct(endTime);
    }

    public CustomTimer(DateTime startTime, DateTime endTime)
    {
        timeStart = convert_to_my_structure(startTime);
        timeEnd = convert_to_my_structure(endTime);

        // The DateTime copy keeps milliseconds that the structure drops, so the two forms can
        // differ by under a second.
        systemTimeStart = as_utc(startTime);
        systemTimeEnd = as_utc(endTime);
    }

    public bool check_time_ended()
    {
        // The timer counts as ended from the exact end instant on.
        return CustomTimeManager.CurInstance.GetUTCTime() >= systemTimeEnd;
    }

    public TimeSpan get_time_remaining()
    {
        TimeSpan remaining = systemTimeEnd - CustomTimeManager.CurInstance.GetUTCTime();

        // Example: end 10:00:00 and now 10:00:05 give minus five seconds, which is returned as
        // zero.
        if (remaining < TimeSpan.Zero)
        {
            return TimeSpan.Zero;
        }

        return remaining;
    }

    //Times are UTC; a local time is converted.
    private static DateTime as_utc(DateTime inputTime)
    {
        if (inputTime.Kind == DateTimeKind.Local)
        {
            return inputTime.ToUniversalTime();
        }

        // An Unspecified time is only relabelled as UTC, not shifted; a Utc time passes unchanged.
        return DateTime.SpecifyKind(inputTime, DateTimeKind.Utc);
    }

    public static CustomTimeStruct convert_to_my_structure(DateTime inputTime)
    {
        return new CustomTimeStruct(inputTime);
    }

    //Throws on a structure that holds no date (all zero, as an unset save field is).
    public static DateTime convert_to_system_struct(CustomTimeStruct inputTime)
    {
        return new DateTime(inputTime.year, inputTime.month, inputTime.day, inputTime.hour, inputTime.minute, inputTime.second, DateTimeKind.Utc);
    }

    //Time passed since the input time.
    public static TimeSpan get_time_counter(CustomTimeStruct inputTime)
    {
        // The result is negative when the input lies in the future.
        return CustomTimeManager.CurInstance.GetUTCTime() - convert_to_system_struct(inputTime);
    }

    public static string get_string_representation(TimeSpan inputSpan)
    {
        if (inputSpan < TimeSpan.Zero)
        {
            inputSpan = TimeSpan.Zero;
        }

        // Casting TotalHours keeps hours past a day: 1 day 2 h 3 min 4 s gives "26:03:04". The
        // "00" format pads to two digits but allows more, as in "100".
        return ((int)inputSpan.TotalHours).ToString("00", CultureInfo.InvariantCulture) + ":" + inputSpan.Minutes.ToString("00", CultureInfo.InvariantCulture) + ":" + inputSpan.Seconds.ToString("00", CultureInfo.InvariantCulture);
    }
}
