// FRIENDS channel (WCFServerConnection's friend operations), {friendName} = the other player's userName.
// Players are known by their userName (from their save, or seeded). Each player record keeps
// "friends": {userName: {since, lastUsedTimeStamp}} and "friendRequests": {userName of the sender: time sent}.
// A friend's tank is the first tank of the main deck in their stored save, else their seeded tank.
//   FRIENDS/GetUserFriendData -> {"success":true,
//       "friendList":[{"userID":name,"tankID","tankLevel","timeStamp":their last login,"lastUsedTimeStamp"}],
//       "friendReqList":[{"userID":name,"tankID","tankLevel","timeStamp":when sent}]}
//   FRIENDS/SendFriendRequest -> {"success":true,"requestResult":R,"message"}
//       R: 0 sent; 1 their list is full (MaxFriends); 2 failed (the sender has no name yet, asked themselves, or they
//       are friends already); 3 no such user
//   FRIENDS/ConfirmFriendRequest -> {"success":true,"confirmResult":C,"message"}
//       C: 0 now friends; 1 a list is full; 2 no request from them; 3 no such user (the request is dropped)
//   FRIENDS/RejectFriendRequest -> {"success":true} the request dropped; success false when there was none
//   FRIENDS/DeleteFriendRequest -> {"success":true} the friendship ended on both sides; success false when none
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace ArmorBlitz.GameServer
{
    public partial class ServerServices
    {
        public const int MaxFriends = 20;

        JsonObject GetUserFriendData(string userID, JsonObject request)
        {
            JsonObject me = state.Player(userID, true);
            JsonArray friendList = new JsonArray(), friendReqList = new JsonArray();
            foreach (KeyValuePair<string, JsonNode> friend in Child(me, "friends"))
            {
                JsonObject other = state.PlayerByName(friend.Key);
                if (other != null)
                    friendList.Add(FriendEntry(friend.Key, other, Text(other, "lastLogin"), Int(friend.Value, "lastUsedTimeStamp")));
            }
            foreach (KeyValuePair<string, JsonNode> sender in Child(me, "friendRequests"))
            {
                JsonObject other = state.PlayerByName(sender.Key);
                if (other != null)
                {
                    JsonObject entry = FriendEntry(sender.Key, other, sender.Value.ToString(), 0);
                    entry.Remove("lastUsedTimeStamp");
                    friendReqList.Add(entry);
                }
            }
            return new JsonObject { ["success"] = true, ["friendList"] = friendList, ["friendReqList"] = friendReqList };
        }

        JsonObject SendFriendRequest(string userID, JsonObject request)
        {
            string myName = Text(state.Player(userID, true), "userName");
            string friendName = Text(request, "friendName");
            JsonObject other = state.PlayerByName(friendName);
            int result = myName.Length == 0 ? 2 : other == null ? 3
                : friendName == myName || Child(other, "friends")[myName] != null ? 2
                : Child(other, "friends").Count >= MaxFriends ? 1 : 0;
            if (result == 0)
            {
                Child(other, "friendRequests")[myName] = ServerState.Now();
                state.Commit();
            }
            string[] messages = { "request sent", "their friend list is full", "no request can be sent", "no such user" };
            return new JsonObject { ["success"] = true, ["requestResult"] = result, ["message"] = messages[result] };
        }

        JsonObject ConfirmFriendRequest(string userID, JsonObject request)
        {
            JsonObject me = state.Player(userID, true);
            string myName = Text(me, "userName");
            string friendName = Text(request, "friendName");
            JsonObject other = state.PlayerByName(friendName);
            JsonObject myFriends = Child(me, "friends");
            int result = Child(me, "friendRequests")[friendName] == null ? 2 : other == null ? 3
                : myFriends.Count >= MaxFriends || Child(other, "friends").Count >= MaxFriends ? 1 : 0;
            if (result == 0)
            {
                myFriends[friendName] = new JsonObject { ["since"] = ServerState.Now(), ["lastUsedTimeStamp"] = 0 };
                Child(other, "friends")[myName] = new JsonObject { ["since"] = ServerState.Now(), ["lastUsedTimeStamp"] = 0 };
                Child(other, "friendRequests").Remove(myName);
            }
            if (result == 0 || result == 3)
            {
                Child(me, "friendRequests").Remove(friendName);
                state.Commit();
            }
            string[] messages = { "now friends", "a friend list is full", "no request from " + friendName, "no such user" };
            return new JsonObject { ["success"] = true, ["confirmResult"] = result, ["message"] = messages[result] };
        }

        JsonObject RejectFriendRequest(string userID, JsonObject request)
        {
            if (!Child(state.Player(userID, true), "friendRequests").Remove(Text(request, "friendName")))
                return Fail("no request from " + Text(request, "friendName"));
            state.Commit();
            return new JsonObject { ["success"] = true };
        }

        JsonObject DeleteFriendRequest(string userID, JsonObject request)
        {
            JsonObject me = state.Player(userID, true);
            string friendName = Text(request, "friendName");
            if (!Child(me, "friends").Remove(friendName))
                return Fail(friendName + " is not a friend");
            JsonObject other = state.PlayerByName(friendName);
            if (other != null)
                Child(other, "friends").Remove(Text(me, "userName"));
            state.Commit();
            return new JsonObject { ["success"] = true };
        }

        static JsonObject FriendEntry(string name, JsonObject player, string timeStamp, int lastUsed)
        {
            (string tankID, int tankLevel) = MainTank(player);
            return new JsonObject
            {
                ["userID"] = name, ["tankID"] = tankID, ["tankLevel"] = tankLevel, ["timeStamp"] = timeStamp, ["lastUsedTimeStamp"] = lastUsed,
            };
        }

        // The first tank of the main deck in the player's save (deckList[mainDecNum].deckTankList[0]), else their
        // stored tank, else none.
        static (string, int) MainTank(JsonObject player)
        {
            JsonObject save = ParseSave(Text(player, "save"));
            JsonNode tank = At(At(save?["deckList"], Int(save, "mainDecNum"))?["deckTankList"], 0);
            string tankID = Text(tank, "tankID");
            if (tankID.Length > 0 && tankID != "NULL")
                return (tankID, Int(tank, "level", 1));
            return (Text(player, "tankID"), Int(player, "tankLevel"));
        }

        static JsonObject At(JsonNode list, int index)
        {
            return list is JsonArray array && index >= 0 && index < array.Count ? array[index] as JsonObject : null;
        }
    }
}
