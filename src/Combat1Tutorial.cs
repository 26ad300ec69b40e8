using UnityEngine;

//The first battle's tutorial (CombatInitializer.combat1Tutorial, handed to CombatBaseScript.tutorialSystem).
public class Combat1Tutorial : MonoBehaviour
{
}
