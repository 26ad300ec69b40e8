// Stand-in for the game server's IArmorBlitzServerServices operations: LogInUser and SendServerRequest.
//
// LogInUser(userEmail, loginTime) records the login and answers the server's UTC time as yyyy-MM-ddTHH:mm:ss.
//
// SendServerRequest(request): the request is the JSON that the game's ServerRequestData writes,
// {"requestID": channel, "method": ..., "userID": UserData.userEmail, ...fields}; the answer is always a JSON
// object with "success" (true or false; a failure carries "message"). Requests are dispatched by channel
// (requestID) to one method each (see Channels); an unknown channel or method answers success false.
//
// SAVE channel (WCFServerConnection's save and load of a player's save):
//   {"requestID":"SAVE","method":"SavePlayerData","userID":U,"saveData":"<UserData.convert_save_file_S_JSON() text>"}
//     -> {"success":true,"saveFileVer":N}  the text is stored as U's save; N is its saveFileVer (-1 if it has none)
//   {"requestID":"SAVE","method":"LoadPlayerData","userID":U}
//     -> {"success":true,"saveData":"<U's stored save text>","saveFileVer":N}
//     -> {"success":false,"noSave":true,"message":"..."}  when U has no save yet (a new player)
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public class ServerServices
    {
        delegate JsonObject ChannelHandler(string method, string userID, JsonObject request);

        // Answers keep quotes and markup as they are (the SOAP layer escapes them for XML).
        public static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly ServerState state;
        readonly Dictionary<string, ChannelHandler> channels;

        public ServerServices(ServerState state)
        {
            this.state = state;
            channels = new Dictionary<string, ChannelHandler>
            {
                ["SAVE"] = Save,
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

            string channel = Text(request, "requestID");
            string method = Text(request, "method");
            string userID = Text(request, "userID");

            JsonObject answer;
            if (!channels.TryGetValue(channel, out ChannelHandler handler))
                answer = Fail("unknown channel " + channel);
            else
                answer = handler(method, userID, request);
            return answer.ToJsonString(JsonOut);
        }

        // SAVE: a player's save, stored as the text the game sent.
        JsonObject Save(string method, string userID, JsonObject request)
        {
            if (string.IsNullOrEmpty(userID))
                return Fail("no userID");

            lock (state.Sync)
            {
                switch (method)
                {
                    case "SavePlayerData":
                    {
                        string saveData = Text(request, "saveData");
                        if (string.IsNullOrEmpty(saveData))
                            return Fail("no saveData");
                        int version = SaveFileVer(saveData);
                        JsonObject player = state.Player(userID, true);
                        player["save"] = saveData;
                        player["saveFileVer"] = version;
                        player["saveTime"] = ServerState.Now();
                        state.Commit();
                        return new JsonObject { ["success"] = true, ["saveFileVer"] = version };
                    }
                    case "LoadPlayerData":
                    {
                        JsonObject player = state.Player(userID, false);
                        string saveData = player == null ? null : Text(player, "save");
                        if (string.IsNullOrEmpty(saveData))
                            return new JsonObject { ["success"] = false, ["noSave"] = true, ["message"] = "no save for " + userID };
                        return new JsonObject { ["success"] = true, ["saveData"] = saveData, ["saveFileVer"] = SaveFileVer(saveData) };
                    }
                    default:
                        return Fail("unknown method SAVE/" + method);
                }
            }
        }

        static int SaveFileVer(string saveData)
        {
            try
            {
                JsonNode version = (JsonNode.Parse(saveData) as JsonObject)?["saveFileVer"];
                if (version != null && int.TryParse(version.ToString(), out int value))
                    return value;
            }
            catch (JsonException)
            {
            }
            return -1;
        }

        // A field's text: a string's value, another value's JSON, "" when absent.
        static string Text(JsonObject node, string key)
        {
            JsonNode value = node[key];
            if (value == null)
                return string.Empty;
            if (value is JsonValue v && v.TryGetValue(out string s))
                return s;
            return value.ToJsonString(JsonOut);
        }

        static JsonObject Fail(string message)
        {
            return new JsonObject { ["success"] = false, ["message"] = message };
        }
    }
}
