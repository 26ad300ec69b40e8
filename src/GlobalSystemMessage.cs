using UnityEngine;

//Game-wide messages on named channels (ex: "COMBAT_TUTORIAL" with "UNIT_ABILITY_USED", or a binary message
//written with a BinaryWriter: its tag then its data). Nothing in the game reads them back: they are logged.
public class GlobalSystemMessage
{
    public static void add_message(string channel, string message)
    {
        Debug.Log("System message [" + channel + "]: " + message);
    }

    public static void add_message(string channel, byte[] message)
    {
        Debug.Log("System message [" + channel + "]: " + message.Length + " bytes");
    }
}
