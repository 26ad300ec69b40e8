// ACHIEVEMENTS channel: the daily achievements (state "dailyAchievements") and what each player logged today
// (player "dailyAchievements": {day: yyyyMMdd, achievements: {achievementId: {requirement, progress}}}). A new UTC
// day starts the player's list again; each requirement is fixed at the day's first request:
// requirement + playerLevel / levelStep. Descriptions have {0} replaced by the requirement.
//   ACHIEVEMENTS/LogDailyAchievement {achievementId, completed (a count), playerLevel}
//     -> {"success":true,"achievementId","title","description"}  when this call completes that daily achievement
//     -> {"success":false,"message","achievementId","progress","requirement"}  otherwise (also for an unknown id)
//   ACHIEVEMENTS/GetDailyAchievementsForUser {playerLevel}  (the answer written atop src/AchievementsInitializer.cs)
//     -> {"success":true,"achievements":[{"achievementId","title","description","progress","requirement","completed"}]}
//        progress capped at requirement; completed true once progress reached it
using System;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        JsonObject LogDailyAchievement(string userID, JsonObject request)
        {
            string achievementId = Text(request, "achievementId");
            int count = Int(request, "completed", -1);
            JsonObject today = DailyAchievements(userID, Int(request, "playerLevel"));
            if (today[achievementId] is not JsonObject achievement)
                return Fail("no daily achievement " + achievementId);
            if (count < 0)
                return Fail("completed is not a whole number >= 0");

            int requirement = Int(achievement, "requirement");
            int before = Int(achievement, "progress");
            achievement["progress"] = before + count;
            state.Commit();

            if (before < requirement && before + count >= requirement)
            {
                JsonNode definition = DailyDefinition(achievementId);
                return new JsonObject
                {
                    ["success"] = true, ["achievementId"] = achievementId, ["title"] = Text(definition, "title"),
                    ["description"] = string.Format(Text(definition, "description"), requirement),
                };
            }
            return new JsonObject
            {
                ["success"] = false, ["message"] = before >= requirement ? "already completed today" : "not completed yet",
                ["achievementId"] = achievementId, ["progress"] = before + count, ["requirement"] = requirement,
            };
        }

        JsonObject GetDailyAchievementsForUser(string userID, JsonObject request)
        {
            JsonObject today = DailyAchievements(userID, Int(request, "playerLevel"));
            state.Commit();

            JsonArray list = new JsonArray();
            foreach (JsonNode definition in state.Root["dailyAchievements"] as JsonArray ?? new JsonArray())
            {
                JsonObject achievement = (JsonObject)today[Text(definition, "achievementId")];
                int requirement = Int(achievement, "requirement");
                int progress = Math.Min(Int(achievement, "progress"), requirement);
                list.Add(new JsonObject
                {
                    ["achievementId"] = Text(definition, "achievementId"), ["title"] = Text(definition, "title"),
                    ["description"] = string.Format(Text(definition, "description"), requirement),
                    ["progress"] = progress, ["requirement"] = requirement, ["completed"] = requirement > 0 && progress >= requirement,
                });
            }
            return new JsonObject { ["success"] = true, ["achievements"] = list };
        }

        // The player's daily achievements of today, each made with its requirement when first asked for today.
        JsonObject DailyAchievements(string userID, int playerLevel)
        {
            JsonObject daily = Child(state.Player(userID, true), "dailyAchievements");
            string day = ServerState.Day(DateTime.UtcNow);
            if (Text(daily, "day") != day)
            {
                daily["day"] = day;
                daily["achievements"] = new JsonObject();
            }
            JsonObject today = Child(daily, "achievements");
            foreach (JsonNode definition in state.Root["dailyAchievements"] as JsonArray ?? new JsonArray())
            {
                if (today[Text(definition, "achievementId")] != null)
                    continue;
                int requirement = Int(definition, "requirement") + Math.Max(0, playerLevel) / Math.Max(1, Int(definition, "levelStep", 1));
                today[Text(definition, "achievementId")] = new JsonObject { ["requirement"] = requirement, ["progress"] = 0 };
            }
            return today;
        }

        JsonNode DailyDefinition(string achievementId)
        {
            foreach (JsonNode definition in state.Root["dailyAchievements"] as JsonArray ?? new JsonArray())
                if (Text(definition, "achievementId") == achievementId)
                    return definition;
            return null;
        }
    }
}
