using UnityEngine;

//Start of a battle from the combat prep window. leaderboardBattle: the battle comes from the leaderboard
//(PVELB_UIController), not from a map tile, so it advances no tile.
public class BattleStartButton : MonoBehaviour
{
    public static bool leaderboardBattle;
}
