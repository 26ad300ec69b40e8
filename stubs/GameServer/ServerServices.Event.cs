// EVENT channel: the running event (state "event", GDEventInfo's shape) and each player's progress in it
// (player "event": {eventID: {conditionID: {curValue, curLevel}}}). A condition's level is how many of its
// INCREMENTAL entries (in the event's order) have incReq <= curValue; the stored level never goes down.
//   EVENT/eventInfoForUser ->
//     {"success":true,"resultMsg":{"events":[{"eventInfo":<the event>,
//       "userInfo":{"eventIDRef":ID,"progressEntries":[{"conditionID","clearCondition":0,"curValue","curLevel"}]}}]}}
//     one progress entry per condition, in the order of the event's entries ("BADGES" first)
//   EVENT/logEventProgress {updateRequest:{conditionID, increValue}} ->
//     {"success":true,"eventResponses":{"resultMsg":[{"trackerBucket":{"conditionID","curValue","curLevel"}}]}}
//   Either fails (success false, message) outside the event's eventStart..eventEnd; logEventProgress also for an
//   unknown condition or an increValue that is not a whole number >= 0.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        JsonObject EventInfoForUser(string userID, JsonObject request)
        {
            JsonObject ev = RunningEvent();
            if (ev == null)
                return Fail("no event is running");

            JsonArray progressEntries = new JsonArray();
            foreach (string conditionID in EventConditions(ev))
                progressEntries.Add(EventProgress(userID, ev, conditionID));
            state.Commit();

            JsonObject userInfo = new JsonObject { ["eventIDRef"] = Text(ev, "eventID"), ["progressEntries"] = progressEntries };
            JsonObject events = new JsonObject { ["events"] = new JsonArray(new JsonObject { ["eventInfo"] = ev.DeepClone(), ["userInfo"] = userInfo }) };
            return new JsonObject { ["success"] = true, ["resultMsg"] = events };
        }

        JsonObject LogEventProgress(string userID, JsonObject request)
        {
            JsonObject ev = RunningEvent();
            if (ev == null)
                return Fail("no event is running");
            JsonObject update = request["updateRequest"] as JsonObject;
            string conditionID = Text(update, "conditionID");
            int increase = Int(update, "increValue", -1);
            if (!EventConditions(ev).Contains(conditionID))
                return Fail("the event has no condition " + conditionID);
            if (increase < 0)
                return Fail("increValue is not a whole number >= 0");

            JsonObject progress = Child(Child(Child(state.Player(userID, true), "event"), Text(ev, "eventID")), conditionID);
            progress["curValue"] = Int(progress, "curValue") + increase;
            JsonObject bucket = EventProgress(userID, ev, conditionID);
            state.Commit();

            bucket.Remove("clearCondition");
            JsonObject results = new JsonObject { ["resultMsg"] = new JsonArray(new JsonObject { ["trackerBucket"] = bucket }) };
            return new JsonObject { ["success"] = true, ["eventResponses"] = results };
        }

        // The event, while now is within its eventStart..eventEnd.
        JsonObject RunningEvent()
        {
            string now = ServerState.Now();
            JsonObject ev = state.Root["event"] as JsonObject;
            if (ev == null || string.CompareOrdinal(now, Text(ev, "eventStart")) < 0 || string.CompareOrdinal(now, Text(ev, "eventEnd")) > 0)
                return null;
            return ev;
        }

        // The event's INCREMENTAL conditions, in the order of its entries.
        static List<string> EventConditions(JsonObject ev)
        {
            List<string> conditions = new List<string>();
            foreach (JsonNode entry in ev["achievementEntry"] as JsonArray ?? new JsonArray())
                if (Int(entry, "clearCondition") == 0 && !conditions.Contains(Text(entry, "conditionID")))
                    conditions.Add(Text(entry, "conditionID"));
            return conditions;
        }

        // The player's progress in one condition, its level brought up to its value (stored).
        JsonObject EventProgress(string userID, JsonObject ev, string conditionID)
        {
            JsonObject progress = Child(Child(Child(state.Player(userID, true), "event"), Text(ev, "eventID")), conditionID);
            int value = Int(progress, "curValue");
            int level = 0;
            foreach (JsonNode entry in ev["achievementEntry"] as JsonArray)
                if (Text(entry, "conditionID") == conditionID && Int(entry, "clearCondition") == 0 && Int(entry, "incReq") <= value)
                    level++;
            progress["curValue"] = value;
            progress["curLevel"] = System.Math.Max(level, Int(progress, "curLevel"));
            return new JsonObject
            {
                ["conditionID"] = conditionID, ["clearCondition"] = 0, ["curValue"] = value, ["curLevel"] = Int(progress, "curLevel"),
            };
        }
    }
}
