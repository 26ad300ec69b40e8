/*
 * Stores progress for one conditionID in a shape set by clearCondition. BOOLEAN keeps a list of
 * tracker entries, one per achievement, and INCREMENTAL keeps a running curValue and curLevel. The
 * entry-based constructor, the JSON constructor and ToJSON all branch on the same condition, so
 * only that condition's fields are set, written and read back.
 */
using System.Collections.Generic;
using SimpleJSON;

public class GDEventTrackerBucket {
    public string conditionID;
    public GDEventEntry.CLEAR_CONDITION clearCondition;

    public List<GDEventTrackerEntry> trackerEntries;
    /// <summary>
    /// AchievementEventManager divides this by each entry's incReq to fill its progress bar, so one
    /// value drives every achievement that shares the ID.
    /// </summary>
    public int curValue;
    public int curLevel;

    public GDEventTrackerBucket(GDEventEntry entryInfo)
    {
        conditionID = entryInfo.conditionID;
        clearCondition = entryInfo.clearCondition;

        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            // The list is created only for BOOLEAN and stays null for INCREMENTAL buckets.
            trackerEntries = new List<GDEventTrackerEntry>();
        }
        else if (clearCondition == GDEventEntry.CLEAR_CONDITION.INCREMENTAL)
        {
            curLevel = 0;
            curValue = 0;
        }
    }
    public GDEventTrackerBucket(JSONNode nodeInfo)
    {
        conditionID = nodeInfo["conditionID"].Value;
        clearCondition = (GDEventEntry.CLEAR_CONDITION)nodeInfo["clearCondition"].AsInt;
        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            trackerEntries = new List<GDEventTrackerEntry>();
            // Reads nested tracker entries until it reaches an item with no conditionID.
            for (int i = 0; !string.IsNullOrEmpty((string)nodeInfo["trackerEntries"][i]["conditionID"]); i++)
            {
                trackerEntries.Add(new GDEventTrackerEntry(nodeInfo["trackerEntries"][i]));
            }
        }
        else if (clearCondition == GDEventEntry.CLEAR_CONDITION.INCREMENTAL)
        {
            curValue = nodeInfo["curValue"].AsInt;
            curLevel = nodeInfo["curLevel"].AsInt;
        }
    }
    public override string ToString()
    {
        return ToJSON().ToString();
    }

    public JSONNode ToJSON()
    {
        JSONNode retVal = new JSONClass();
        retVal["conditionID"] = conditionID;
        retVal["clearCondition"] = ((int)clearCondition).ToString();

        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            for (int i = 0; i < trackerEntries.Count; i++)
            {
                retVal["trackerEntries"][-1] = trackerEntries[i].ToJSON();
            }
        }
        else if (clearCondition == GDEventEntry.CLEAR_CONDITION.INCREMENTAL)
        {
            // The integers are saved as strings and read back with AsInt in the JSON constructor.
            retVal["curLevel"] = curLevel.ToString();
            retVal["curValue"] = curValue.ToString();
        }

        return retVal;
    }
}
