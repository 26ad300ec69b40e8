// PVELB channel (WCFServerConnection's leaderboard operations). Each player's standing is their record's
// "leaderboard": {userPt, curPlayerProgress, lastResetDate, coreCount, tankID, tankLevel}; a new one starts at 0
// points, ladder progress 1, lastResetDate the day before (so it may reset at once). Ranks: players with points,
// most points first (then by name), rank 1..N; userPercentile = ceil(rank * 100 / N); unranked: rank and percentile -1.
// The season ends at the state's leaderboard "seasonEnd" (weekly, Monday 00:00 UTC): on the first request after it,
// every ranked player wins the cores of the first "rewards" row with upToRank >= their rank (kept in coreCount), all
// points go to 0, ladder progress to 1, and the next season ends a week on.
//   PVELB/GetPlayerData, PVELB/ResetPlayerData -> {"success":true,"userPt","userRank","curPlayerProgress",
//       "userPercentile","lastResetDate":"yyyyMMdd","coreCount"}; the reset (once per UTC day, while lastResetDate is
//       before today) sets the ladder progress back to 1 and lastResetDate to today, and answers "reset":true|false
//   PVELB/GetRemainingTime -> {"success":true,"remainingSeconds":seconds to the season's end}
//   PVELB/GetLeaderboardReward -> {"success":true,"coreCount":cores won} and the player's coreCount goes to 0
//   PVELB/GetPlayerRankData {startRank} -> {"success":true,"userData":[up to 4 x {"userName","tankID","tankLevel",
//       "userPt","userRank","curPlayerProgress","userPercentile"}]}  ranks startRank+1 .. startRank+4
//   PVELB/UpdatePlayerData {userName, tankID, tankLevel, userPt, curPlayerProgress, ...} (a ladder win) -> the
//       player's data as GetPlayerData; the points and progress are added, the tank kept for the ranks
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        JsonObject GetPlayerData(string userID, JsonObject request)
        {
            EndSeason();
            return PlayerStanding(userID);
        }

        JsonObject ResetPlayerData(string userID, JsonObject request)
        {
            EndSeason();
            JsonObject entry = Standing(userID);
            string today = ServerState.Day(DateTime.UtcNow);
            bool reset = string.CompareOrdinal(Text(entry, "lastResetDate"), today) < 0;
            if (reset)
            {
                entry["curPlayerProgress"] = 1;
                entry["lastResetDate"] = today;
            }
            JsonObject answer = PlayerStanding(userID);
            answer["reset"] = reset;
            return answer;
        }

        JsonObject GetRemainingTime(string userID, JsonObject request)
        {
            EndSeason();
            double seconds = (SeasonEnd() - DateTime.UtcNow).TotalSeconds;
            return new JsonObject { ["success"] = true, ["remainingSeconds"] = (int)Math.Max(0, seconds) };
        }

        JsonObject GetLeaderboardReward(string userID, JsonObject request)
        {
            EndSeason();
            JsonObject entry = Standing(userID);
            int cores = Int(entry, "coreCount");
            entry["coreCount"] = 0;
            state.Commit();
            return new JsonObject { ["success"] = true, ["coreCount"] = cores };
        }

        JsonObject GetPlayerRankData(string userID, JsonObject request)
        {
            EndSeason();
            List<KeyValuePair<string, JsonObject>> ranked = Ranked();
            int start = Math.Max(0, Int(request, "startRank"));
            JsonArray userData = new JsonArray();
            for (int i = start; i < ranked.Count && i < start + 4; i++)
            {
                JsonObject player = ranked[i].Value, entry = (JsonObject)player["leaderboard"];
                (string tankID, int tankLevel) = entry["tankID"] != null ? (Text(entry, "tankID"), Int(entry, "tankLevel")) : MainTank(player);
                userData.Add(new JsonObject
                {
                    ["userName"] = Text(player, "userName"), ["tankID"] = tankID, ["tankLevel"] = tankLevel,
                    ["userPt"] = Int(entry, "userPt"), ["userRank"] = i + 1, ["curPlayerProgress"] = Int(entry, "curPlayerProgress"),
                    ["userPercentile"] = Percentile(i + 1, ranked.Count),
                });
            }
            return new JsonObject { ["success"] = true, ["userData"] = userData };
        }

        JsonObject UpdatePlayerData(string userID, JsonObject request)
        {
            int points = Int(request, "userPt", -1), progress = Int(request, "curPlayerProgress", -1);
            if (points < 0 || progress < 0)
                return Fail("userPt and curPlayerProgress must be whole numbers >= 0");
            EndSeason();
            JsonObject player = state.Player(userID, true), entry = Standing(userID);
            entry["userPt"] = Int(entry, "userPt") + points;
            entry["curPlayerProgress"] = Int(entry, "curPlayerProgress") + progress;
            entry["tankID"] = Text(request, "tankID");
            entry["tankLevel"] = Int(request, "tankLevel");
            if (Text(player, "userName").Length == 0 && Text(request, "userName").Length > 0)
                player["userName"] = Text(request, "userName");
            return PlayerStanding(userID);
        }

        // The player's leaderboard record, made when absent (stored by the caller's Commit).
        JsonObject Standing(string userID)
        {
            JsonObject player = state.Player(userID, true);
            if (player["leaderboard"] is not JsonObject entry)
                player["leaderboard"] = entry = new JsonObject
                {
                    ["userPt"] = 0, ["curPlayerProgress"] = 1, ["lastResetDate"] = ServerState.Day(DateTime.UtcNow.AddDays(-1)), ["coreCount"] = 0,
                };
            return entry;
        }

        JsonObject PlayerStanding(string userID)
        {
            JsonObject entry = Standing(userID);
            state.Commit();
            List<KeyValuePair<string, JsonObject>> ranked = Ranked();
            int rank = ranked.FindIndex(p => p.Key == userID) + 1;
            return new JsonObject
            {
                ["success"] = true, ["userPt"] = Int(entry, "userPt"), ["userRank"] = rank > 0 ? rank : -1,
                ["curPlayerProgress"] = Int(entry, "curPlayerProgress"), ["userPercentile"] = rank > 0 ? Percentile(rank, ranked.Count) : -1,
                ["lastResetDate"] = Text(entry, "lastResetDate"), ["coreCount"] = Int(entry, "coreCount"),
            };
        }

        List<KeyValuePair<string, JsonObject>> Ranked()
        {
            return state.Players().Where(p => Int(p.Value["leaderboard"], "userPt") > 0)
                .OrderByDescending(p => Int(p.Value["leaderboard"], "userPt")).ThenBy(p => Text(p.Value, "userName"), StringComparer.Ordinal).ToList();
        }

        static int Percentile(int rank, int count)
        {
            return (rank * 100 + count - 1) / count;
        }

        DateTime SeasonEnd()
        {
            return DateTime.ParseExact(Text(state.Section("leaderboard"), "seasonEnd"), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        // Ends the season when its time has come: rewards by rank, then everyone starts again.
        void EndSeason()
        {
            DateTime end = SeasonEnd(), now = DateTime.UtcNow;
            if (now < end)
                return;
            List<KeyValuePair<string, JsonObject>> ranked = Ranked();
            JsonArray rewards = state.Section("leaderboard")["rewards"] as JsonArray ?? new JsonArray();
            for (int i = 0; i < ranked.Count; i++)
            {
                JsonNode row = rewards.FirstOrDefault(r => Int(r, "upToRank") >= i + 1);
                JsonObject entry = (JsonObject)ranked[i].Value["leaderboard"];
                entry["coreCount"] = Int(entry, "coreCount") + Int(row, "cores");
            }
            foreach (KeyValuePair<string, JsonObject> player in state.Players())
                if (player.Value["leaderboard"] is JsonObject entry)
                {
                    entry["userPt"] = 0;
                    entry["curPlayerProgress"] = 1;
                }
            while (end <= now)
                end = end.AddDays(7);
            state.Section("leaderboard")["seasonEnd"] = end.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            state.Commit();
        }
    }
}
