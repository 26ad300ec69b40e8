// Stand-in for the game server's database: the whole state in one JSON file (state.json) in the data folder,
// loaded at start and written again after each change. A state without the "seeded" mark gets the game's online
// content at start (ServerSeed: the event, drop tables, login calendar, research catalogue, daily achievements,
// the leaderboard's season and a few other players); sections already there are kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public class ServerState
    {
        public const string FileName = "state.json";

        // Take this lock around every read and change of Root; call Commit() inside it after a change.
        public readonly object Sync = new object();

        public string DataFolder { get; }
        public JsonObject Root { get; private set; }

        string FilePath => Path.Combine(DataFolder, FileName);

        public ServerState(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Root = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject : null;
            if (Root == null)
                Root = new JsonObject();
            if (Root["seeded"] == null)
            {
                ServerSeed.Fill(Root, DateTime.UtcNow);
                Commit();
            }
        }

        // The record of one player (by userID) in the "players" section; null when absent and create is false.
        public JsonObject Player(string userID, bool create)
        {
            JsonObject players = Section("players");
            if (players[userID] is JsonObject player)
                return player;
            if (!create)
                return null;
            player = new JsonObject();
            players[userID] = player;
            return player;
        }

        // A top-level section of the state (players, friends, leaderboard, ...), made when first asked for.
        public JsonObject Section(string name)
        {
            if (Root[name] is JsonObject section)
                return section;
            section = new JsonObject();
            Root[name] = section;
            return section;
        }

        // The records of all players, by userID.
        public IEnumerable<KeyValuePair<string, JsonObject>> Players()
        {
            foreach (KeyValuePair<string, JsonNode> entry in Section("players"))
                if (entry.Value is JsonObject player)
                    yield return new KeyValuePair<string, JsonObject>(entry.Key, player);
        }

        // The player known by this userName (from their save, or seeded); null when none.
        public JsonObject PlayerByName(string userName)
        {
            foreach (KeyValuePair<string, JsonObject> entry in Players())
                if (userName.Length > 0 && entry.Value["userName"]?.ToString() == userName)
                    return entry.Value;
            return null;
        }

        public void Commit()
        {
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, Root.ToJsonString(new JsonSerializerOptions(ServerServices.JsonOut) { WriteIndented = true }));
            File.Move(tmp, FilePath, true);
        }

        public static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        // A UTC day as the game writes it (GameData.GetDateStringRep): yyyyMMdd.
        public static string Day(DateTime utc)
        {
            return utc.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
