using UnityEngine;

//The battle tutorial, switched on by CombatInitializer with the battle it runs in.
public class TutorialSystem : MonoBehaviour
{
    [HideInInspector]
    public CombatBaseScript combatScriptAcc;
}
