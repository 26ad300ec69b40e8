/*
 * Sets up a combat scene from inspector-assigned test data and hands control to the combat script
 * once the intro animation finishes. Start launches the initializer coroutine, which fills the
 * static CombatInitializer fields, instantiates the battle map and environment, wires cameras and
 * UI into the map's CombatBaseScript, configures the player and AI logic and then calls
 * initialize_combat_script. The combat script stays disabled until Update sees the prep animation
 * end and re-enables it. The coroutine's steps must run in order, since each later step reads
 * combatScript or curData set by an earlier one.
 */
using UnityEngine;
using System.Collections;

public class OfflineCombatTester : MonoBehaviour
{

    public static CombatData curData;
    public CombatData _TESTCOMBATDATA;
    public DeckData _TESTPLAYERDECKDATA;
    public string ___FILL_IN_CB_DATA_ONLY__;

    public GameObject battlePrefab;
    public GameObject environmentObj;
    public TempUserDataGenerator playerDataGenerator;

    public CanvasBattleLibrary canvasObjLibrary;
    public GameDataLibrary gameDataLibrary;

    public CombatResultScreen canvasResult;

    public Camera combatInfoCam;
    public Camera uiCam;

    public GameObject dropIndicator;

    public GameObject meteorDropPrefab;
    public static float playerAvgDeck;

    public CombatStartAnimationSequence combatPrepAnimation;
    public bool testScene = false;
    public ItemDictionary itemDictionary;

    public GameObject rangeDisplay;

    public GameObject generalInfoDisplay;

    public TutorialSystem tutorialSystem;


    //combatState 0 = Loading, 1 = Execution, 2 = Result
    public static int combatState;

    public UnitDictionary unitDictionary;

    public Combat1Tutorial combat1Tutorial;

    public CombatAudioController combatAudioController;

    public static int userToInvade = 0;
    public static int currentChapterToLoad = 0;

    public static string combatPackageName;

    public static CombatBaseScript combatScript;

    public static GameObject combatSceneObj;

    public ExitCombatFunction exitCombat;
    public static Camera uiCamAcc;

    /// <summary>
    /// Set at the end of initializer; until then Update returns at once.
    /// </summary>
    private bool combatAnimationPlayTrigger = false;

    /// <summary>
    /// Set on the first tap or click after the first loading sequence, so sequence 2 is started
    /// only once.
    /// </summary>
    private bool combatStartTriggered = false;

    /// <summary>
    /// When true, the map prefab is not loaded from an asset bundle and the intro animation is
    /// skipped.
    /// </summary>
    public static bool autoTestMode = false;

    /// <summary>
    /// With test data assigned, it becomes the static curData, is copied into CombatInitializer,
    /// and test user data is generated; otherwise whatever curData already holds is used. Either
    /// way a new instance of the data object is created under this object and used from then on.
    /// </summary>
    private void initialize_combat_data()
    {
        if (_TESTCOMBATDATA != null)
        {
            curData = _TESTCOMBATDATA;
            CombatInitializer.curData = curData;
            CombatInitializer.currentChapterToLoad = curData.chapterNum;
            CombatInitializer.combatPackageName = curData.mapPackageName;
            playerDataGenerator.playerDeckData = _TESTPLAYERDECKDATA;
            playerDataGenerator.create_user_data();
            unitDictionary.initialize_game_loading();
        }


        string tempName = curData.gameObject.name;
        curData = GameObject.Instantiate(curData.gameObject).GetComponent<CombatData>();
        // Instantiate appends "(Clone)" to the name, so the original name is restored on the copy.
        curData.name = tempName;
        curData.transform.SetParent(this.transform);

        if (curData == null)
        {
            Debug.LogError("Please assign a CombatData into the Test Combat Data variable");
        }

        canvasResult.curCombatData = curData;
    }

    private void initialize_battle_prefab()
    {
        // An inspector-assigned prefab is used as is; otherwise the map named in curData is loaded
        // from its package. In autoTestMode nothing is loaded, so a prefab must already be
        // assigned.
        if (battlePrefab == null && !autoTestMode)
        {
            Debug.Log("Loading " + curData.mapObjectName + " from " + curData.mapPackageName);

            battlePrefab = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj(
                   curData.mapPackageName, "Assets/Prefabs/InGameObject/CombatMap", curData.mapObjectName);
        }

        GameObject battleMap = GameObject.Instantiate(battlePrefab, Vector3.zero, Quaternion.identity);

        Debug.Log(battlePrefab.name);

        battleMap.transform.SetParent(this.transform);

        // Every later step reads this static reference, so this must run before the environment,
        // UI and player setup.
        combatScript = battleMap.GetComponent<CombatBaseScript>();
    }

    private void initialize_environment_prefab()
    {
        // The terrain name comes from the map's own CombatBaseScript, so this needs
        // initialize_battle_prefab to have run first.
        environmentObj = GameObject.Instantiate((GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj(
            curData.mapPackageName, "Assets/Prefabs/prefab_mapterrain", combatScript.environmentName));

        if (environmentObj != null)
        {
            environmentObj.transform.SetParent(combatScript.transform);
        }
    }

    private void set_misc_variables()
    {
        combatScript.combatStatusUICam = combatInfoCam.gameObject;
        combatScript.combatResultUI = canvasResult;
        combatScript.combatUI = canvasObjLibrary.gameObject;
        combatScript.rangeFinder = rangeDisplay;

        tutorialSystem.combatScriptAcc = combatScript;
        tutorialSystem.enabled = true;

        CombatInitializer.uiCamAcc = uiCam;

        // Unit and HP bar spawning in BasePlayerLogic parent to this static object, so it must be
        // set before any deck is filled.
        CombatInitializer.combatSceneObj = this.transform.gameObject;

        // Kept disabled so combat does not start during the intro animation; Update enables it
        // again.
        combatScript.enabled = false;
    }

    private void load_player_data()
    {
        PlayerLogic playerLogic = combatScript.p1Logic.gameObject.GetComponent<PlayerLogic>();

        playerLogic.itemDictionary = itemDictionary;

        playerLogic.playerGeneral = canvasObjLibrary.p1Info.generalStatus;
        playerLogic.unitDictionary = gameDataLibrary.unitDictionary;
        playerLogic.generalDictionary = gameDataLibrary.genDictionary;
        playerLogic.combatInfoCam = combatInfoCam;
        playerLogic.generalPortrait = canvasObjLibrary.p1Info.generalImage;
        playerLogic.infoDisplay = canvasObjLibrary.p1Info.playerInfo;
        playerLogic.infoDisplay.playerLogic = combatScript.p1Logic;
        playerLogic.dropIndicator = dropIndicator;
        playerLogic.abilitySlot0 = canvasObjLibrary.abilitySlot0;
        playerLogic.abilitySlot1 = canvasObjLibrary.abilitySlot1;
        playerLogic.cardSpawnPos = canvasObjLibrary.cardSpawnPos;
        playerLogic.uiCam = uiCam;

        playerLogic.generalHPBar = generalInfoDisplay;

        // In a test scene the player deck comes from curData's PlayerDeck, replacing the deck set
        // from _TESTPLAYERDECKDATA earlier.
        if (testScene)
        {
            playerDataGenerator.playerDeckData = curData.PlayerDeck.GetComponent<DeckData>();
            playerDataGenerator.create_user_data();
        }
    }

    private void load_ai_data()
    {
        SimpleAILogic ai = combatScript.p3Logic.gameObject.GetComponent<SimpleAILogic>();

        ai.playerGeneral = canvasObjLibrary.p3Info.generalStatus;
        ai.unitDictionary = gameDataLibrary.unitDictionary;
        ai.generalDictionary = gameDataLibrary.genDictionary;
        ai.combatInfoCam = combatInfoCam;
        ai.generalPortrait = canvasObjLibrary.p3Info.generalImage;
        ai.infoDisplay = canvasObjLibrary.p3Info.playerInfo;
        ai.infoDisplay.playerLogic = combatScript.p3Logic;

        ai.generalHPBar = generalInfoDisplay;

        ai.meteorPrefab = meteorDropPrefab;

        // Sets the loading state, 0, before combat begins.
        combatState = 0;

        // The enemy deck is read from curData's EnemyDeck, and its general name is passed to the
        // intro animation.
        ai.testDeckData = curData.EnemyDeck.GetComponent<DeckData>();
        combatPrepAnimation.enemyGeneralID = curData.EnemyDeck.GetComponent<DeckData>().modifiedDeckData.genName;
    }

    private void initialize_game_audio()
    {
        // Reference clip 1 plays on the INFINITE_LADDER map and clip 0 on every other map.
        if (curData.mapName == "INFINITE_LADDER")
        {
            combatAudioController.play_ref_audio(1);
        }
        else
        {
            combatAudioController.play_ref_audio(0);
        }
    }

    private IEnumerator initializer()
    {
        // Waits a single second if the bundle manager is not ready yet and does not check again
        // afterwards.
        if(AssetBundleLoadManager.bundleManager == null)
        {
            yield return new WaitForSeconds(1f);
        }

        initialize_combat_data();
        initialize_battle_prefab();
        initialize_environment_prefab();
        set_misc_variables();
        load_player_data();
        load_ai_data();

        exitCombat.combatScript = combatScript;

        combatScript.tutorialSystem = combat1Tutorial;

        // Runs only after load_player_data and load_ai_data have wired both sides' references.
        combatScript.initialize_combat_script();

        initialize_game_audio();

        combatAnimationPlayTrigger = true;
    }

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(initializer());
    }

    // Update is called once per frame
    private void Update()
    {
        // Does nothing until initializer has finished.
        if (!combatAnimationPlayTrigger)
        {
            return;
        }

        // Set on every frame until this component disables itself.
        combatPrepAnimation.enabled = true;

        if (!autoTestMode)
        {
            if(combatPrepAnimation.loadingSequence1Ended && !combatStartTriggered)
            {
                // A touch or the release of the left mouse button starts the second sequence.
                if (Input.touchCount > 0 || Input.GetMouseButtonUp(0))
                {
                    combatStartTriggered = true;

                    combatPrepAnimation.start_loading_sequence2();
                }
            }

            if (combatStartTriggered && combatPrepAnimation.loadingSequence2Ended)
            {
                // The lieutenant ability tutorial message is queued once, only in the first
                // tutorial battle while the tutorial is active.
                if (UserData.tutorialActive && !UserData.lieutenantTutorialPlayed && UserData.combatNameRef == "0_Tutorial Battle_1")
                {
                    GlobalSystemMessage.add_message("COMBAT_TUTORIAL", "LIEUTENANT_ABILITY_TUTORIAL");
                    UserData.lieutenantTutorialPlayed = true;
                }

                // Combat starts only after the second loading sequence ends; this component then
                // disables itself so Update stops running.
                Destroy(combatPrepAnimation.gameObject);
                combatScript.enabled = true;

                this.enabled = false;
            }
        }
        else
        {
            // In autoTestMode the animation is hidden rather than played, and combat starts on the
            // first frame after setup.
            combatPrepAnimation.gameObject.SetActive(false);
            combatScript.enabled = true;
            this.enabled = false;
        }

    }
}
