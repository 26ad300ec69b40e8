// Stand-in for the game server's IArmorBlitzServerServices operations: LogInUser and SendServerRequest.
//
// LogInUser(userEmail, loginTime) records the login and answers the server's UTC time as yyyy-MM-ddTHH:mm:ss.
//
// SendServerRequest(request): the request is the JSON that the game's ServerRequestData writes,
// {"requestID": channel, "method": ..., "userID": UserData.userEmail, ...fields}; fields arrive as text.
// The answer is always a JSON object with "success" (true or false; a failure carries "message"), never a JSON null.
// Requests are dispatched by channel/method to one method each (the table in the constructor); every answer is
// computed from the stored state (ServerState) and the request. An unknown channel/method, and a request that
// breaks a handler (e.g. a hand-edited state), answer success false.
// The channels' answers are described at the top of their files (ServerServices.*.cs).
//
// SAVE channel (WCFServerConnection's save and load of a player's save):
//   SAVE/SavePlayerData {saveData:"<UserData.convert_save_file_S_JSON() text>"}
//     -> {"success":true,"saveFileVer":N}  the text is stored as the user's save (and its userName as the player's
//        name); N is its saveFileVer (-1 if it has none)
//   SAVE/LoadPlayerData -> {"success":true,"saveData":"<stored save text>","saveFileVer":N}
//     -> {"success":false,"noSave":true,"message":"..."}  when the user has no save yet (a new player)
//
// EXCEPTION channel: EXCEPTION/LogException {userName, message, exception} -> {"success":true,"logged":N}
//   stored in the state's "exceptions" list (the newest 200 are kept); N is the count kept.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        delegate JsonObject RequestHandler(string userID, JsonObject request);

        // Answers keep quotes and markup as they are (the SOAP layer escapes them for XML).
        public static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly ServerState state;
        readonly Dictionary<string, RequestHandler> handlers;

        public ServerServices(ServerState state)
        {
            this.state = state;
            handlers = new Dictionary<string, RequestHandler>
            {
                ["SAVE/SavePlayerData"] = SavePlayerData,
                ["SAVE/LoadPlayerData"] = LoadPlayerData,
                ["EVENT/eventInfoForUser"] = EventInfoForUser,
                ["EVENT/logEventProgress"] = LogEventProgress,
                ["DROPTABLE/TABLE_GET"] = TableGet,
                ["ACHIEVEMENTS/LogDailyAchievement"] = LogDailyAchievement,
                ["ACHIEVEMENTS/GetDailyAchievementsForUser"] = GetDailyAchievementsForUser,
                ["BLUE_PRINT/GetTanks"] = GetTanks,
                ["BLUE_PRINT/BuyTank"] = BuyTank,
                ["FRIENDS/GetUserFriendData"] = GetUserFriendData,
                ["FRIENDS/SendFriendRequest"] = SendFriendRequest,
                ["FRIENDS/ConfirmFriendRequest"] = ConfirmFriendRequest,
                ["FRIENDS/RejectFriendRequest"] = RejectFriendRequest,
                ["FRIENDS/DeleteFriendRequest"] = DeleteFriendRequest,
                ["PVELB/GetPlayerData"] = GetPlayerData,
                ["PVELB/ResetPlayerData"] = ResetPlayerData,
                ["PVELB/GetRemainingTime"] = GetRemainingTime,
                ["PVELB/GetLeaderboardReward"] = GetLeaderboardReward,
                ["PVELB/GetPlayerRankData"] = GetPlayerRankData,
                ["PVELB/UpdatePlayerData"] = UpdatePlayerData,
                ["EXCEPTION/LogException"] = LogException,
            };
        }

        public string LogInUser(string userEmail, DateTime loginTime)
        {
            string now = ServerState.Now();
            if (!string.IsNullOrEmpty(userEmail))
            {
                lock (state.Sync)
                {
                    JsonObject player = state.Player(userEmail, true);
                    player["lastLogin"] = now;
                    state.Commit();
                }
            }
            return now;
        }

        public string SendServerRequest(string requestText)
        {
            JsonObject request;
            try
            {
                request = JsonNode.Parse(requestText) as JsonObject;
            }
            catch (JsonException e)
            {
                return Fail("request is not JSON: " + e.Message).ToJsonString(JsonOut);
            }
            if (request == null)
                return Fail("request is not a JSON object").ToJsonString(JsonOut);

            string name = Text(request, "requestID") + "/" + Text(request, "method");
            string userID = Text(request, "userID");

            JsonObject answer;
            if (!handlers.TryGetValue(name, out RequestHandler handler))
                answer = Fail("unknown request " + name);
            else if (userID.Length == 0 && name != "EXCEPTION/LogException")
                answer = Fail("no userID");
            else
            {
                try
                {
                    lock (state.Sync)
                        answer = handler(userID, request);
                }
                catch (Exception e)
                {
                    answer = Fail(name + " failed: " + e.Message);
                }
            }
            return answer.ToJsonString(JsonOut);
        }

        // SAVE: a player's save, stored as the text the game sent.
        JsonObject SavePlayerData(string userID, JsonObject request)
        {
            string saveData = Text(request, "saveData");
            if (saveData.Length == 0)
                return Fail("no saveData");
            JsonObject save = ParseSave(saveData);
            int version = save == null ? -1 : Int(save, "saveFileVer", -1);
            JsonObject player = state.Player(userID, true);
            player["save"] = saveData;
            player["saveFileVer"] = version;
            player["saveTime"] = ServerState.Now();
            string userName = save == null ? "" : Text(save, "userName");
            if (userName.Length > 0 && userName != "NULL")
                player["userName"] = userName;
            state.Commit();
            return new JsonObject { ["success"] = true, ["saveFileVer"] = version };
        }

        JsonObject LoadPlayerData(string userID, JsonObject request)
        {
            JsonObject player = state.Player(userID, false);
            string saveData = player == null ? "" : Text(player, "save");
            if (saveData.Length == 0)
                return new JsonObject { ["success"] = false, ["noSave"] = true, ["message"] = "no save for " + userID };
            return new JsonObject { ["success"] = true, ["saveData"] = saveData, ["saveFileVer"] = Int(player, "saveFileVer", -1) };
        }

        JsonObject LogException(string userID, JsonObject request)
        {
            JsonArray exceptions = state.Root["exceptions"] as JsonArray ?? new JsonArray();
            state.Root["exceptions"] = exceptions;
            exceptions.Add(new JsonObject
            {
                ["time"] = ServerState.Now(), ["userID"] = userID, ["userName"] = Text(request, "userName"),
                ["message"] = Text(request, "message"), ["exception"] = Text(request, "exception"),
            });
            while (exceptions.Count > 200)
                exceptions.RemoveAt(0);
            state.Commit();
            return new JsonObject { ["success"] = true, ["logged"] = exceptions.Count };
        }

        static JsonObject ParseSave(string saveData)
        {
            try
            {
                return JsonNode.Parse(saveData) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // A field's text: a string's value, another value's JSON, "" when absent.
        static string Text(JsonNode node, string key)
        {
            JsonNode value = node?[key];
            if (value == null)
                return string.Empty;
            if (value is JsonValue v && v.TryGetValue(out string s))
                return s;
            return value.ToJsonString(JsonOut);
        }

        // A field's whole number, given as a number or as text (the game sends text); fallback when absent or not one.
        static int Int(JsonNode node, string key, int fallback = 0)
        {
            return int.TryParse(Text(node, key), out int value) ? value : fallback;
        }

        // The child object under key, made when absent.
        static JsonObject Child(JsonObject node, string key)
        {
            if (node[key] is JsonObject child)
                return child;
            child = new JsonObject();
            node[key] = child;
            return child;
        }

        static JsonObject Fail(string message)
        {
            return new JsonObject { ["success"] = false, ["message"] = message };
        }
    }
}
