using UnityEngine;

//The battle's story dialogue display (CombatInitializer.dialogueSystem).
public class DialogueSystem : MonoBehaviour
{
}
