// DROPTABLE channel: DROPTABLE/TABLE_GET {tableID}.
//   tableID "DAILY_CALENDAR": the daily login reward. The first call of a UTC day moves the player's calendar
//     (player "loginCalendar": {lastDay: yyyyMMdd, progress}) one day on, back to day 1 after the last of the state's
//     "loginCalendar" days, and answers
//       {"success":true,"resultMsg":{"progress":N,"itemReward":{"itemType","itemID","minValue","maxValue"}}}
//     (N counts the days of this cycle, today's included; the reward is day N's). Later calls that day:
//       {"success":false,"message":"...","resultMsg":{"progress":N}}
//   any other tableID (a mail's itemContent): one entry drawn by weight from the state's "dropTables" table:
//       {"success":true,"resultMsg":{"itemReward":{"itemType","itemID","minValue","maxValue"}}}
//     or success false with a message when there is no such table.
using System;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        JsonObject TableGet(string userID, JsonObject request)
        {
            string tableID = Text(request, "tableID");
            if (tableID == "DAILY_CALENDAR")
                return DailyCalendar(userID);

            JsonArray table = (state.Root["dropTables"] as JsonObject)?[tableID] as JsonArray;
            int total = 0;
            foreach (JsonNode entry in table ?? new JsonArray())
                total += Math.Max(0, Int(entry, "weight"));
            if (total == 0)
                return Fail("no drop table " + tableID);

            int roll = Random.Shared.Next(total);
            foreach (JsonNode entry in table)
            {
                roll -= Math.Max(0, Int(entry, "weight"));
                if (roll < 0)
                    return new JsonObject { ["success"] = true, ["resultMsg"] = new JsonObject { ["itemReward"] = Reward(entry) } };
            }
            throw new InvalidOperationException("unreachable");
        }

        JsonObject DailyCalendar(string userID)
        {
            JsonArray days = state.Root["loginCalendar"] as JsonArray;
            if (days == null || days.Count == 0)
                return Fail("no login calendar");

            JsonObject calendar = Child(state.Player(userID, true), "loginCalendar");
            string today = ServerState.Day(DateTime.UtcNow);
            int progress = Int(calendar, "progress");
            if (Text(calendar, "lastDay") == today)
                return new JsonObject
                {
                    ["success"] = false, ["message"] = "today's login reward was already given",
                    ["resultMsg"] = new JsonObject { ["progress"] = progress },
                };

            progress = progress % days.Count + 1;
            calendar["progress"] = progress;
            calendar["lastDay"] = today;
            state.Commit();
            return new JsonObject
            {
                ["success"] = true,
                ["resultMsg"] = new JsonObject { ["progress"] = progress, ["itemReward"] = Reward(days[progress - 1]) },
            };
        }

        static JsonObject Reward(JsonNode entry)
        {
            return new JsonObject
            {
                ["itemType"] = Int(entry, "itemType"), ["itemID"] = Text(entry, "itemID"),
                ["minValue"] = Int(entry, "minValue"), ["maxValue"] = Int(entry, "maxValue"),
            };
        }
    }
}
