/*
 * Loads every DeckData prefab from the Resources folders DeckData/Zone 0 Decks through Zone 9
 * Decks. It rewrites each entry's unitID from a unit's myData.unitName to the name of that unit's
 * GameObject in UnitDictionary. Entries with no matching unit are left as they are. The loaded
 * components are changed in place and returned in folder order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckDataConversionTool : MonoBehaviour {

    public UnitDictionary unitDictionary;
    public UnitCreationTool unitCreationTool;
    public GeneralDictionary generalDictionary;

    public GameObject emptyDeck;
    public DeckData selectedDeckData;

    private void load_all_map(ref List<DeckData> deckInput,string pathName)
    {
        Object[] objArray;
        objArray = Resources.LoadAll<Object>("DeckData/"+pathName);
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            deckInput.Add(((GameObject)objArray[counter]).GetComponent<DeckData>());
        }
    }

    public void convert_deck_data(DeckData deckData)
    {
        for (int deck_counter = 0; deck_counter < deckData.deckEntry.Count; deck_counter++)
        {
            // Find index of unit
            int index = unitDictionary.unitDataList.FindIndex(x => x.myData.unitName == deckData.deckEntry[deck_counter].unitID);
            // Set to index of unit
            if (index >= 0)
            {
                // Only reached when FindIndex found a unit; it returns the first unit with that
                // name, or -1 when none matches.
                DeckData.DeckEntry deckEntryRef = deckData.deckEntry[deck_counter];
                deckEntryRef.unitID = unitDictionary.unitDataList[index].gameObject.name;
                // Entries are structs, so the edited copy must be written back into the list or
                // the change is lost.
                deckData.deckEntry[deck_counter] = deckEntryRef;
            }
        }
    }

    public DeckData[] convert_all_unit_data()
    {
        List<DeckData> deckList = new List<DeckData>();
        // Each call appends to the same list, so the result keeps zone order.
        load_all_map(ref deckList, "Zone 0 Decks");        
        load_all_map(ref deckList, "Zone 1 Decks");
        load_all_map(ref deckList, "Zone 2 Decks");
        load_all_map(ref deckList, "Zone 3 Decks");
        load_all_map(ref deckList, "Zone 4 Decks");
        load_all_map(ref deckList, "Zone 5 Decks");
        load_all_map(ref deckList, "Zone 6 Decks");
        load_all_map(ref deckList, "Zone 7 Decks");
        load_all_map(ref deckList, "Zone 8 Decks");
        load_all_map(ref deckList, "Zone 9 Decks");

        

        for (int counter = 0; counter < deckList.Count; counter++)
        {
            convert_deck_data(deckList[counter]);
        }

        return deckList.ToArray();
    }
}
