// Stand-in for the game server's database: the whole state in one JSON file (state.json) in the data folder,
// loaded at start and written again after each change.
using System;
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
    }
}
