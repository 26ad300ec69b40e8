using System.Collections.Generic;
using UnityEngine;

//Player 1 of a battle: the general and army of the player's main deck (UserData.generals[mainDeckNum]).
//Units wait in the deck, are drawn as cards into the hand (up to cardHandLimit) and deployed by dragging a card
//onto the field (DragHandler), or by themselves when auto deployment is on. The general's abilities go into the
//two ability slots of the battle HUD.
public class PlayerLogic : BasePlayerLogic
{
    public ItemDictionary itemDictionary;
    public GameObject dropIndicator;            //marks where the dragged unit will land
    public GeneralAbilityUse abilitySlot0;
    public GeneralAbilityUse abilitySlot1;
    public GameObject cardSpawnPos;             //where new cards appear, beside the hand
    public Camera uiCam;

    public GameObject cardPrefab;               //combat card: CombatTankCard, DragHandler, UIUnitIconAnimation

    [HideInInspector]
    public bool playerDropProcessActive;        //a card or an ability is being dragged

    public static bool autoDeplayUnit = false;
    /// <summary>
    /// Static: kept across scenes until set again. It joins the deck once per battle that starts
    /// while it is set.
    /// </summary>
    public static UserData.TankSaveData? friendTankData;   //the friend's tank rented for this battle

    public override void initialize_player_logic()
    {
        base.initialize_player_logic();

        curCost = 0;
        // Each battle starts with an empty resource and a limit of 10.
        costLimit = 10;

        UserData.GeneralData generalSave = UserData.generals[UserData.mainDeckNum];
        GeneralData myGeneralData = generalDictionary.get_general_data(generalSave.generalID);

        // The general unit must exist before its abilities are installed and the ability slots are
        // bound.
        initialize_general_data(myGeneralData, generalSave.level, true);
        generalUnit.set_player_general_ability(myGeneralData, generalSave.equippedAbilityRef);
        playerGeneral.initialized_script(generalUnit);

        // Each HUD slot matches ability slot 0 or 1, so equippedAbilityRef must hold at least two
        // entries.
        initialize_ability_slot(abilitySlot0, generalSave.equippedAbilityRef, 0);
        initialize_ability_slot(abilitySlot1, generalSave.equippedAbilityRef, 1);

        if (unitDictionary == null)
        {
            unitDictionary = UnitDictionary.unitDictionaryRef;
        }

        for (int i = 0; i < generalSave.equippedSaveData.Count; i++)
        {
            UserData.TankSaveData tData = generalSave.equippedSaveData[i];

            //tanks still under repair stay home
            if (!tData.tankDestroyed || CustomTimer.convert_to_system_struct(tData.repairFinishedTime) < CustomTimeManager.CurInstance.GetUTCTime())
            {
                initialize_player_unit(tData, i);
            }
        }

        if (friendTankData != null)
        {
            // Added after the deck's own tanks, so it is drawn last. -1 keeps its destruction out
            // of the save's tank list.
            initialize_player_unit(friendTankData.Value, -1);
        }

        // Counts the rented tank as well.
        deckMax = deckList.Count;
    }

    void initialize_ability_slot(GeneralAbilityUse abilitySlot, int[] equippedAbilityRef, int slot)
    {
        if (equippedAbilityRef[slot] >= 0)
        {
            abilitySlot.initialize_button(this);
        }
        else
        {
            abilitySlot.initialize_empty_button();
        }
    }

    //unitCtr: index of the tank in the main deck's save data (-1 for a rented tank), to record its destruction
    void initialize_player_unit(UserData.TankSaveData tData, int unitCtr)
    {
        UnitData unitData = unitDictionary.get_unit_data(tData.tankID);

        List<UserData.ItemData> itemList = new List<UserData.ItemData>();
        for (int i = 0; i < tData.items.Length; i++)
        {
            // Empty IDs and "000000" are left out of the unit's items.
            if (!string.IsNullOrEmpty(tData.items[i].itemID) && tData.items[i].itemID != "000000")
            {
                itemList.Add(tData.items[i]);
            }
        }

        GameObject cloneObj = Instantiate(unitData.get_unit_skin(1));

        CharacterBaseBehavior unit = cloneObj.GetComponent<CharacterBaseBehavior>();
        // The unit stays disabled and inactive in the deck until its card is deployed.
        unit.enabled = false;
        unit.set_combat_data(unitData, tData.level, itemList);
        unit.unitCtr = unitCtr;

        cloneObj.transform.SetParent(CombatInitializer.combatSceneObj.transform);

        set_hp_bar(cloneObj);

        cloneObj.SetActive(false);

        deckList.Add(cloneObj);
    }

    public override void run_player_logic()
    {
        base.run_player_logic();

        // At most one card is drawn per frame, always from the front of the deck.
        if (deckList.Count > 0 && handList.Count < cardHandLimit)
        {
            draw_card();
        }

        // Waits while the player is dragging, so that auto deployment does not spend the resource
        // that a drop needs.
        if (autoDeplayUnit && resourceUpdateEnabled && !playerDropProcessActive)
        {
            auto_deploy_unit();
        }
    }

    //moves the next unit of the deck into the hand as a card
    void draw_card()
    {
        GameObject unitObj = deckList[0];
        deckList.RemoveAt(0);

        CharacterBaseBehavior unit = unitObj.GetComponent<CharacterBaseBehavior>();

        GameObject card = Instantiate(cardPrefab, cardSpawnPos.transform.position, Quaternion.identity);
        card.transform.SetParent(cardSpawnPos.transform.parent);
        // Cards appear at 1.4× scale.
        card.transform.localScale = new Vector3(1.4f, 1.4f, 1);

        card.GetComponent<CombatTankCard>().update_unit(new CombatTankCard.TankCombatCardData {
            tankType = unit.unitData.myData.tankType,
            tankPortrait = unit.unitData.TankCardSprite,
            rarity = unit.unitData.myData.rarity,
            level = unit.myLevel,
            cost = unit.cost
        });
        card.GetComponent<DragHandler>().initialize_button(unitObj, this, spawnPt, unit.cost);

        handList.Add(card);
        UIUnitIconController.iconReader.Add(card);
    }

    //auto deployment: the first affordable card of the hand goes to a random point of the deployment area
    void auto_deploy_unit()
    {
        for (int i = 0; i < handList.Count; i++)
        {
            DragHandler card = handList[i].GetComponent<DragHandler>();
            CharacterBaseBehavior unit = card.unitPrefab.GetComponent<CharacterBaseBehavior>();

            // A disabled card, such as one already being deployed, is skipped.
            if (card.enabled && unit_placeable(card.cardCost, unit.unitData.myData.rarity))
            {
                // A random point within half the spawn width either side. Example: width 6 gives
                // −3 to 3.
                Vector3 dropPt = spawnPt.transform.position + Vector3.right * Random.Range(-spawnPt.spawnWidth / 2f, spawnPt.spawnWidth / 2f);

                // The cost is paid before deployment, and only one unit is deployed per frame.
                modify_resource(card.cardCost);
                card.unitPrefab.transform.position = spawnPt.get_actual_spawn_pt(dropPt);
                card.confirm_unit_deployment();
                return;
            }
        }
    }

    public void remove_hand(GameObject card)
    {
        handList.Remove(card);
    }

    public void enable_drop_pos()
    {
        dropIndicator.SetActive(true);
    }

    public void disable_drop_pos()
    {
        dropIndicator.SetActive(false);
    }

    public void update_drop_pos(Vector3 dropPt)
    {
        dropIndicator.transform.position = spawnPt.get_actual_spawn_pt(dropPt);
    }

    public static void switch_unit_deploy()
    {
        // Static, so the choice carries over to later battles.
        autoDeplayUnit = !autoDeplayUnit;
    }
}
