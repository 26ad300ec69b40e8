using System;
using System.Collections.Generic;
using UnityEngine;

//The overworld map. Its children are the map tiles, each with its TileData (the tile's ID is the object's name,
//as saved in UserData.tileClearList and GameData.curTileID); a tile may hold a resource well (ResourceData) as its child.
//Enabled once the login calendar is shown (GDLoginCalendarNetworkManager): it then starts the wells.
//Pressing a tile opens the combat prep window for the tile's next combat.
public class TileController : MonoBehaviour
{
    //well display while filling / when full (read by ResourceData)
    public Sprite regResourceDisplay;
    public Sprite fullResourceDisplay;

    [Serializable]
    public struct ResourceWell
    {
        public ResourceData well; //child of a tile, inactive until the map starts it
        public ResourceData.ResourceType resourceType;
    }
    public List<ResourceWell> resourceWells;

    public CombatDataDictionary combatDataDictionary;
    public CombatPrepWindow combatPrepWindow;
    public int combatOilCost; //oil a campaign battle costs

    void Start()
    {
        initialize_resource_wells();
    }

    //Each well keeps its fill timer in UserData.tileResources under its tile's name; a well without one starts empty now
    void initialize_resource_wells()
    {
        for (int i = 0; i < resourceWells.Count; i++)
        {
            string tileName = resourceWells[i].well.transform.parent.name;
            int dataIndex = UserData.tileResources.FindIndex(x => x.tileName == tileName);

            if (dataIndex < 0)
            {
                CustomTimer defaultTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(8, 0, 0));
                UserData.tileResources.Add(new UserData.TileResourceGain {
                    tileName = tileName,
                    startTime = defaultTimer.TimeStart,
                    endTime = defaultTimer.TimeEnd
                });
                dataIndex = UserData.tileResources.Count - 1;
            }

            resourceWells[i].well.initialize_fill_progress(UserData.tileResources[dataIndex], dataIndex, resourceWells[i].resourceType);
            resourceWells[i].well.gameObject.SetActive(true);
        }
    }

    //Called by a tile's button. The tile's combats are fought in order: tileClearList's clearProgress counts those won,
    //curCombatIndex is the number (from 1) of the one fought; a tile won to its end replays its last combat.
    public void open_tile(TileData tile)
    {
        string tileID = tile.gameObject.name;

        int clearProgress = 0;
        int progressIndex = UserData.tileClearList.FindIndex(x => x.mapID == tileID);
        if (progressIndex >= 0)
        {
            clearProgress = UserData.tileClearList[progressIndex].clearProgress;
        }
        else
        {
            UserData.initialize_tile_clear_dictionary();
            UserData.save_new_tile(tileID);
        }

        int nextCombat = Mathf.Min(clearProgress, tile.combatDataNameList.Count - 1);
        CombatData combatData = combatDataDictionary.find_combat_data(tile.combatDataNameList[nextCombat]);

        GameData.resourceToUse = combatOilCost;
        BattleStartButton.leaderboardBattle = false;
        CombatInitializer.currentChapterToLoad = combatData.chapterNum;
        CombatInitializer.combatPackageName = combatData.mapPackageName;

        combatPrepWindow.tileID = tileID;
        combatPrepWindow.combatIndex = nextCombat + 1;
        combatPrepWindow.gameObject.SetActive(true);
        combatPrepWindow.initialize_battle_prep(combatData);
    }
}
