using UnityEngine;

//The game's own progress log (save complete, scene clean up, ...).
public class CustomLogData
{
    public static void add_new_log(string logMessage)
    {
        Debug.Log("[Log] " + logMessage);
    }
}
