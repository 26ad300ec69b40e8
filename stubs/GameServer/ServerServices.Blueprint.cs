// BLUE_PRINT channel: each player's research shop list (player "research": {resetDate, tanks}), drawn from the
// state's "research" catalogue ("slots" different tanks, in random order) and drawn again from the day of its
// resetDate on (a list lasts until the next UTC midnight). The game checks and takes the costs; the server keeps
// which slots were bought.
//   BLUE_PRINT/GetTanks -> {"success":true,"result":true,
//                           "tanks":[{"tankId","blueprintCost","currencyCost","bought"}],"resetDate":"yyyyMMdd"}
//   BLUE_PRINT/BuyTank {slot} -> the same, the slot marked bought;
//     refused with {"success":false,"result":false,"message"} when the slot is already bought, is not on the list,
//     or the list was drawn again since the player last saw it.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        JsonObject GetTanks(string userID, JsonObject request)
        {
            JsonObject research = ResearchList(userID, out _);
            state.Commit();
            return ResearchAnswer(research);
        }

        JsonObject BuyTank(string userID, JsonObject request)
        {
            JsonObject research = ResearchList(userID, out bool drawnAgain);
            state.Commit();
            JsonArray tanks = (JsonArray)research["tanks"];
            int slot = Int(request, "slot", -1);
            string refusal = drawnAgain ? "the research list has changed"
                : slot < 0 || slot >= tanks.Count ? "no research slot " + Text(request, "slot")
                : Text(tanks[slot], "bought") == "true" ? "this tank was already researched"
                : null;
            if (refusal != null)
                return new JsonObject { ["success"] = false, ["result"] = false, ["message"] = refusal };

            tanks[slot]["bought"] = true;
            state.Commit();
            return ResearchAnswer(research);
        }

        // The player's list, drawn again when it has none or its resetDate has come.
        JsonObject ResearchList(string userID, out bool drawnAgain)
        {
            JsonObject research = Child(state.Player(userID, true), "research");
            DateTime now = DateTime.UtcNow;
            drawnAgain = research["tanks"] == null || string.CompareOrdinal(ServerState.Day(now), Text(research, "resetDate")) >= 0;
            if (drawnAgain)
            {
                JsonObject shop = state.Root["research"] as JsonObject;
                JsonArray catalogue = shop?["catalogue"] as JsonArray ?? new JsonArray();
                research["tanks"] = new JsonArray(catalogue.OrderBy(_ => Random.Shared.Next()).Take(Int(shop, "slots", 4))
                    .Select(tank => (JsonNode)new JsonObject
                    {
                        ["tankId"] = Text(tank, "tankId"), ["blueprintCost"] = Int(tank, "blueprintCost"),
                        ["currencyCost"] = Int(tank, "currencyCost"), ["bought"] = false,
                    }).ToArray());
                research["resetDate"] = ServerState.Day(now.Date.AddDays(1));
            }
            return research;
        }

        static JsonObject ResearchAnswer(JsonObject research)
        {
            return new JsonObject
            {
                ["success"] = true, ["result"] = true, ["tanks"] = research["tanks"].DeepClone(), ["resetDate"] = Text(research, "resetDate"),
            };
        }
    }
}
