using UnityEngine;

//Clean up of the battle scene (CombatResultScreen.sceneCleaner).
public class CleanUpScene : MonoBehaviour
{
}
