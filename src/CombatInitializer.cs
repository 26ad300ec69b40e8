/*
 * Builds a battle at start-up and holds it behind an intro animation until the player taps. Start
 * runs a fixed chain: choose and copy the combat data, spawn the map prefab and its terrain, and
 * wire cameras and UI into the spawned combat script. It then sets up the player side and the AI
 * side, building a random enemy deck for the ladder map, before initializing the combat script and
 * starting music. Each step reads what an earlier one stored, chiefly the statics curData and
 * combatScript, so the order must stay. Update then enables the intro, waits on its two phase
 * flags, enables combatScript and turns itself off.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatInitializer : MonoBehaviour {
    /// <summary>
    /// The combat definition for this battle. After initialize_combat_data it is a fresh copy
    /// rather than the object that was passed in.
    /// </summary>
    public static CombatData curData;
    /// <summary>
    /// Mean rarity of the units in the player's main deck. It is computed only for the
    /// INFINITE_LADDER map, in load_ai_data.
    /// </summary>
    public static float playerAvgDeck;


    // Data stored for invader
    private static CombatData originalDataRef;
    public static string combatPackageName;


    /// <summary>
    /// Combat script found on the spawned map. It is set in initialize_battle_prefab, and every
    /// later Start step and Update read it.
    /// </summary>
    public static CombatBaseScript combatScript;
    public static GameObject combatSceneObj;
    public static Camera uiCamAcc;

    /// <summary>
    /// Indexed by a 0-based tier when building ladder enemy decks. load_ai_data may step an index
    /// up by one, and an index of 5 wraps back to 3.
    /// </summary>
    public List<TankTierOrg> tankTierList;

    public GameObject battlePrefab;
    public TempUserDataGenerator playerDataGenerator;
    public SimpleAILogic simpleAI;
    public CanvasBattleLibrary canvasObjLibrary;
    public GameDataLibrary gameDataLibrary;
    public CombatResultScreen canvasResult;

    public Camera combatInfoCam, uiCam;
    public GameObject dropIndicator;
    public GameObject meteorDropPrefab;
    public CombatStartAnimationSequence combatPrepAnimation;
    public bool testScene;

    public CombatData testCombatData;
    public GameObject environmentObj;
    public ItemDictionary itemDictionary;
    public GameObject rangeDisplay;
    public GameObject generalInfoDisplay;

    public static bool autoTestMode;
    public static DeckData testDeck;

    public TutorialSystem tutorialSystem;

    public DeckData specialDeck;
    public UnitDictionary unitDictionary;

    /// <summary>
    /// combatState is reset to 0 in every branch of load_ai_data.
    /// </summary>
    public static int combatState, userToInvade;

    public Combat1Tutorial combat1Tutorial;

    public CombatAudioController combatAudioController;

    public CombatData defaultCombat;

    public static int currentChapterToLoad = 0;

    /// <summary>
    /// Unit ID pools for one tier, with one list per unit class. load_ai_data draws a random ID
    /// from the list that matches the deck slot being filled.
    /// </summary>
    [System.Serializable]
    public struct TankTierOrg{
        public List<string> lightTankList, mediumTankList, heavyTankList, tdList, artyList;
    }


    /// <summary>
    /// Chooses which combat to run and works on a copy of it. Inspector test data overrides
    /// everything and also regenerates user data. Otherwise a non-null curData becomes the stored
    /// original. When curData is null, the original kept from an earlier run is reused, and
    /// defaultCombat is used only when none was ever stored. Cloning leaves originalDataRef itself
    /// unchanged for the next battle.
    /// </summary>
    void initialize_combat_data(){
        if (testCombatData != null){
            curData = testCombatData;
            currentChapterToLoad = curData.chapterNum;
            combatPackageName = curData.mapPackageName;
            playerDataGenerator.create_user_data();
            unitDictionary.initialize_game_loading();
        }

        if (curData != null){
            originalDataRef = curData;
        }
        else if (originalDataRef == null){
            originalDataRef = defaultCombat;
        }
            
        string prevName = originalDataRef.gameObject.name;
        // Instantiate appends "(Clone)" to the object name, so the original name is written back
        // onto the copy.
        curData = Object.Instantiate(originalDataRef.gameObject).GetComponent<CombatData>();
        curData.name = prevName;

        // The copy is placed beside this object, under the same parent.
        curData.transform.SetParent(this.transform.parent);
        
        if (curData == null){
            curData = defaultCombat;
        }

        // The result screen receives the same copy the battle uses.
        canvasResult.curCombatData = curData;
    }

    /// <summary>
    /// Outside auto-test mode, an inspector-assigned battlePrefab is kept, and when none is set the
    /// map is loaded from the asset bundle that curData names. Auto-test mode always replaces the
    /// prefab with the tester's map.
    /// </summary>
    void initialize_battle_prefab(){
        if (battlePrefab == null && !autoTestMode){
            Debug.Log("Loading " + curData.mapObjectName
                                          + " from " + curData.mapPackageName);
            battlePrefab = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(curData.mapPackageName
                                                                                       , "Assets/Prefabs/InGameObject/CombatMap"
                                                                                       , curData.mapObjectName);
        }
        else if (autoTestMode){
            battlePrefab = AutomatedBattleTester.battleData;
        }

        // The map is spawned at the world origin and parented beside this object. Its
        // CombatBaseScript becomes the static combatScript.
        GameObject curmap = Instantiate(battlePrefab, Vector3.zero, Quaternion.identity);

        Debug.Log(battlePrefab.name);

        curmap.transform.SetParent(this.transform.parent);

        combatScript = curmap.GetComponent<CombatBaseScript>();
        
    }

    /// <summary>
    /// Must run after initialize_battle_prefab, because the terrain name comes from combatScript.
    /// The terrain is parented under the map, so it follows the map's transform.
    /// </summary>
    void initialize_environment_prefab(){
        if (!autoTestMode){
            environmentObj = (GameObject) Object.Instantiate(AssetBundleLoadManager.bundleManager.load_resource_obj(curData.mapPackageName
                                                            , "Assets/Prefabs/prefab_mapterrain"
                                                            , combatScript.environmentName));
        }
        else{
            environmentObj = Object.Instantiate(AutomatedBattleTester.combatMap);
        }
        if (environmentObj != null)
            environmentObj.transform.parent = combatScript.transform;
    }

    /// <summary>
    /// Hands cameras and UI objects to the combat script and the tutorial. It then disables
    /// combatScript, so combat does not run until Update enables it after the intro.
    /// </summary>
    void set_misc_variables() {
        combatScript.combatStatusUICam = combatInfoCam.gameObject;
        combatScript.combatResultUI = canvasResult;
        combatScript.combatUI = canvasObjLibrary.gameObject;
        combatScript.rangeFinder = rangeDisplay;

        tutorialSystem.combatScriptAcc = combatScript;
        tutorialSystem.enabled = true;

        uiCamAcc = uiCam;
        combatSceneObj = transform.parent.gameObject;
        combatScript.enabled = false;
    }

    /// <summary>
    /// Wires the p1 side's PlayerLogic to this scene's UI, dictionaries and cameras. In a test
    /// scene the player deck comes from curData, and user data is regenerated from it.
    /// </summary>
    void load_player_data(){
        PlayerLogic playerLogicRef = combatScript.p1Logic.gameObject.GetComponent<PlayerLogic>();

        // Initializing player game entity data
        playerLogicRef.itemDictionary = itemDictionary;
        playerLogicRef.playerGeneral = canvasObjLibrary.p1Info.generalStatus;

        playerLogicRef.unitDictionary = gameDataLibrary.unitDictionary;
        playerLogicRef.generalDictionary = gameDataLibrary.genDictionary;

        playerLogicRef.combatInfoCam = combatInfoCam;

        playerLogicRef.generalPortrait = canvasObjLibrary.p1Info.generalImage;
        
        playerLogicRef.infoDisplay = canvasObjLibrary.p1Info.playerInfo;
        playerLogicRef.infoDisplay.playerLogic = combatScript.p1Logic;

        //setting dropping object
        playerLogicRef.dropIndicator = dropIndicator;

        playerLogicRef.abilitySlot0 = canvasObjLibrary.abilitySlot0;
        playerLogicRef.abilitySlot1 = canvasObjLibrary.abilitySlot1;

        playerLogicRef.cardSpawnPos = canvasObjLibrary.cardSpawnPos;

        playerLogicRef.uiCam = uiCam;
        playerLogicRef.generalHPBar = generalInfoDisplay;

        if (testScene){
            playerDataGenerator.playerDeckData = curData.PlayerDeck.GetComponent<DeckData>();
            playerDataGenerator.create_user_data();
        }
    }

    /// <summary>
    /// Wires the p3 side's AI and chooses its deck. Auto-test mode uses the static testDeck, the
    /// INFINITE_LADDER map builds a new random deck, and every other map uses curData's enemy deck.
    /// The enemy general ID is passed to the intro animation in every case except auto-test mode.
    /// </summary>
    void load_ai_data(){
        // Initializing AI
        SimpleAILogic p3LogicRef = combatScript.p3Logic.gameObject.GetComponent<SimpleAILogic>();
        p3LogicRef.playerGeneral = canvasObjLibrary.p3Info.generalStatus;

        p3LogicRef.unitDictionary = gameDataLibrary.unitDictionary;
        p3LogicRef.generalDictionary = gameDataLibrary.genDictionary;


        p3LogicRef.combatInfoCam = combatInfoCam;

        p3LogicRef.generalPortrait = canvasObjLibrary.p3Info.generalImage;
        
        p3LogicRef.infoDisplay = canvasObjLibrary.p3Info.playerInfo;
        p3LogicRef.infoDisplay.playerLogic = combatScript.p3Logic;

        p3LogicRef.generalHPBar = generalInfoDisplay;

        p3LogicRef.meteorPrefab = meteorDropPrefab;


        

        if (autoTestMode){
            combatState = 0;
            p3LogicRef.testDeckData = testDeck;
        }
        else if (curData.mapName == "INFINITE_LADDER"){
            // ratio = player avg
            playerAvgDeck = 0;
            // Averages rarity over the main deck's equipped tanks; for example, rarities 2, 3 and
            // 4 give 3.
            List<UserData.TankSaveData> playerTankList = UserData.generals[UserData.mainDeckNum].equippedSaveData;
            for (int i = 0; i < playerTankList.Count; i++){
                UnitData currentUnitData = UnitDictionary.unitDictionaryRef.get_unit_data(playerTankList[i].tankID);

                playerAvgDeck += currentUnitData.myData.rarity;
            }

            playerAvgDeck /= playerTankList.Count;

            DeckData newEnemyDeck = curData.EnemyDeck.GetComponent<DeckData>();
            // The enemy deck's unit list is replaced rather than appended to, and the loop below
            // fills it with 15 entries.
            newEnemyDeck.modifiedDeckData.unitIDList = new List<DeckData.UnitEntry>();


            // Running sum of the tier indices chosen so far.
            float curAvg = 0;
            
            DeckData.UnitEntry currentUnitEntry;

            for (int i = 0; i < 15; i++){
                // The sum of earlier picks is divided by i+1, so the slot being filled is counted.
                // At i = 0 the result is 0, which is below any positive player average.
                float enemyRarity = (curAvg / (i+1));

                int tierNum;

                // Being below the player average gives one tier higher. Example: an average of 3
                // and an enemy level of 20 give 0.9 + 1 + 1 = 2.9, which truncates to 2 and
                // becomes index 1. The other branch gives 1.9, which truncates to 1 and becomes
                // index 0.
                if (enemyRarity < playerAvgDeck){
                    tierNum = (int) (0.3f * playerAvgDeck + 1.0 + PVELB_UIController.enemyLevel * 4f / 80f);
                }
                else{
                    tierNum = (int) (0.3f * playerAvgDeck + PVELB_UIController.enemyLevel * 4f / 80f);
                }

                
                // The tier is capped at MAXUNITTIER, made 0-based, then floored at 0.
                if (tierNum >= GameData.MAXUNITTIER)
                    tierNum = GameData.MAXUNITTIER;

                tierNum -= 1;

                if (tierNum < 0)
                    tierNum = 0;

                // assign light
                if (i <= 2){
                    // Slots 0 to 2 are always light tanks. When the tier's list is null or empty,
                    // the next tier up is used instead, with index 5 wrapping to 3, and that
                    // fallback list is used without a further check. The same rule repeats for
                    // every class below.
                    if (tankTierList[tierNum].lightTankList != null){
                        if (tankTierList[tierNum].lightTankList.Count > 0){
                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].lightTankList[Random.Range(0, tankTierList[tierNum].lightTankList.Count)], unitCount = 1};
                        }
                        else {
                            tierNum++;
                            if (tierNum >= 5)
                                tierNum -= 2;

                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].lightTankList[Random.Range(0, tankTierList[tierNum].lightTankList.Count)], unitCount = 1};
                        }
                    }
                    else{
                        tierNum++;
                        if (tierNum >= 5)
                            tierNum -= 2;

                        currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].lightTankList[Random.Range(0, tankTierList[tierNum].lightTankList.Count)], unitCount = 1};
                    }
                    
                }
                // medium
                else if (i <= playerTankList.Count * 6f / 15f){
                    // The medium range depends on the player's deck size. With 15 tanks the bound
                    // is 6, so slots 3-6 are medium, 7-10 heavy, 11-13 tank destroyers and 14
                    // artillery. With 5 tanks the bound is 2, so there are no mediums and heavy
                    // starts at slot 3.
                    if (tankTierList[tierNum].mediumTankList != null){
                        if (tankTierList[tierNum].mediumTankList.Count > 0){
                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].mediumTankList[Random.Range(0, tankTierList[tierNum].mediumTankList.Count)], unitCount = 1};
                        }
                        else {
                            tierNum++;
                            if (tierNum >= 5)
                                tierNum -= 2;

                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].mediumTankList[Random.Range(0, tankTierList[tierNum].mediumTankList.Count)], unitCount = 1};
                        }
                    }
                    else{
                        tierNum++;
                        if (tierNum >= 5)
                            tierNum -= 2;

                        currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].mediumTankList[Random.Range(0, tankTierList[tierNum].mediumTankList.Count)], unitCount = 1};
                    }
                }
                // heavy
                else if (i <= 10) {
                    if (tankTierList[tierNum].heavyTankList != null){
                        if (tankTierList[tierNum].heavyTankList.Count > 0){
                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].heavyTankList[Random.Range(0, tankTierList[tierNum].heavyTankList.Count)], unitCount = 1};
                        }
                        else {
                            tierNum++;
                            if (tierNum >= 5)
                                tierNum -= 2;

                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].heavyTankList[Random.Range(0, tankTierList[tierNum].heavyTankList.Count)], unitCount = 1};
                        }
                    }
                    else{
                        tierNum++;
                        if (tierNum >= 5)
                            tierNum -= 2;

                        currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].heavyTankList[Random.Range(0, tankTierList[tierNum].heavyTankList.Count)], unitCount = 1};
                    }
                }
                // td
                else if (i <= 13) {
                    if (tankTierList[tierNum].tdList != null){
                        if (tankTierList[tierNum].tdList.Count > 0){
                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].tdList[Random.Range(0, tankTierList[tierNum].tdList.Count)], unitCount = 1};
                        }
                        else {
                            tierNum++;
                            if (tierNum >= 5)
                                tierNum -= 2;

                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].tdList[Random.Range(0, tankTierList[tierNum].tdList.Count)], unitCount = 1};
                        }
                    }
                    else{
                        tierNum++;
                        if (tierNum >= 5)
                            tierNum -= 2;

                        currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].tdList[Random.Range(0, tankTierList[tierNum].tdList.Count)], unitCount = 1};
                    }
                }
                // art
                else {
                    if (tankTierList[tierNum].artyList != null){
                        if (tankTierList[tierNum].artyList.Count > 0){
                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].artyList[Random.Range(0, tankTierList[tierNum].artyList.Count)], unitCount = 1};
                        }
                        else {
                            tierNum++;
                            if (tierNum >= 5)
                                tierNum -= 2;

                            currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].artyList[Random.Range(0, tankTierList[tierNum].artyList.Count)], unitCount = 1};

                        }
                    }
                    else{
                        tierNum++;
                        if (tierNum >= 5)
                            tierNum -= 2;

                        currentUnitEntry = new DeckData.UnitEntry(){unitID = tankTierList[tierNum].artyList[Random.Range(0, tankTierList[tierNum].artyList.Count)], unitCount = 1};
                    }
                }

                
                // Each slot adds exactly one unit.
                newEnemyDeck.modifiedDeckData.unitIDList.Add(currentUnitEntry);

                // Adds the index that was actually drawn from, including any fallback step.
                curAvg += tierNum;
            }

            combatState = 0;
            // The generated deck becomes the AI's deck.
            p3LogicRef.testDeckData = newEnemyDeck;

            combatPrepAnimation.enemyGeneralID = curData.EnemyDeck.GetComponent<DeckData>().modifiedDeckData.genName;

            Debug.Log("Enemy count: " + newEnemyDeck.modifiedDeckData.unitIDList.Count);
        }
        else{
            combatState = 0;
            p3LogicRef.testDeckData = curData.EnemyDeck.GetComponent<DeckData>();
            combatPrepAnimation.enemyGeneralID = curData.EnemyDeck.GetComponent<DeckData>().modifiedDeckData.genName;
        }
    }

    /// <summary>
    /// Audio clip 1 plays for the ladder map and clip 0 for all other maps.
    /// </summary>
    void initialize_game_audio(){
        if (curData.mapName == "INFINITE_LADDER"){
            combatAudioController.play_ref_audio(1);
        }
        else{
            combatAudioController.play_ref_audio(0);
        }
    }






    // Use this for initialization
    void Start () {
        // Each step depends on statics or fields set by an earlier step, so the order matters.
        // combatScript must exist before its exit and tutorial hooks are set and before
        // initialize_combat_script runs.
        initialize_combat_data();
        initialize_battle_prefab();
        initialize_environment_prefab();
        set_misc_variables();
        load_player_data();
        load_ai_data();

        exitCombat.combatScript = combatScript;


        combatScript.tutorialSystem = combat1Tutorial;
        // Runs only after both sides and the tutorial have been wired.
        combatScript.initialize_combat_script();


        initialize_game_audio();
    }

    


    // Update is called once per frame
    bool combatAnimationPlayTrigger, combatStartTriggered;
    /// <summary>
    /// Handles the handoff from intro to battle. The first frame enables the intro once, and the
    /// intro's Start reads enemyGeneralID, which this object's Start has already set. Outside
    /// auto-test mode, once the first intro phase ends, a touch, a mouse release or the automatic
    /// runner flag starts the second phase. When that phase ends, combat is enabled and this
    /// component turns off. Auto-test mode skips the intro on the first frame.
    /// </summary>
    void Update () {
        if (!combatAnimationPlayTrigger){
            combatAnimationPlayTrigger = true;
            combatPrepAnimation.enabled = true;
        }
        
        if (!autoTestMode){
            if (combatPrepAnimation.loadingSequence1Ended && !combatStartTriggered){
                if (Input.touchCount > 0 
                    || Input.GetMouseButtonUp(0) 
                    || AutomaticBattleRunner.runAutomaticBattle
                ){
                    // Set before phase two starts, so later frames cannot start it again.
                    combatStartTriggered = true;

                    combatPrepAnimation.start_loading_sequence2();
                }
            }
            

            if (combatStartTriggered && combatPrepAnimation.loadingSequence2Ended){


                // special tutorial
                if (UserData.tutorialActive && !UserData.lieutenantTutorialPlayed && UserData.combatNameRef == "0_Tutorial Battle_1"){
                    GlobalSystemMessage.add_message("COMBAT_TUTORIAL", "LIEUTENANT_ABILITY_TUTORIAL");
                    UserData.lieutenantTutorialPlayed = true;
                }

                // The intro object is destroyed, and combatScript, which set_misc_variables
                // disabled, is switched on.
                Destroy(combatPrepAnimation.gameObject);
                combatScript.enabled = true;

                // A battle event ID gives the dialogue its message and chapter, and pauses the
                // game.
                if (curData.currentBattleEventID.Length > 0){
                    OVDialogueTrigger.dialogueMessage = curData.currentBattleEventID;
                    OVDialogueTrigger.chapterNumber = curData.chapterNum;
                    UserData.gamePaused = true;
                }
                

                // Disabling this component stops Update, so the handoff happens only once.
                this.enabled = false;
            }
        }
        else{
            combatPrepAnimation.gameObject.SetActive(false);
            combatScript.enabled = true;
            this.enabled = false;
        }
        
    }


    public DialogueSystem dialogueSystem;

    public GameObject pauseButton;

    public ExitCombatFunction exitCombat;
}
