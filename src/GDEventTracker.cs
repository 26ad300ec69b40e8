/*
 * Holds a player's progress for one event as one GDEventTrackerBucket for each distinct
 * conditionID. Building from GDEventInfo creates the buckets in order of each ID's first
 * appearance and adds a GDEventTrackerEntry for each BOOLEAN entry; the string constructor and
 * ToJSON read and write the same layout.
 */
using System.Collections.Generic;
using SimpleJSON;

public class GDEventTracker {
    public string eventIDRef; // copied from GDEventInfo.eventID
    public List<GDEventTrackerBucket> progressEntries;

    public GDEventTracker(GDEventInfo eventInfo)
    {
        eventIDRef = eventInfo.eventID;
        progressEntries = new List<GDEventTrackerBucket>();

        for (int i = 0; i < eventInfo.achievementEntry.Count; i++)
        {
            // For entries with IDs a, b, a this gives two buckets, and the third entry finds index
            // 0 again instead of adding a bucket.
            int index = progressEntries.FindIndex(x => x.conditionID == eventInfo.achievementEntry[i].conditionID);

            if (index < 0)
            {
                index = progressEntries.Count;
                progressEntries.Add(new GDEventTrackerBucket(eventInfo.achievementEntry[i]));
            }

            // Only BOOLEAN entries get their own tracker entry; INCREMENTAL progress sits in the
            // bucket's curValue and curLevel.
            if (eventInfo.achievementEntry[i].clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
                    progressEntries[index].trackerEntries.Add(new GDEventTrackerEntry(eventInfo.achievementEntry[i]));
        }
    }

    public GDEventTracker(string input)
    {// de-serialized
        var parsedData = JSON.Parse(input); // convert input to json

        eventIDRef = parsedData["eventIDRef"].Value;
        progressEntries = new List<GDEventTrackerBucket>();
        // Stops at the first array item that has no conditionID, which marks the end of the saved
        // list.
        for (int i = 0; !string.IsNullOrEmpty((string)parsedData["progressEntries"][i]["conditionID"]); i++)
        {
            progressEntries.Add(new GDEventTrackerBucket(parsedData["progressEntries"][i]));
        }
    }

    public override string ToString()
    {
        return ToJSON().ToString();
    }

    public JSONNode ToJSON()
    {
        JSONNode retVal = new JSONClass();
        retVal["eventIDRef"] = eventIDRef;

        for (int i = 0; i < progressEntries.Count; i++)
        {
            retVal["progressEntries"][-1] = progressEntries[i].ToJSON();
        }

        return retVal;
    }
}
