// The game server's online content, written into a fresh state once (ServerState marks it "seeded"); afterwards it is
// only stored state, read by the channels and editable in state.json. IDs are the game content's (units T0000000N,
// items 100001/200001/300001, resources OIL/METAL/CURRENCY/CORES/BLUEPRINT).
//   event            the running event: eventInfo as the client reads it (GDEventInfo), five INCREMENTAL "BADGES" levels
//                    (first: the client's score), two of the score condition SCORE_REQUIREMENT
//   dropTables       tableID -> weighted entries {itemType 0 unit|1 item|3 resource, itemID, minValue, maxValue, weight}
//   loginCalendar    the daily login rewards, one per day of a 7-day cycle (DROPTABLE/DAILY_CALENDAR)
//   research         the research shop: slots per player list and the catalogue it is drawn from (BLUE_PRINT)
//   dailyAchievements the daily achievements; requirement grows by 1 per levelStep of the player's level
//   leaderboard      the season's end (weekly, Monday 00:00 UTC) and the cores won per final rank (upToRank)
//   players          a few other players: userName, their tank, last login and leaderboard standing
using System;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public static class ServerSeed
    {
        public static void Fill(JsonObject root, DateTime now)
        {
            string Time(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            void Add(string section, string json)
            {
                if (root[section] == null)
                    root[section] = JsonNode.Parse(json);
            }

            Add("event", $$"""
                {"eventID":"ANZAC","eventStart":"{{Time(now)}}","eventEnd":"{{Time(now.AddDays(90))}}","achievementEntry":[
                 {"title":"Bronze Badge","description":"Earn 5 badges","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"BADGES","incReq":5,"rewardType":3,"rewardID":"CURRENCY","rewardValue":500},
                 {"title":"Silver Badge","description":"Earn 15 badges","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"BADGES","incReq":15,"rewardType":1,"rewardID":"100001","rewardValue":1},
                 {"title":"Gold Badge","description":"Earn 40 badges","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"BADGES","incReq":40,"rewardType":4,"rewardID":"EVENT_CRATE","overrideDisplay":false,"imageOverride":"","quantityOverride":1},
                 {"title":"Platinum Badge","description":"Earn 80 badges","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"BADGES","incReq":80,"rewardType":3,"rewardID":"CORES","rewardValue":50},
                 {"title":"Anzac Legend","description":"Earn 150 badges","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"BADGES","incReq":150,"rewardType":0,"rewardID":"T00000004","rewardValue":1},
                 {"title":"Marksman","description":"Score 1000 points","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"SCORE_REQUIREMENT","incReq":1000,"rewardType":3,"rewardID":"OIL","rewardValue":200},
                 {"title":"Ace Gunner","description":"Score 5000 points","catImgID":"achievement_fallback","clearCondition":0,"conditionID":"SCORE_REQUIREMENT","incReq":5000,"rewardType":1,"rewardID":"200001","rewardValue":1}]}
                """);
            Add("dropTables", """
                {"SUPPLY_CRATE":[{"itemType":3,"itemID":"OIL","minValue":100,"maxValue":300,"weight":40},
                                 {"itemType":3,"itemID":"METAL","minValue":100,"maxValue":300,"weight":30},
                                 {"itemType":1,"itemID":"200001","minValue":1,"maxValue":1,"weight":20},
                                 {"itemType":0,"itemID":"T00000002","minValue":1,"maxValue":3,"weight":10}],
                 "EVENT_CRATE":[{"itemType":3,"itemID":"CORES","minValue":20,"maxValue":40,"weight":50},
                                {"itemType":1,"itemID":"300001","minValue":1,"maxValue":1,"weight":30},
                                {"itemType":0,"itemID":"T00000005","minValue":3,"maxValue":5,"weight":20}]}
                """);
            Add("loginCalendar", """
                [{"itemType":3,"itemID":"OIL","minValue":100,"maxValue":100},
                 {"itemType":3,"itemID":"CURRENCY","minValue":500,"maxValue":500},
                 {"itemType":3,"itemID":"METAL","minValue":200,"maxValue":200},
                 {"itemType":1,"itemID":"100001","minValue":1,"maxValue":1},
                 {"itemType":3,"itemID":"BLUEPRINT","minValue":5,"maxValue":5},
                 {"itemType":4,"itemID":"SUPPLY_CRATE","minValue":1,"maxValue":1},
                 {"itemType":0,"itemID":"T00000003","minValue":1,"maxValue":1}]
                """);
            Add("research", """
                {"slots":4,"catalogue":[{"tankId":"T00000001","blueprintCost":10,"currencyCost":1000},
                 {"tankId":"T00000002","blueprintCost":15,"currencyCost":1500},{"tankId":"T00000003","blueprintCost":25,"currencyCost":2500},
                 {"tankId":"T00000004","blueprintCost":40,"currencyCost":4000},{"tankId":"T00000005","blueprintCost":35,"currencyCost":3500},
                 {"tankId":"T00000006","blueprintCost":30,"currencyCost":3000}]}
                """);
            Add("dailyAchievements", """
                [{"achievementId":"conquest","title":"Conqueror","description":"Win {0} battles today","requirement":3,"levelStep":10},
                 {"achievementId":"ingenuity","title":"Inventor","description":"Add {0} units to your collection today","requirement":2,"levelStep":15},
                 {"achievementId":"valor","title":"Valiant","description":"Find {0} items today","requirement":2,"levelStep":15}]
                """);
            DateTime monday = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7);
            Add("leaderboard", $$"""
                {"seasonEnd":"{{Time(monday > now ? monday : monday.AddDays(7))}}","rewards":[{"upToRank":1,"cores":300},
                 {"upToRank":3,"cores":200},{"upToRank":10,"cores":100},{"upToRank":100,"cores":50}]}
                """);

            // name, tank, tank level, leaderboard points, ladder progress, hours since their last login
            var others = new (string, string, int, int, int, int)[]
            {
                ("Hartmann", "T00000004", 12, 4200, 9, 2), ("Sokolova", "T00000005", 9, 2600, 7, 5),
                ("Okafor", "T00000003", 7, 1500, 5, 20), ("Lindqvist", "T00000006", 5, 900, 4, 30), ("Tanaka", "T00000002", 3, 0, 1, 50),
            };
            JsonObject players = root["players"] as JsonObject ?? new JsonObject();
            root["players"] = players;
            foreach (var (name, tank, level, points, progress, hours) in others)
            {
                players["seed:" + name] = new JsonObject
                {
                    ["userName"] = name, ["tankID"] = tank, ["tankLevel"] = level, ["lastLogin"] = Time(now.AddHours(-hours)),
                    ["leaderboard"] = new JsonObject
                    {
                        ["userPt"] = points, ["curPlayerProgress"] = progress, ["lastResetDate"] = ServerState.Day(now), ["coreCount"] = 0,
                    },
                };
            }
            root["seeded"] = Time(now);
        }
    }
}
