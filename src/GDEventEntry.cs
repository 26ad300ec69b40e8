/*
 * Describes one event achievement and converts it to and from SimpleJSON text. The parameterless
 * constructor fills in placeholder defaults. The string constructor parses JSON: it reads incReq
 * only for INCREMENTAL, rewardValue only for UNIT, ITEM or RESOURCE, and the override fields only
 * for DROPTABLE, and sets the skipped fields to zero or empty. ToString writes those keys under
 * the same conditions, storing enums as integer strings, so its output parses back with the string
 * constructor. GDEventInfo groups these entries by conditionID, and GDEventTracker builds its
 * progress buckets from them.
 */
using System;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Net.Security;
using SimpleJSON;


public class GDEventEntry
{ // subject to change!
    /// <summary>
    /// Stored in JSON by ordinal, INCREMENTAL as 0 and BOOLEAN as 1, so reordering the members
    /// changes the meaning of saved data.
    /// </summary>
    public enum CLEAR_CONDITION { INCREMENTAL, BOOLEAN };
    /// <summary>
    /// Also stored by ordinal, from UNIT 0 to MED_KIT 5; UNKNOWN and MED_KIT entries parse with
    /// rewardValue 0 and no drop-table overrides.
    /// </summary>
    public enum REWARD_TYPE { UNIT, ITEM, UNKNOWN, RESOURCE, DROPTABLE, MED_KIT };

    #region attributes_definition
    public string title;
    public string description;
    public string catImgID;

    public CLEAR_CONDITION clearCondition;
    public string conditionID;
    public int incReq; // only used if clear condition is INCREMENTAL

    public REWARD_TYPE rewardType;
    public string rewardID;
    public int rewardValue; // only used if REWARD_TYPE == UNIT || REWARD_TYPE == ITEM || REWARD_TYPE == RESOURCE

    // droptable overrides
    public bool overrideDisplay; // whether to override display in 'you obtain' screen
    public string imageOverride;
    public int quantityOverride;

    #endregion

    public GDEventEntry()
    {
        title = "REQUIRED_FIELD";
        description = "REQUIRED_FIELD";
        catImgID = "REQUIRED_FIELD";
        clearCondition = CLEAR_CONDITION.INCREMENTAL;
        conditionID = "REQUIRED_FIELD";
        incReq = 1;
        rewardType = REWARD_TYPE.UNIT;
        rewardID = "achievement_fallback";
        rewardValue = 1;
        overrideDisplay = false;
        imageOverride = String.Empty;
        quantityOverride = 1;
    }
    public GDEventEntry(string input)
    {
        var parsedData = JSON.Parse(input); // convert input to json

        title = parsedData["title"].Value;
        description = parsedData["description"].Value;
        catImgID = parsedData["catImgID"].Value;
        // The stored integer is cast straight to the enum; for example "1" becomes BOOLEAN, which
        // makes incReq 0 below.
        clearCondition = (CLEAR_CONDITION)(parsedData["clearCondition"].AsInt);
        conditionID = parsedData["conditionID"].Value;
        if (clearCondition == CLEAR_CONDITION.INCREMENTAL)
        {
            incReq = parsedData["incReq"].AsInt;
        }
        else
        {
            incReq = 0;
        }
        rewardType = (REWARD_TYPE)(parsedData["rewardType"].AsInt);
        rewardID = parsedData["rewardID"].Value;
        // For example a rewardType of 3 (RESOURCE) reads rewardValue, while 4 (DROPTABLE) sets it
        // to 0 and reads the override fields instead.
        if (rewardType == REWARD_TYPE.UNIT || rewardType == REWARD_TYPE.ITEM || rewardType == REWARD_TYPE.RESOURCE)
        {
            rewardValue = parsedData["rewardValue"].AsInt;
        }
        else
        {
            rewardValue = 0;
        }
        if (rewardType == REWARD_TYPE.DROPTABLE)
        {
            overrideDisplay = parsedData["overrideDisplay"].AsBool;
            imageOverride = parsedData["imageOverride"].Value;
            quantityOverride = parsedData["quantityOverride"].AsInt;
        }
        else
        {
            overrideDisplay = false;
            imageOverride = String.Empty;
            quantityOverride = 0;
        }
    }

    public override string ToString()
    {
        var jsonData = new JSONClass();

        jsonData["title"] = title;
        jsonData["description"] = description;
        jsonData["catImgID"] = catImgID;
        // Written as the ordinal in string form so the parser can read it back with AsInt.
        jsonData["clearCondition"] = ((int)clearCondition).ToString();
        jsonData["conditionID"] = conditionID;
        if (clearCondition == CLEAR_CONDITION.INCREMENTAL)
        {
            jsonData["incReq"] = incReq.ToString();
        }
        jsonData["rewardType"] = ((int)rewardType).ToString();
        jsonData["rewardID"] = rewardID;
        if (rewardType == REWARD_TYPE.DROPTABLE)
        {
            // bool.ToString writes "True" or "False", and the parsing constructor reads this key
            // back with AsBool.
            jsonData["overrideDisplay"] = overrideDisplay.ToString();
            jsonData["imageOverride"] = imageOverride.ToString();
            jsonData["quantityOverride"] = quantityOverride.ToString();
        }
        else if (rewardType == REWARD_TYPE.UNIT || rewardType == REWARD_TYPE.ITEM || rewardType == REWARD_TYPE.RESOURCE)
        {
            jsonData["rewardValue"] = rewardValue.ToString();
        }


        return jsonData.ToString();

    }
}
