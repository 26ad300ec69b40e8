/*
 * Records whether one BOOLEAN achievement is done for a player. It copies the title, condition ID
 * and condition from its GDEventEntry so it can be serialized on its own. It can be built from an
 * entry, a parsed JSON node or a JSON string; the two JSON constructors read the same fields and
 * restore trackerBool only for BOOLEAN.
 */
using SimpleJSON;

public class GDEventTrackerEntry {
    public string titleRef; // copied from GDEventEntry.title
    public string conditionID; // copied from GDEventEntry.conditionID
    public GDEventEntry.CLEAR_CONDITION clearCondition;

    /// <summary>
    /// Set to 0 only by the entry constructor, and never written by ToJSON.
    /// </summary>
    public int trackerValue;
    /// <summary>
    /// Written by ToJSON for BOOLEAN entries, but neither JSON constructor reads it back.
    /// </summary>
    public string clearStrTag;
    public bool trackerBool;

    public GDEventTrackerEntry(GDEventEntry eventEntry)
    {
        titleRef = eventEntry.title;
        conditionID = eventEntry.conditionID;
        clearCondition = eventEntry.clearCondition; // copied inorder to generate json without access to GDEventEntry

        trackerValue = 0;
        trackerBool = false;
    }
    public GDEventTrackerEntry(JSONNode parsedData)
    {
        titleRef = parsedData["titleRef"].Value;
        conditionID = parsedData["conditionID"].Value;
        clearCondition = (GDEventEntry.CLEAR_CONDITION)parsedData["clearCondition"].AsInt;

        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            trackerBool = parsedData["trackerBool"].AsBool;
        }
    }
    public GDEventTrackerEntry(string input)
    { // de-serialize
        var parsedData = JSON.Parse(input); // convert input to json
        titleRef = parsedData["titleRef"].Value;
        conditionID = parsedData["conditionID"].Value;
        clearCondition = (GDEventEntry.CLEAR_CONDITION)parsedData["clearCondition"].AsInt;

        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            trackerBool = parsedData["trackerBool"].AsBool;
        }
    }

    public override string ToString()
    {
        return ToJSON().ToString();
    }

    public JSONNode ToJSON()
    {
        JSONNode retVal = new JSONClass();
        retVal["titleRef"] = titleRef;
        retVal["conditionID"] = conditionID;
        retVal["clearCondition"] = ((int)clearCondition).ToString(); // ToString because naively passing ENUM causes error if nested object is double serialized

        if (clearCondition == GDEventEntry.CLEAR_CONDITION.BOOLEAN)
        {
            retVal["clearStrTag"] = clearStrTag;
            // Saved as "True" or "False" by bool.ToString and read back with AsBool.
            retVal["trackerBool"] = trackerBool.ToString();
        }
        return retVal;
    }

}
