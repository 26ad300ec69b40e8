/*
 * Stores a general's deck on a prefab: the general's name and level plus per-unit entries, with a
 * compact count-based form in modifiedDeckData. set_deck_data appends one entry per equipped unit
 * from UserData.GeneralData. It takes each unit's name from UnitDictionary.
 */
using System.Collections.Generic;
using UnityEngine;


public class DeckData : MonoBehaviour
{
    // Added unit count to reduce heirarhical memory pressure by simplifying the structure
    // This is better for assetbundle loading
    [System.Serializable]
    public struct UnitEntry
    {        
        public string unitID;
        public int unitCount;
        
    }

    // Contains general deck data info
    [System.Serializable]
    public struct DeckDataRevamp
    {
        public string genName;
        public int genLevel;
        public List<UnitEntry> unitIDList;
    }


    [System.Serializable]
    public struct BoxDrop
    {
        public GameObject boxObj;
        public int boxWeight;
    }

    [System.Serializable]
    public struct DeckEntry
    {
        public int unitType;
        public int unitTier;
        public string unitID;
        public int levelNum;//valid range 1-3
        public float dropChance;
        public List<BoxDrop> boxData;
        public bool useAbility;
        public List<AIAbilityUse.AbilityCondition> abilityUse;//valid range 0-4
    }



    public string generalName;
    [HideInInspector]
    public int maxTankCost =20;
    public int generalLevel;


    [HideInInspector]
    public List<AIAbilityUse.AbilityCondition> generalAbilityUse;
    public List<DeckEntry> deckEntry;
    public GeneralDictionary genDictionary;

    public DeckDataRevamp modifiedDeckData;

    // Take in a General Data and convert to deckdata
    public void set_deck_data(UserData.GeneralData generalIn, UnitDictionary dictionary)
    {
        generalName = generalIn.generalID;
        generalLevel = generalIn.level;
        // One struct is reused for every entry. List.Add stores a copy, so later writes don't
        // change entries already added. Fields other than unitID and levelNum stay at their
        // defaults.
        DeckEntry tempEntry = new DeckEntry();
        for (int pass = 0; pass < generalIn.equippedSaveData.Count; pass++)
        {
            UnitData unitdata = dictionary.get_unit_data(generalIn.equippedSaveData[pass].tankID);
            // Stores the unit's myData.unitName, the form that
            // DeckDataConversionTool.convert_deck_data matches against.
            tempEntry.unitID = unitdata.myData.unitName;
            tempEntry.levelNum = generalIn.equippedSaveData[pass].level;
            // Appends to the existing list, so a second call adds the units again.
            deckEntry.Add(tempEntry);
        }
    }
}
