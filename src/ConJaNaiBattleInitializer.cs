/*
 * Sets up a battle directly with no intro. It finds the combat named by UserData.combatNameRef,
 * gives the player and the AI their decks from it, then initializes combatScript and enables it at
 * once.
 */
using UnityEngine;

public class ConJaNaiBattleInitializer : MonoBehaviour {

    public CombatBaseScript combatScript;
    public TempUserDataGenerator playerDataGenerator;
    public SimpleAILogic simpleAI;
    public CombatDataDictionary combatData;

	// Use this for initialization
	void Start () {
        CombatData curCombat = combatData.find_combat_data(UserData.combatNameRef);

        playerDataGenerator.playerDeckData = curCombat.PlayerDeck.GetComponent<DeckData>();
        playerDataGenerator.create_user_data();

        simpleAI.testDeckData = curCombat.EnemyDeck.GetComponent<DeckData>();
        combatScript.initialize_combat_script();

        combatScript.enabled = true;
        
    }
}
