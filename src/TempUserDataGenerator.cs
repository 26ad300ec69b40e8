/*
 * Fills the static UserData fields with a new account built from values set in the Unity editor:
 * the resource trackers, the deck's general and its units. create_user_data resets the lists and
 * builds one general whose equipped tanks come from the deck's unit IDs. create_user_data_test
 * runs create_user_data first, then replaces that general's level and equipment with 15 random
 * units from unitDataList.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempUserDataGenerator : MonoBehaviour //temp for testing
{
    //temporary server simulating. Should not exist
    public UserData.ResourceTracker oil;
    public UserData.ResourceTracker steel;
    public UserData.ResourceTracker currency;
    public UserData.ResourceTracker gem;

    public bool createList;

    public DeckData playerDeckData;

    public void create_user_data()
    {
        UserData.saveFileVer = 0; //temp 0

        UserData.oil = oil;
        UserData.metal = steel;
        UserData.currency = currency;
        UserData.cores = gem;
        UserData.itemFailStacks = 0;

        UserData.maxCardLimit = playerDeckData.maxTankCost;

        UserData.GeneralData genData = new UserData.GeneralData();

        UserData.tankList = new List<UserData.TankSaveData>();
        UserData.mainDeckNum = 0;
        UserData.tankCostLimit = 20;
        UserData.mailBoxData = new List<MailBoxData>();
        UserData.TankObtainedHistory.Clear();

        //data generation
        genData.generalID = playerDeckData.modifiedDeckData.genName;
        Debug.Log(genData.generalID);
        genData.level = playerDeckData.modifiedDeckData.genLevel;

        // Only the general's level is raised to at least 1; the tanks below still use the
        // unchanged deck level.
        if(genData.level < 1){
            genData.level = 1;
        }

        genData.equippedAbilityRef = new int[2];
        genData.equippedAbilityRef[0] = -1;
        genData.equippedAbilityRef[1] = -1;

        genData.equippedSaveData = new List<UserData.TankSaveData>();

        var unitID_List = playerDeckData.modifiedDeckData.unitIDList;

        for(int i = 0; i < unitID_List.Count; i++){
            genData.equippedSaveData.Add(UserData.create_new_tank(unitID_List[i].unitID, playerDeckData.modifiedDeckData.genLevel));

            // With createList set, each deck unit is built a second, separate time for the owned
            // tank list.
            if(createList){
                UserData.tankList.Add(UserData.create_new_tank(unitID_List[i].unitID, playerDeckData.modifiedDeckData.genLevel));
            }
        }

        UserData.factorySlots = new List<UserData.FactoryConstState>();
        UserData.tileResources = new List<UserData.TileResourceGain>();
        UserData.generals = new List<UserData.GeneralData>();
        UserData.generals.Add(genData);

        UserData.initialize_item_slots();
        UserData.tileClearList = new List<UserData.MapSaveProgress>();
        UserData.scoutingList = new UserData.ScoutSaveData[GameData.MAX_SCOUTING_SLOT];
    }

    public void create_user_data_test(int unitLevel){
        create_user_data();

        // mgen is written back into generals[0] at the end, so the edits persist even if
        // GeneralData is a value type.
        var mgen = UserData.generals[0];

        mgen.level = unitLevel;
        mgen.equippedSaveData = new List<UserData.TankSaveData>();

        for(int i = 0; i < 15; i++){
            // Random.Range with int arguments excludes the maximum, so the index stays between 0
            // and Length - 1. The object name of the UnitData is passed as the tank ID.
            mgen.equippedSaveData.Add(UserData.create_new_tank(unitDataList[Random.Range(0, unitDataList.Length)].name, unitLevel));
        }

        UserData.generals[0] = mgen;
    }

    public UnitData[] unitDataList;

}
