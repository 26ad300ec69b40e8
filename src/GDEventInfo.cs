/*
 * Holds an event's ID, its start and end strings and its achievements. The achievements are kept
 * both as an ordered list and grouped by conditionID in clearConditionDictionary. The JSON
 * constructor and FillTestData each add every entry to the list and to the bucket for its
 * conditionID, creating that bucket from the first entry seen with the ID. ToJSON writes only the
 * list, since parsing rebuilds the dictionary. CreatePlayerTracker makes a GDEventTracker from
 * this event.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Net.Security;
using SimpleJSON;

public class GDEventInfo {
    public string eventID;
    public string eventStart;
    public string eventEnd;

    public List<GDEventEntry> achievementEntry; // main source loaded from

    public Dictionary<string, GDEventBucket> clearConditionDictionary; //for faster lookup only

    public GDEventInfo()
    {
        eventID = "REQUIRED_FIELD";
        eventStart = "NOT_USED";
        eventEnd = "NOT_USED";
        achievementEntry = new List<GDEventEntry>();
        clearConditionDictionary = new Dictionary<string, GDEventBucket>();
    }
    public GDEventInfo(string dataInput)
    {
        var parsedData = JSON.Parse(dataInput); // convert input to json
        eventID = parsedData["eventID"].Value;
        eventStart = parsedData["eventStart"].Value;
        eventEnd = parsedData["eventEnd"].Value;

        achievementEntry = new List<GDEventEntry>();
        clearConditionDictionary = new Dictionary<string, GDEventBucket>(); // create evententry container

        // Reads array items by index and stops at the first index whose node text is empty, which
        // ends the loop past the last element.
        for (int i = 0; !string.IsNullOrEmpty(parsedData["achievementEntry"][i].ToString()); i++)
        {
            GDEventEntry entry = new GDEventEntry(parsedData["achievementEntry"][i].ToString());
            achievementEntry.Add(entry);
            // A bucket takes its clearCondition from the first entry with that conditionID; later
            // entries with the same ID join it whatever their own condition is.
            if (!clearConditionDictionary.ContainsKey(entry.conditionID))
            {
                clearConditionDictionary[entry.conditionID] = new GDEventBucket(entry);
            }
            clearConditionDictionary[entry.conditionID].eventEntries.Add(entry);
        }
    }
    public void FillTestData()
    {
        for (int i = 0; i < 5; i++)
        {
            GDEventEntry entry = new GDEventEntry();
            entry.conditionID = "incre_test";
            entry.incReq = 1 + 2*i; // 1 3 5 7 9
            achievementEntry.Add(entry);
            if (!clearConditionDictionary.ContainsKey(entry.conditionID))
            {
                clearConditionDictionary[entry.conditionID] = new GDEventBucket(entry);
            }
            clearConditionDictionary[entry.conditionID].eventEntries.Add(entry);
        }
    }
    public override string ToString()
    {
        return ToJSON().ToString();
    }


    public JSONNode ToJSON()
    {
        JSONNode retVal = new JSONClass();

        retVal["eventID"] = eventID;
        retVal["eventStart"] = eventStart;
        retVal["eventEnd"] = eventEnd;

        for (int i = 0; i < achievementEntry.Count; i++)
        {
            // Index -1 appends to the SimpleJSON array; each entry is turned into text and parsed
            // back into a node before it is added.
            retVal["achievementEntry"][-1] = JSON.Parse(achievementEntry[i].ToString());
        }

        return retVal;
    }

    public GDEventTracker CreatePlayerTracker()
    {
        return new GDEventTracker(this);
    }
}

/// <summary>
/// Groups event entries that share a conditionID; the constructor copies the ID and condition but
/// does not add the entry, so callers must add it to eventEntries themselves.
/// </summary>
public class GDEventBucket
{
    public string conditionID;
    public GDEventEntry.CLEAR_CONDITION clearCondition;

    public List<GDEventEntry> eventEntries;

    public GDEventBucket(GDEventEntry entry)
    {
        conditionID = entry.conditionID;
        clearCondition = entry.clearCondition;
        eventEntries = new List<GDEventEntry>();
    }
}
