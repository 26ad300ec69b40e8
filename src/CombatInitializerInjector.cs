/*
 * Gives testCombatData to the CombatInitializer, then enables it so it starts with that data.
 */
using UnityEngine;

public class CombatInitializerInjector : MonoBehaviour {
	public CombatInitializer combatInitializer;
	public CombatData testCombatData;

	void Start(){
		combatInitializer.testCombatData = testCombatData;
		combatInitializer.enabled = true;
	}
}
