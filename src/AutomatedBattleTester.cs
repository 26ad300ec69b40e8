/*
 * Runs combat scenes back to back for automated testing. Start switches on the static test flags
 * and gives tempDeckHolder to CombatInitializer as its test deck. Whenever no spawned scene
 * exists, Update regenerates user data, rebuilds the deck, picks a random map, battle object and
 * CombatData, then spawns combatScene. A destroyed instance compares equal to null in Unity, so
 * the next battle starts on the following frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutomatedBattleTester : MonoBehaviour {
	public GameObject combatScene;
	public TempUserDataGenerator userDataGenerator;

	public DeckData tempDeckHolder;
	public int unitLevel;

	public GameObject[] combatMapPool;
	public GameObject[] battleDataPool;
	public CombatData[] combatDataPool;

	public UnitDictionary unitDictionary;

    public static GameObject combatMap = null;
    public static GameObject battleData = null;

	GameObject curObj;

    public GameObject[] genDataPool;

	void Start(){
		UserData.detailedData = true;
		unitDictionary.initialize_game_loading();
		CombatInitializer.autoTestMode = true;
		CombatInitializer.testDeck = tempDeckHolder;
        PlayerLogic.autoDeplayUnit = true;
	}

	public void initialize_ai_deck(){
		//Clear unitlist
		tempDeckHolder.modifiedDeckData.unitIDList = new List<DeckData.UnitEntry>();
		tempDeckHolder.modifiedDeckData.genLevel = unitLevel;
        tempDeckHolder.modifiedDeckData.genName = genDataPool[Random.Range(0, genDataPool.Length)].name;

		//Set units
		for(int i = 0; i < 15; i++){
			tempDeckHolder.modifiedDeckData.unitIDList.Add(
				new DeckData.UnitEntry{
					unitID = userDataGenerator.unitDataList[Random.Range(0, userDataGenerator.unitDataList.Length)].name,
					unitCount = 1
				}
			);
		}
	}

	void Update(){
		if(curObj == null){
			userDataGenerator.create_user_data_test(unitLevel);
			initialize_ai_deck();

			// These static fields are set before the scene is instantiated so that the new scene
			// can read them while it starts up.
			combatMap = combatMapPool[Random.Range(0, combatMapPool.Length)];
			battleData = battleDataPool[Random.Range(0, battleDataPool.Length)];
			CombatInitializer.curData = combatDataPool[Random.Range(0, combatDataPool.Length)];

			curObj = GameObject.Instantiate(combatScene);
		}
	}
}
