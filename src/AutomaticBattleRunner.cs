using UnityEngine;

//Runs battles without a player (balance runs): the battle starts without a tap and its result screen stays on the battle.
public class AutomaticBattleRunner : MonoBehaviour
{
    public static bool runAutomaticBattle;
}
