using UnityEngine;

//The story dialogue waiting to be shown: set by a battle's start or end (CombatData.currentBattleEventID /
//postBattleEventID) with the chapter it belongs to.
public class OVDialogueTrigger : MonoBehaviour
{
    public static string dialogueMessage;
    public static int chapterNumber;

    public static void set_dialogue_message(string message)
    {
        dialogueMessage = message;
    }
}
