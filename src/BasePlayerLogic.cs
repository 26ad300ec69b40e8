/*
 * Keeps one combatant's side of a battle: a resource pool that regenerates over time up to 10, a
 * count of units in play against a cost limit, a deck of pre-built unit objects and a hand list.
 * fill_deck sets the cost limit, spawns the general through initialize_general_data and then
 * builds every deck unit through initalize_unit, which instantiates it inactive with an HP bar and
 * stores it in deckList. unit_placeable checks a card against both the resource pool and the cost
 * limit, and modify_resource and modify_cost adjust them. run_player_logic and
 * initialize_player_logic are virtual, and the base run_player_logic advances regeneration only
 * while resourceUpdateEnabled is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class BasePlayerLogic : MonoBehaviour
{
    public GeneralStatusWindow playerGeneral;

    public UnitDictionary unitDictionary;
    public GeneralDictionary generalDictionary;

    //These 2 variables are for update display purposes
    protected int costLimit;
    protected int curCost;
    [HideInInspector]
    public int resourceRequired;
    [HideInInspector]
    public int costOverflow;

    /// <summary>
    /// Starts at 5 and is clamped to at most 10 by update_resource; kept as a float so per-frame
    /// regeneration can build up fractions of a point.
    /// </summary>
    protected float resource = 5f;
    /// <summary>
    /// Resource gained per second before any multiplier, so a pool at 0 refills to the cap of 10 in
    /// 25 seconds.
    /// </summary>
    protected float resourceRegen = 0.4f;
    /// <summary>
    /// Hand size at which check_hand_complete reports the hand as full.
    /// </summary>
    protected int cardHandLimit = 7;

    //This 2 variables are to update player info interactively

    protected IList<GameObject> deckList = new List<GameObject>();
    public List<GameObject> handList = new List<GameObject>();

    public PlayerSpawnPt spawnPt;
    public CombatBaseScript combatScript;

    public GameObject generalSpawnPt;
    [HideInInspector]
    public BaseGeneral generalUnit;
    private string generalName;

    public GameObject hpBar;
    [HideInInspector]
    public GameObject generalHPBar;
    public Camera combatInfoCam;

    public Image generalPortrait;

    /// <summary>
    /// Set by fill_deck to the number of units actually built, so it can be lower than the total
    /// requested when building a unit throws.
    /// </summary>
    protected int deckMax;

    public PlayerInfoDisplay infoDisplay;

    [HideInInspector]
    public bool resourceUpdateEnabled;

    public int CostLimit { get { return costLimit; } }
    public int CurCost { get { return curCost; } }

    /// <summary>
    /// Placement needs both enough whole resource and room under the cost limit; it also leaves
    /// resourceRequired and costOverflow filled in so the display can show why a card cannot be
    /// placed.
    /// </summary>
    public bool unit_placeable(int cost, int tier)
    {
        // tier is weighted by zero, so only cost counts, and the pool is truncated to an int
        // first: with cost 3 and resource 2.7, 3 - 2 leaves 1 required, so placement fails until
        // resource reaches 3.0.
        resourceRequired = (int)(cost * 1f + tier * 0f) - (int)resource;
        // Each unit adds one to the count whatever its card cost: with curCost 9 and costLimit 10
        // the overflow is 0 and placement is allowed; at curCost 10 it is 1 and refused.
        costOverflow = curCost + 1 - costLimit;

        if(costOverflow <= 0 && resourceRequired <= 0)
        {
            return true;
        }

        return false;
    }

    public float ResourceAcc
    {
        get
        {
            return resource;
        }
    }

    /// <summary>
    /// Multiplies rather than sets, so calls compound: two calls with 1.5 turn 0.4 into 0.9.
    /// </summary>
    protected void SetResourceRegenMultiplier(float regenIn)
    {
        resourceRegen *= regenIn;
    }

    protected void update_resource()
    {
        // Scaled by Time.deltaTime so the gain is per second whatever the frame rate; only the
        // upper bound is enforced here.
        resource += resourceRegen * Time.deltaTime;

        if (resource > 10f)
            resource = 10f;
    }

    /// <summary>
    /// Subtracts the modifier, so a positive value spends resource and a negative one adds it back;
    /// no clamp is applied.
    /// </summary>
    public void modify_resource(int modifier)
    {
        resource -= modifier;
    }

    /// <summary>
    /// Only the sign matters: any positive modifier adds exactly one to curCost, and zero or a
    /// negative value removes one, whatever the magnitude.
    /// </summary>
    public void modify_cost(int modifier)
    {
        if(modifier > 0)
        {
            curCost++;
        }
        else
        {
            curCost--;
        }
    }

    public int deckSize
    {
        get { return deckList.Count; }
    }

    public string GeneralName
    {
        get
        {
            return generalName;
        }
    }

    /// <summary>
    /// Inside this method playerGeneral is the bool parameter, not the status window field. Only on
    /// the INFINITE_LADDER map does the non-player general take PVELB_UIController.enemyLevel
    /// instead of generalLevel. The general is registered with combatScript before its info display
    /// is created, and the spawned general object is returned.
    /// </summary>
    public GameObject initialize_general_data(GeneralData generalData, int generalLevel, bool playerGeneral)
    {
        generalName = generalData.generalName;

        generalPortrait.sprite = generalData.GeneralSprite;

        GameObject generalObj = Instantiate(generalData.generalObject, generalSpawnPt.transform.position, generalSpawnPt.transform.rotation);
        generalUnit = generalObj.GetComponent<BaseGeneral>();

        if (CombatInitializer.curData.mapName != "INFINITE_LADDER" || playerGeneral)
        {
            generalUnit.set_general_stats(generalData, generalLevel);
        }
        else
        {
            generalUnit.set_general_stats(generalData, PVELB_UIController.enemyLevel);
        }


        combatScript.set_general(generalUnit, spawnPt);

        //Spawn object
        var gInfo = Instantiate(generalHPBar,
                                generalUnit.transform.position,
                                combatInfoCam.transform.rotation);

        gInfo.transform.SetParent(CombatInitializer.combatSceneObj.transform);

        // The same parent and 180 degree turn about world up are applied to unit HP bars in
        // set_hp_bar and initalize_unit.
        gInfo.transform.Rotate(Vector3.up * 180, Space.World);

        gInfo.GetComponent<GeneralCombatInfo>().initialize_general_info_display(generalUnit, combatInfoCam);

        return generalObj;
    }

    public void set_hp_bar(GameObject unitObj)
    {
        // this.hpBar is the prefab field; the local of the same name is the new instance, placed
        // 9.6 units above the unit.
        var hpBar = Instantiate(this.hpBar,
                            unitObj.transform.position + new Vector3(0, 9.6f, 0),                         
                            combatInfoCam.transform.rotation);

        hpBar.transform.SetParent(CombatInitializer.combatSceneObj.transform);
        hpBar.transform.Rotate(Vector3.up * 180, Space.World);

        hpBar.GetComponent<HPBar>().initialize_hp_bar(unitObj.GetComponent<CharacterBaseBehavior>(), combatInfoCam);

        // The final parent is this player object, replacing the combat scene parent set above.
        hpBar.transform.parent = this.gameObject.transform;
    }

    /// <summary>
    /// Builds one deck unit from skin 1 of the card data and returns it after adding it to
    /// deckList; the object is left inactive with its behaviour disabled, so it does nothing in the
    /// scene until other code activates it.
    /// </summary>
    public GameObject initalize_unit(UnitData cardData, int level)
    {
        GameObject cloneObj;
        cloneObj = Instantiate(cardData.get_unit_skin(1));

        CharacterBaseBehavior unit = cloneObj.GetComponent<CharacterBaseBehavior>();
        unit.enabled = false; //Disable character behaviour as units from a deck and unit from a hand need to be initialized differently
        unit.set_combat_data(cardData, level);

        // combatSceneObj is static and is assigned by set_misc_variables in OfflineCombatTester,
        // so it must be set before any unit is built.
        cloneObj.transform.SetParent(CombatInitializer.combatSceneObj.transform);

        //Spawn object
        var hpBar = Instantiate(this.hpBar,
                            cloneObj.transform.position + new Vector3(0,9.6f,0),
                            combatInfoCam.transform.rotation);

        hpBar.transform.SetParent(CombatInitializer.combatSceneObj.transform);

        hpBar.transform.Rotate(Vector3.up * 180, Space.World);

        hpBar.GetComponent<HPBar>().initialize_hp_bar(unit, combatInfoCam);

        hpBar.transform.parent = this.gameObject.transform;

        cloneObj.SetActive(false);

        deckList.Add(cloneObj);

        return cloneObj;
    }

    public int DeckMax
    {
        get
        {
            return deckMax;
        }
    }

    public int CurDeckHand
    {
        get
        {
            // Cards not yet placed: those still in the deck plus those in hand.
            return deckList.Count + handList.Count;
        }
    }

    /// <summary>
    /// Resets the cost counter to 0 and the limit to 10 on every call but does not clear deckList,
    /// so a second call adds to the existing deck. The general is created as the non-player side,
    /// so on INFINITE_LADDER it takes the ladder enemy level.
    /// </summary>
    public void fill_deck(DeckData myDeckData)
    {
        curCost = 0;
        costLimit = 10;

        GeneralData myGeneralData = generalDictionary.get_general_data(myDeckData.modifiedDeckData.genName);
        GameObject genObj = initialize_general_data(myGeneralData, myDeckData.modifiedDeckData.genLevel, false);

        CombatResultScreen.enemyGeneralLevel = myDeckData.modifiedDeckData.genLevel;

        genObj.GetComponent<BaseGeneral>().set_enemy_general_ability(myGeneralData);
        if(myDeckData.generalAbilityUse != null)
        {
            genObj.GetComponent<CharacterBaseBehavior>().abilityCondition = myDeckData.generalAbilityUse.ToArray();
        }

        // Falls back to the static dictionary reference when none was assigned in the inspector.
        if(unitDictionary == null)
        {
            unitDictionary = UnitDictionary.unitDictionaryRef;
        }

        int deckSize = 0;

        // Each unitIDList entry is expanded unitCount times: entries A×2 and B×3 build five units.
        for (int i = 0; i < myDeckData.modifiedDeckData.unitIDList.Count; i++)
        {
            for (int j = 0; j < myDeckData.modifiedDeckData.unitIDList[i].unitCount; j++)
            {
                try
                {
                    // On INFINITE_LADDER every unit uses the ladder enemy level; on other maps
                    // units use the deck's general level.
                    if (CombatInitializer.curData.mapName != "INFINITE_LADDER")
                    {
                        initalize_unit(unitDictionary.get_unit_data(myDeckData.modifiedDeckData.unitIDList[i].unitID),
                        myDeckData.modifiedDeckData.genLevel);
                    }
                    else
                    {
                        GameObject unitObj = initalize_unit(unitDictionary.get_unit_data(myDeckData.modifiedDeckData.unitIDList[i].unitID),
                        PVELB_UIController.enemyLevel);

                        Debug.Log(unitObj);
                    }
                    // Counted only after the unit was built, so an exception skips the increment
                    // and leaves that unit out of deckMax.
                    deckSize++;
                }

                catch (Exception ex)
                {
                    if(unitDictionary == null)
                    {
                        Debug.LogError("Unit dictionary is null!");
                    }
                    else if(myDeckData == null)
                    {
                        Debug.LogError("myDeckData is null");
                    }
                    else if(myDeckData.modifiedDeckData.unitIDList == null)
                    {
                        Debug.LogError("unitIDList is null");
                    }
                    else
                    {
                        Debug.LogError(ex);
                    }
                }
            }
        }

        deckMax = deckSize;
    }

    public bool check_hand_complete()
    {
        // The hand counts as complete when the deck has nothing left to draw or when the hand
        // already holds cardHandLimit cards (7 by default).
        if (deckList.Count == 0 || handList.Count >= cardHandLimit)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// update_resource scales by Time.deltaTime, so calling this once per frame gives regeneration
    /// per second; with resourceUpdateEnabled false the pool stays fixed.
    /// </summary>
    public virtual void run_player_logic()
    {
        if(resourceUpdateEnabled)
        {
            update_resource();
        }
    }

    public virtual void initialize_player_logic()
    {
        infoDisplay.enabled = true;
        spawnPt.initialize_spawn_pt();
    }
}
