/*
 * Holds the player's whole game state in static fields and converts it to and from a JSON save
 * string. load_save_file_JSON parses a save with SimpleJSON and rebuilds the reserve tanks,
 * general decks, resources, map progress, item inventories, mail, history, lifetime counters and
 * scouting slots in a fixed order, then passes the node to GDMileageSystem.
 * convert_save_file_S_JSON walks the same fields back out, increments saveFileVer and, when no
 * required string was null, also writes a local copy that adds session time. Between those two
 * calls, gameplay helpers change the same statics: add_resource updates a tracker and its lifetime
 * totals, new items are rolled and filed into three typed lists, and tanks move between tankList
 * and the generals' decks. BinaryWriter/BinaryReader pairs encode a general and its tanks for
 * invasion exchange, and a separate settings text file holds four option flags.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class UserData
{
    //tank inventory
    public static int NUMITEMS = 3; //total number of item slots, exc gen slot 

    /// <summary>
    /// Copied from the save on load. If it is null at save time, "NULL" is written in its place and
    /// the local TempData.txt copy is not written.
    /// </summary>
    public static string lastLoginTime = string.Empty;
    public static string userName = string.Empty;
    public static int playerID = -1; //not used for now
    public static bool tutorialActive = true;

    public static bool maginotCleared;
    public static string miscTriggerMessage;
    public static bool gameStartSignal;
    public static string combatNameRef;
    public static bool detailedData;
    public static bool gamePaused;

    public static bool clickDropEnabled;

    public static bool resetData;
    public static bool loggedIn = false;
    public static bool enableDeveloperProgress;

    public static bool enableBarView;
    public static LanguageSupported curLanguage;

    public static bool userDataLoaded = false;
    /// <summary>
    /// Read from "saveFileVer" on load, and 0 when the key is absent or empty. Each
    /// convert_save_file_S_JSON call writes the current value and then increments it, so a save
    /// string carries the number as it stood before that call.
    /// </summary>
    public static int saveFileVer;

    /// <summary>
    /// Written into the save as "userEmail", or as "NULL" when null, which also stops the local
    /// copy being written. load_save_file_JSON does not assign it; get_user_email reads it from a
    /// raw save without a full load.
    /// </summary>
    public static string userEmail;

    /// <summary>
    /// Reserve capacity checked by add_tank_to_collection. Load raises any stored value below 50 to
    /// 50, and that includes a missing key, which AsInt reads as 0.
    /// </summary>
    public static int maxCardLimit;

    public enum LanguageSupported
    {
        ENG,
        KOR,
        CHI,
        JAP
    }

    /// <summary>
    /// One scouting slot. Only a slot whose state is above GameData.ScoutingState.CONFIRMED has its
    /// tank and dates saved and loaded; every other slot keeps only its state number.
    /// </summary>
    public struct ScoutSaveData
    {
        public int state;
        public TankSaveData tankData;
        public CustomTimer.CustomTimeStruct dateDeployed;
        public CustomTimer.CustomTimeStruct dateReturn;

        /// <summary>
        /// Resets the slot to state 0 with a default tank and sets both dates to the same current
        /// UTC time. The default tank's items array is null; save_scouting_data fills it with empty
        /// slots before writing.
        /// </summary>
        public void initialize_data()
        {
            state = 0;
            tankData = new TankSaveData();
            dateDeployed = new CustomTimer.CustomTimeStruct(CustomTimeManager.CurInstance.GetUTCTime());
            dateReturn = new CustomTimer.CustomTimeStruct(CustomTimeManager.CurInstance.GetUTCTime());
        }
    }

    /// <summary>
    /// Saved as "tankCostLimit" and read back with AsInt, so a save without the key loads it as 0.
    /// </summary>
    public static int tankCostLimit;
    /// <summary>
    /// After load_scouting_data this array always has GameData.MAX_SCOUTING_SLOT entries, whether
    /// or not the save held scouting data.
    /// </summary>
    public static ScoutSaveData[] scoutingList;
    
    /// <summary>
    /// Reserve tanks that are not in any deck. equip_tanks and unequip_tanks move entries between
    /// this list and a general's equippedSaveData, and add_tank_to_collection caps its length at
    /// maxCardLimit.
    /// </summary>
    public static List<TankSaveData> tankList;
    /// <summary>
    /// Tank IDs the player has obtained. CheckTankObtained adds an ID only when it is absent, so
    /// each ID appears once. Load replaces the whole list, and the property below returns this live
    /// list rather than a copy.
    /// </summary>
    protected static List<string> tankObtainedHistory = new List<string>();
    public static List<string> TankObtainedHistory
    {
        get
        {
            return tankObtainedHistory;
        }
    }

    /// <summary>
    /// Returns true only when tankID was already recorded. With addTankToHistory set, a new ID is
    /// recorded but the call still returns false. Example: with an empty history,
    /// CheckTankObtained("A", true) returns false and stores "A"; repeating the call returns true.
    /// When the first test fails, the second Contains check on the else branch is always true.
    /// </summary>
    public static bool CheckTankObtained(string tankID, bool addTankToHistory = false)
    {
        //if the tank id exists in the history, return it
        if(tankObtainedHistory.Contains(tankID))
            return true;

        //if it is a new tank and needs to be recorded, record it
        else if(addTankToHistory && !tankObtainedHistory.Contains(tankID))
            tankObtainedHistory.Add(tankID);

        return false;
    }

    /// <summary>
    /// Index into generals of the deck that replace_player_deck rewrites. It is saved and loaded
    /// under the key "mainDecNum", spelled that way in both places.
    /// </summary>
    public static int mainDeckNum = 0;

    /// <summary>
    /// One GeneralData per deck, in save order. GeneralData is a struct, so changing a scalar field
    /// means reading the entry, editing it and writing it back. The equippedSaveData list inside it
    /// is a reference and can be changed in place.
    /// </summary>
    public static List<GeneralData> generals;

    /// <summary>
    /// Set by add_tank_to_collection only when the tank fits in the reserve; show_unit_animation
    /// reads it later.
    /// </summary>
    static TankSaveData lastObtainedTank;

    /// <summary>
    /// Struct trackers. add_resource copies one out, changes the copy and assigns it back. Load
    /// sets only curResourceCount, so maxResourceCount keeps whatever value it held before the
    /// load.
    /// </summary>
    public static ResourceTracker oil;
    public static ResourceTracker metal;
    public static ResourceTracker currency;
    public static ResourceTracker cores; //also called supply
    public static ResourceTracker blueprint;

    /// <summary>
    /// A general with its deck of tanks. The loader always gives equippedAbilityRef two entries,
    /// and the saver reads indexes 0 and 1 without checking its length.
    /// </summary>
    public struct GeneralData
    {
        public string generalID;
        public int level;
        public int experience;
        public List<TankSaveData> equippedSaveData;
        public int[] equippedAbilityRef;
    }

    public struct GeneralAbilityStorageData
    {
        public string abilityID;
        public int currentChargeCount;
    }

    public struct CardCollectionData
    {
        public List<TankSaveData> lightTank;
        public List<TankSaveData> mediumTank;
        public List<TankSaveData> heavyTank;
        public List<TankSaveData> tankDestroyers;
        public List<TankSaveData> artillery;
    }

    public CardCollectionData observedTankList;
    public CardCollectionData collectedTankList;

    /// <summary>
    /// Expands each unitIDList entry into unitCount fresh level-1 tanks and makes them the main
    /// deck's tanks, replacing its general ID and level as well. Experience and ability refs are
    /// kept. Example: entries (A, 2) and (B, 1) give tanks A, A, B. The tanks that were in the deck
    /// are not moved to tankList.
    /// </summary>
    public static void replace_player_deck(DeckData newDeck)
    {
        List<TankSaveData> generatedTanks = new List<TankSaveData>();
        for(int i = 0; i < newDeck.modifiedDeckData.unitIDList.Count; ++i)
        {
            for(int j = 0; j < newDeck.modifiedDeckData.unitIDList[i].unitCount; ++j)
            {
                generatedTanks.Add(create_new_tank(newDeck.modifiedDeckData.unitIDList[i].unitID, 1));
            }
        }

        // A List indexer returns a struct copy, and C# rejects assigning a field on it directly,
        // so the entry is copied out, edited and stored back below.
        GeneralData newData = generals[mainDeckNum];

        newData.equippedSaveData = generatedTanks;
        newData.generalID = newDeck.modifiedDeckData.genName;
        newData.level = newDeck.modifiedDeckData.genLevel;
        generals[mainDeckNum] = newData;
    }

    public struct MapSaveProgress
    {
        public string mapID;
        public int clearProgress;
    }

    /// <summary>
    /// Persisted list of map progress. tileClearDictionary is a lookup built from this list, and
    /// load_save_file_JSON replaces only the list, so initialize_tile_clear_dictionary has to run
    /// after each load before save_new_tile is used.
    /// </summary>
    public static List<MapSaveProgress> tileClearList;
    public static Dictionary<string, MapSaveProgress> tileClearDictionary;
    /// <summary>
    /// Keeps the first entry for each mapID and skips later duplicates. The values are struct
    /// copies, so a clearProgress later changed in the list does not change the dictionary's copy,
    /// and the reverse also holds.
    /// </summary>
    public static void initialize_tile_clear_dictionary()
    {
        tileClearDictionary = new Dictionary<string, MapSaveProgress>();
        for(int i = 0; i < tileClearList.Count; ++i)
        {
            if(!tileClearDictionary.ContainsKey(tileClearList[i].mapID))
            {
                tileClearDictionary[tileClearList[i].mapID] = tileClearList[i];
            }
        }
    }
    /// <summary>
    /// Adds a map with progress 0 to both the list and the dictionary when the dictionary lacks it.
    /// Only the dictionary is checked, so it must exist and be in step with the list, or this
    /// throws or adds a duplicate list entry.
    /// </summary>
    public static void save_new_tile(string mapIDToSave)
    {
        if(!tileClearDictionary.ContainsKey(mapIDToSave))
        {
            tileClearList.Add(new MapSaveProgress() { mapID = mapIDToSave, clearProgress = 0 });
            // Reads back the entry just appended, so the list and the dictionary start with the
            // same values.
            tileClearDictionary[tileClearList[tileClearList.Count - 1].mapID] = tileClearList[tileClearList.Count - 1];
        }
    }

    public static List<Invader> invaders;

    /// <summary>
    /// Construction slot states, saved with start, end and ad times. On load a slot without a
    /// stored ad year gets the current time, and droppedTank is null when none is stored.
    /// </summary>
    public static List<FactoryConstState> factorySlots;
    public static List<TileResourceGain> tileResources;

    /// <summary>
    /// Unequipped offensive items. remove_item, item_count, paste_item_list, fetch_item and
    /// replace_item all select among the three typed lists by itemType: 0 offensive, 1 defensive, 2
    /// mobility.
    /// </summary>
    static List<ItemData> offensiveItems;
    public static List<ItemData> OffensiveItems
    {
        get
        {
            return offensiveItems;
        }
    }

    static List<ItemData> defensiveItems;
    public static List<ItemData> DefensiveItems
    {
        get
        {
            return defensiveItems;
        }
    }

    static List<ItemData> mobilityItems;
    public static List<ItemData> MobilityItems
    {
        get
        {
            return mobilityItems;
        }
    }

    /// <summary>
    /// Saved as "itemFailStacks" and restored on load; no method in this class changes it.
    /// </summary>
    public static int itemFailStacks;

    /// <summary>
    /// Number of attribute rolls an item gets: one block of GameData.ATTRIBUTE_PER_TIER per tier
    /// above 1, plus one per upgrade. If that constant were 2, tier 3 with 1 upgrade would give
    /// (3-1)*2+1 = 5 rolls, and tier 1 with no upgrades would give 0.
    /// </summary>
    public static int calc_attribute_count(int tier, int upgrade)
    {
        return (tier - 1) * GameData.ATTRIBUTE_PER_TIER + upgrade;
    }

    /// <summary>
    /// Looks the item up by its ID, then replaces the ID with the dictionary entry's itemName,
    /// resets upgradeCount to 0 and sets rarity to the entry's tier. Attributes are kept as passed.
    /// ItemData is a struct, so the caller gets the changed copy as the return value, not through
    /// the argument.
    /// </summary>
    public static ItemData convert_different_item(ItemData itemData)
    {
        Item foundItem = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID);
        itemData.itemID = foundItem.itemName; //this is temporary fix since wcf will convert id to item name
        itemData.upgradeCount = 0;
        itemData.itemRarity = foundItem.itemTier;
        return itemData;
    }

    /// <summary>
    /// Applies one upgrade roll to an existing item, the same rule as one pass of create_new_item's
    /// loop. While the item has fewer distinct attributes than its rarity, a random ID is either
    /// stacked onto a matching attribute or added with one stack; once the count reaches rarity, a
    /// random existing attribute gains a stack. upgradeCount rises by one on either path, and ref
    /// passes the change back to the caller's struct.
    /// </summary>
    public static void add_item_attribute(ref ItemData itemRef)
    {
        int curNumAtt = itemRef.itemAttributes.Count;
        if(curNumAtt < itemRef.itemRarity)
        {
            //get a random attribute ID
            string generatedID = GameData.ATTRIBUTE_ID_LIST[UnityEngine.Random.Range(0, GameData.ATTRIBUTE_ID_LIST.Length)];

            //if there is an existing attribute with same name raise its stack
            int idx = itemRef.itemAttributes.FindIndex(x => x.attributeID == generatedID);
            if(idx >= 0)
            {
                //can only get in this condition if the number of attributes isn't above tier number
                var temp = itemRef.itemAttributes[idx];
                temp.stackCount += 1;
                itemRef.itemAttributes[idx] = temp;
            }
            else
            {
                //create new attribute with 1 stack
                ItemAttribute tempAtt = new ItemAttribute() { attributeID = generatedID, stackCount = 1 };
                itemRef.itemAttributes.Add(tempAtt);
            }
        }
        else
        {
            //randomly select a stack value and add
            int randIdx = UnityEngine.Random.Range(0, itemRef.itemAttributes.Count);
            var temp = itemRef.itemAttributes[randIdx];
            temp.stackCount += 1;

            itemRef.itemAttributes[randIdx] = temp;
        }

        itemRef.upgradeCount++;
    }

    /// <summary>
    /// Builds a new item of the given tier with upgradeCount 0 and rolls calc_attribute_count(tier,
    /// 0) attributes. Every roll adds exactly one stack, so the total of all stackCounts equals the
    /// roll count. Example: tier 2 with 3 rolls. Roll 1 adds X with 1 stack, roll 2 draws X again
    /// and makes it 2, and roll 3 either adds Y with 1 stack or stacks X further. The item is
    /// returned, not stored in any list.
    /// </summary>
    public static ItemData create_new_item(Item item)
    {
        int attributeCountReq = 0;
        ItemData newItem = new ItemData()
        {
            itemID = item.name,
            itemAttributes = new List<ItemAttribute>(),
            itemRarity = item.itemTier,
            upgradeCount = 0
        };

        // Because upgradeCount is 0 here, this is just the tier part of the formula; upgrades add
        // their rolls later through add_item_attribute.
        attributeCountReq = calc_attribute_count(item.itemTier, newItem.upgradeCount);

        for(int i = 0; i < attributeCountReq; ++i)
        {
            //first check num of total attributes (number of attributes = tier number)
            //the # of atts cant be higher than tier limit
            int curNumAtt = newItem.itemAttributes.Count;
            // The cap on distinct attributes is the tier itself, so a tier-1 item can hold at most
            // one attribute ID.
            if(curNumAtt < item.itemTier)
            {
                //get a random attribute ID
                string generatedID = GameData.ATTRIBUTE_ID_LIST[UnityEngine.Random.Range(0, GameData.ATTRIBUTE_ID_LIST.Length)];

                //if there is an existing attribute with same name raise its stack
                int idx = newItem.itemAttributes.FindIndex(x => x.attributeID == generatedID);
                if(idx >= 0)
                {
                    //can only get in this condition if the number of attributes isn't above tier number
                    var temp = newItem.itemAttributes[idx];
                    temp.stackCount += 1;

                    newItem.itemAttributes[idx] = temp;
                }
                else
                {
                    //create new attribute with 1 stack
                    ItemAttribute tempAtt = new ItemAttribute() { attributeID = generatedID, stackCount = 1 };
                    newItem.itemAttributes.Add(tempAtt);
                }
            }
            else
            {
                //randomly select a stack value and add
                int randIdx = UnityEngine.Random.Range(0, newItem.itemAttributes.Count);
                var temp = newItem.itemAttributes[randIdx];
                temp.stackCount += 1;

                newItem.itemAttributes[randIdx] = temp;
            }
        }
        // Passes the current totalItemCollectionCount to the achievement system. This method does
        // not change that counter; add_item increments it when the item is filed.
        AchievementData.update_achievement(AchievementData.AchieveType.EQUIPS, totalItemCollectionCount);
        return newItem;
    }

    /// <summary>
    /// Resolves the ID through ItemDictionary and rolls a fresh item from the entry it finds.
    /// </summary>
    public static ItemData create_new_item(string itemName)
    {
        return create_new_item(ItemDictionary.curItemDictionary.find_item_by_ID(itemName));
    }

    /// <summary>
    /// Increments totalItemCollectionCount first, then files the item by the dictionary entry's
    /// itemType. An item whose type matches none of the three branches is still counted but is
    /// stored in no list.
    /// </summary>
    public static void add_item(ItemData itemToAdd)
    {
        Item tempItem = ItemDictionary.curItemDictionary.find_item_by_ID(itemToAdd.itemID);

        totalItemCollectionCount++;

        if(tempItem.itemType == Item.ItemType.OFFENSIVE)
        {
            offensiveItems.Add(itemToAdd);
        }
        else if(tempItem.itemType == Item.ItemType.DEFENSIVE)
        {
            defensiveItems.Add(itemToAdd);
        }
        else if(tempItem.itemType == Item.ItemType.MOBILITY)
        {
            mobilityItems.Add(itemToAdd);
        }
    }

    /// <summary>
    /// itemRef is an index within the typed list, and the items after it shift down by one. An
    /// itemType outside 0 to 2 removes nothing.
    /// </summary>
    public static void remove_item(int itemType, int itemRef)
    {
        if(itemType == 0)
            offensiveItems.RemoveAt(itemRef);
        else if(itemType == 1)
            defensiveItems.RemoveAt(itemRef);
        else if(itemType == 2)
            mobilityItems.RemoveAt(itemRef);
    }

    /// <summary>
    /// Any itemType other than 0 or 1 returns the mobility count, including values above 2.
    /// </summary>
    public static int item_count(int itemType)
    {
        if(itemType == 0)
            return offensiveItems.Count;
        else if(itemType == 1)
            return defensiveItems.Count;

        return mobilityItems.Count;
    }

    /// <summary>
    /// Stores the caller's list object itself, so later changes to itemList show in the inventory.
    /// Any itemType other than 0 or 1 replaces the mobility list.
    /// </summary>
    public static void paste_item_list(int itemType, List<ItemData> itemList)
    {
        if(itemType == 0)
            offensiveItems = itemList;
        else if(itemType == 1)
            defensiveItems = itemList;
        else
            mobilityItems = itemList;
    }

    /// <summary>
    /// Gives all three lists fresh empty instances. load_save_file_JSON creates its own lists, so
    /// calling this after a load discards the loaded items.
    /// </summary>
    public static void initialize_item_slots()
    {
        offensiveItems = new List<ItemData>();
        defensiveItems = new List<ItemData>();
        mobilityItems = new List<ItemData>();
    }

    /// <summary>
    /// Returns a struct copy. Scalar fields changed on it do not reach the stored item, while its
    /// itemAttributes list is the same object as the stored one.
    /// </summary>
    public static ItemData fetch_item(int itemType, int itemSlot)
    {
        if(itemType == 0)
            return offensiveItems[itemSlot];
        else if(itemType == 1)
            return defensiveItems[itemSlot];
        else
            return mobilityItems[itemSlot];
    }

    /// <summary>
    /// Removes the item at itemSlot from list itemType, files newItem by its own dictionary type
    /// through add_item, and returns Count-1 of list itemType. That index refers to newItem only
    /// when newItem's type matches itemType. Reusing add_item also raises totalItemCollectionCount
    /// by one on each call.
    /// </summary>
    public static int replace_item(int itemType, int itemSlot, ItemData newItem)
    {//temporary solution 
        remove_item(itemType, itemSlot);
        add_item(newItem);

        if(itemType == 0)
            return offensiveItems.Count - 1;
        if(itemType == 1)
            return defensiveItems.Count - 1;

        return mobilityItems.Count - 1;
    }

    /// <summary>
    /// An item instance. Throughout this class the itemID "000000" marks an empty tank slot, and
    /// the empty slots built here leave itemAttributes null.
    /// </summary>
    public struct ItemData
    {
        public string itemID;
        public int itemRarity;
        public int upgradeCount;
        public List<ItemAttribute> itemAttributes;
    }

    public struct ItemAttribute
    {
        public string attributeID;
        public int stackCount;
    }

    /// <summary>
    /// A maxResourceCount above 0 acts as a cap in add_resource; 0 or below means no cap applies.
    /// </summary>
    [System.Serializable]
    public struct ResourceTracker
    {
        public int curResourceCount;
        public int maxResourceCount;
    }

    public enum ResourceType
    {
        Oil,
        Metal,
        Currency,
        Cores,
        Blueprints
    }

    //add resources to appropriate type of resource
    //the return value is the difference that goes above max
    public static int add_resource(ResourceType resType, int resourceToAdd, bool allowOverflow = true)
    {
        // A copy of the selected tracker. The branch at the end assigns it back to the matching
        // static, and only that assignment makes the change last. Any ResourceType not listed maps
        // to blueprint.
        ResourceTracker tempRef;
        if(resType == ResourceType.Oil)
            tempRef = oil;
        else if(resType == ResourceType.Metal)
            tempRef = metal;
        else if(resType == ResourceType.Currency)
            tempRef = currency;
        else if(resType == ResourceType.Cores)
            tempRef = cores;
        else
            tempRef = blueprint;

        // Example: cur 90, max 100, add 30 with allowOverflow false gives testVal 120 > 100 and
        // diff 10, so cur becomes 100 and 20 is returned. With allowOverflow true, the default,
        // cur becomes 120 and 0 is returned.
        int remainingOverflow = 0;
        //there is a cap, and its not allowed to overflow
        if(tempRef.maxResourceCount > 0)
        {
            int testVal = tempRef.curResourceCount + resourceToAdd;
            if(!allowOverflow && testVal > tempRef.maxResourceCount)
            {
                int diff = tempRef.maxResourceCount - tempRef.curResourceCount;
                // diff is 0 or less when the tracker is already at or above its cap. Then nothing
                // is added and the whole amount comes back as overflow.
                if(diff > 0)
                {
                    tempRef.curResourceCount += diff;
                    remainingOverflow = resourceToAdd - diff;
                }
                else
                    remainingOverflow = resourceToAdd;
            }
            else
            {
                tempRef.curResourceCount += resourceToAdd;
            }
        }
        else
        {
            tempRef.curResourceCount += resourceToAdd;
        }

        if(resType == ResourceType.Oil)
        {
            // Only the part actually stored counts as collected, which is the amount minus the
            // overflow. A negative amount is added to the used total as a negative number, so used
            // totals grow downward, and an amount of 0 takes the used branch and changes nothing.
            if(resourceToAdd > 0)
            {
                totalOilCollected += resourceToAdd - remainingOverflow;
                AchievementData.update_achievement(AchievementData.AchieveType.OIL, totalOilCollected);
            }
            else
                totalOilUsed += resourceToAdd;
            oil = tempRef;
        }
        else if(resType == ResourceType.Metal)
        {
            if(resourceToAdd > 0)
            {
                totalMetalCollected += resourceToAdd - remainingOverflow;
                AchievementData.update_achievement(AchievementData.AchieveType.METAL, totalMetalCollected);
            }
            else
                totalMetalUsed += resourceToAdd;
            metal = tempRef;
        }
        else if(resType == ResourceType.Currency)
        {
            if(resourceToAdd > 0)
            {
                totalCurrencyCollected += resourceToAdd - remainingOverflow;
                AchievementData.update_achievement(AchievementData.AchieveType.CURRENCY, totalCurrencyCollected);
            }
            else
                totalCurrencyUsed += resourceToAdd;
            currency = tempRef;
        }
        else if(resType == ResourceType.Cores)
        {
            // Cores and blueprints update their lifetime totals but, unlike the other three
            // resources, report no achievement.
            if(resourceToAdd > 0)
                totalCoreCollected += resourceToAdd - remainingOverflow;
            else
                totalCoreUsed += resourceToAdd;
            cores = tempRef;
        }
        else
        {
            if(resourceToAdd > 0)
                totalBlueprintCollected += resourceToAdd - remainingOverflow;
            else
                totalBlueprintUsed += resourceToAdd;
            blueprint = tempRef;
        }

        return remainingOverflow;
    }
    
    /// <summary>
    /// A tank instance. items is meant to hold NUMITEMS slots, but a default-constructed value has
    /// items null, and readers such as the saver index it directly.
    /// </summary>
    public struct TankSaveData
    {
        public string tankID;
        public int level;
        public int experience;
        public bool tankDestroyed;
        public bool locked;
        public CustomTimer.CustomTimeStruct repairFinishedTime;

        public ItemData[] items;
    }

    //used to create new tanks for ai etc
    public static TankSaveData create_new_tank(string inputID, int level)
    {
        TankSaveData returnData = new TankSaveData();

        returnData.tankID = inputID;
        returnData.level = level;
        returnData.tankDestroyed = false;
        returnData.locked = false;
        returnData.repairFinishedTime = CustomTimer.convert_to_my_structure(System.DateTime.UtcNow);

        returnData.items = new ItemData[UserData.NUMITEMS];
        for(int i = 0; i < UserData.NUMITEMS; ++i)
        {
            returnData.items[i] = new ItemData();
            returnData.items[i].itemID = "000000";
        }

        return returnData;
    }

    /// <summary>
    /// Copies the scalar fields into a new tank. The items array is newly allocated with default
    /// entries, so the source tank's equipment is not carried into the copy.
    /// </summary>
    public static TankSaveData create_duplicate_copy(TankSaveData input)
    {
        return new TankSaveData()
        {
            level = input.level,
            repairFinishedTime = input.repairFinishedTime,
            tankDestroyed = input.tankDestroyed,
            locked = input.locked,
            tankID = input.tankID,
            experience = input.experience,
            items = new ItemData[UserData.NUMITEMS]
        };
    }

    /// <summary>
    /// If the reserve has room, the tank is appended, recorded in the history, counted for
    /// achievements and remembered as lastObtainedTank. If not, it goes to the mailbox and a popup
    /// is shown. Returns false only in the mail case. saveRequired triggers SavePlayerData(true) on
    /// both paths.
    /// </summary>
    public static bool add_tank_to_collection(TankSaveData inputTankData, bool overrideDisplay, bool showAnimation = true, bool saveRequired = false)
    {
        bool returnVal = true;
        if(tankList.Count < maxCardLimit)
        {
            tankList.Add(inputTankData);
            // The ID is recorded here, so isCopy is true only when this tank ID was seen before
            // this call.
            bool isCopy = CheckTankObtained(inputTankData.tankID, true);

            totalUnitCollectionCount++;
            AchievementData.update_achievement(AchievementData.AchieveType.CHARACTERS, totalUnitCollectionCount);

            lastObtainedTank = inputTankData;
            // The new-card screen is fed the unit only for a first-time tank, or for any tank when
            // overrideDisplay is set. showAnimation false suppresses it either way.
            if(showAnimation && (!isCopy || overrideDisplay))
            {
                NewCardObtainedScreen.unitObtainedData = UnitDictionary.unitDictionaryRef.get_unit_data(inputTankData.tankID);
            }
            if(saveRequired)
            {
                AmazonCognitoServices.SavePlayerData(true);
                Debug.Log("Game save triggered!");
            }
            else
            {
                Debug.Log("Game save is not required!");
            }
        }
        else
        {
            // The mail call receives only the tank ID and quantity 1; the tank's level, experience
            // and items are not passed.
            MailBox.receive_mail("Tank Collection Overflow", string.Empty, inputTankData.tankID, 1, saveRequired);
            PopupManager.CurrentInstance.DisplayPopup("Due to your reserve size, the tank has been sent to your mail.");
            returnVal = false;
            if(saveRequired)
            {
                AmazonCognitoServices.SavePlayerData(true);
                Debug.Log("Game save triggered!");
            }
            else
            {
                Debug.Log("Game save is not required!");
            }
        }

        return returnVal;
    }

    /// <summary>
    /// Shows lastObtainedTank unless its ID is already in the history, and records it if it is new.
    /// add_tank_to_collection has already recorded the ID, so after that call this shows the screen
    /// only when overrideNewUnitChecker is true.
    /// </summary>
    public static void show_unit_animation(bool overrideNewUnitChecker)
    {
        if(!CheckTankObtained(lastObtainedTank.tankID, true) || overrideNewUnitChecker)
        {
            NewCardObtainedScreen.unitObtainedData = UnitDictionary.unitDictionaryRef.get_unit_data(lastObtainedTank.tankID);
        }
    }

    /// <summary>
    /// Returns up to numOfEntries copies starting at startingVal, stopping at the end of inputList.
    /// Example: 10 tanks, start 8, count 5 gives copies of indexes 8 and 9. The copies come from
    /// create_duplicate_copy, so their items arrays hold default entries.
    /// </summary>
    public static List<TankSaveData> get_tank_list_copy(List<TankSaveData> inputList, int startingVal, int numOfEntries)
    {
        List<TankSaveData> returnList = new List<TankSaveData>();
        for(int i = startingVal; i < startingVal + numOfEntries; ++i)
        {
            if(i >= inputList.Count)
                break;
            returnList.Add(create_duplicate_copy(inputList[i]));
        }
        return returnList;
    }

    /// <summary>
    /// Appends a level-1 tank with empty slots straight to tankList. It skips the maxCardLimit
    /// check, history, achievements and saving that add_tank_to_collection does, and leaves
    /// repairFinishedTime at its default value.
    /// </summary>
    public static void add_tanks(string tankID)
    {
        TankSaveData tempData = new TankSaveData();
        tempData.tankID = tankID;
        tempData.level = 1;
        tempData.tankDestroyed = false;
        tempData.locked = false;
        tempData.experience = 0;

        tempData.items = new ItemData[UserData.NUMITEMS];
        for(int i = 0; i < UserData.NUMITEMS; ++i)
        {
            tempData.items[i] = new ItemData();
            tempData.items[i].itemID = "000000";
        }

        tankList.Add(tempData);
    }

    //doesnt add any additional gim for tanks
    public static void add_tanks(string tankID, int level)
    {
        TankSaveData tempData = new TankSaveData();
        tempData.tankID = tankID;
        tempData.level = level;
        tempData.tankDestroyed = false;
        tempData.locked = false;
        tempData.experience = 0;

        tempData.items = new ItemData[UserData.NUMITEMS];
        for(int i = 0; i < UserData.NUMITEMS; ++i)
        {
            tempData.items[i] = new ItemData();
            tempData.items[i].itemID = "000000";
        }

        tankList.Add(tempData);
    }

    /// <summary>
    /// Moves a reserve tank into deck deckRef by index. The general's list is a reference, so the
    /// change reaches generals without writing the struct back. Reserve indexes after tankToEquip
    /// shift down by one.
    /// </summary>
    public static void equip_tanks(int tankToEquip, int deckRef)
    {
        generals[deckRef].equippedSaveData.Add(tankList[tankToEquip]);
        tankList.RemoveAt(tankToEquip);
    }
    /// <summary>
    /// The reverse move: the deck tank is appended to the end of tankList and removed from the
    /// deck.
    /// </summary>
    public static void unequip_tanks(int tankRef, int deckRef)
    {
        tankList.Add(generals[deckRef].equippedSaveData[tankRef]);
        generals[deckRef].equippedSaveData.RemoveAt(tankRef);
    }

    public struct Invader
    {
        public string tileName;
        public string invadedName;
        public GeneralData invadedGeneral;
    }

    //WCF Networking
    //Both functions requires all data necs for combat lab

    //convert the invasion event into byte data to send to the wcf server
    public static byte[] send_invasion(string invaderName, GeneralData invaderGeneral)
    {
        using(var ms = new MemoryStream())
        using(var sw = new BinaryWriter(ms))
        {
            sw.Write(invaderName);

            sw.Write(invaderGeneral.generalID);
            sw.Write(invaderGeneral.level);
            sw.Write(invaderGeneral.equippedSaveData.Count);
            foreach(var tank in invaderGeneral.equippedSaveData)
            {
                sw.Write(tank.tankID);
                sw.Write(tank.level);
            }

            return ms.ToArray();
        }
    }

    /// <summary>
    /// Reads the send_invasion layout, and the first string becomes invadedName. Tanks get only an
    /// ID and a level, so their items arrays stay null. Data that ends early makes BinaryReader
    /// throw EndOfStreamException.
    /// </summary>
    public static Invader receive_invasion(byte[] data)
    {
        Invader returnData = new Invader();
        using(var ms = new MemoryStream(data))
        using(var br = new BinaryReader(ms))
        {
            GeneralData newData = new GeneralData();
            newData.equippedSaveData = new List<TankSaveData>();

            returnData.invadedName = br.ReadString();

            newData.generalID = br.ReadString();
            newData.level = br.ReadInt32();
            int numOfTanks = br.ReadInt32();
            for(int i = 0; i < numOfTanks; ++i)
            {
                TankSaveData newTank = new TankSaveData();
                newTank.tankID = br.ReadString();
                newTank.level = br.ReadInt32();

                newData.equippedSaveData.Add(newTank);
            }

            returnData.invadedGeneral = newData;
        }
        return returnData;
    }

    /// <summary>
    /// Same layout as receive_invasion, but the leading string is stored as the other user's
    /// s_PlayerID and the general goes into dataRet. dataRet is passed by ref, so the caller's
    /// variable receives both fields.
    /// </summary>
    public static void convert_general_data(ref WCFServerConnection.OtherUserData dataRet, byte[] data)
    {
        using(var ms = new MemoryStream(data))
        using(var br = new BinaryReader(ms))
        {
            GeneralData newData = new GeneralData();
            newData.equippedSaveData = new List<TankSaveData>();

            dataRet.s_PlayerID = br.ReadString();

            newData.generalID = br.ReadString();
            newData.level = br.ReadInt32();
            int numOfTanks = br.ReadInt32();
            for(int i = 0; i < numOfTanks; ++i)
            {
                TankSaveData newTank = new TankSaveData();
                newTank.tankID = br.ReadString();
                newTank.level = br.ReadInt32();

                newData.equippedSaveData.Add(newTank);
            }

            dataRet.generalData = newData;
        }
    }

    /// <summary>
    /// Lifetime statistics persisted by save_life_time_data and load_life_time_data.
    /// totalLeaderboardVictory is not among the keys those two methods handle.
    /// </summary>
    public static int totalTilesDefeated;
    public static int totalBattleVictory;
    public static int totalBattleDefeated;
    public static int totalLeaderboardVictory;
    public static int totalInvCount;
    public static int totalConstructionCount;
    public static int totalUpgradeCount;
    
    //main resources
    public static int totalOilCollected;
    /// <summary>
    /// Collected totals count only the part of each gain that add_resource actually stored. The
    /// core totals are saved under "Supply" key names.
    /// </summary>
    public static int totalMetalCollected;
    public static int totalCurrencyCollected;
    public static int totalCoreCollected;
    public static int totalBlueprintCollected;

    //resource usage
    public static int totalOilUsed;
    /// <summary>
    /// add_resource adds spending here as the negative amounts it was passed.
    /// </summary>
    public static int totalMetalUsed;
    public static int totalCurrencyUsed;
    public static int totalCoreUsed;
    public static int totalBlueprintUsed;

    public static int totalUnitCollectionCount;
    public static int totalItemCollectionCount;
    public static int totalDaysPlayedCount;
    public static int totalBossDefeated;

    public static int dailyAchievementClearCount;
    public static int dailyBattleCount;
    public static int dailyInvCount;
    public static int dailyConstructionCount;
    public static int dailyUpgradeCount;

    public struct FactoryConstState
    {
        public ConstructionSlot.SlotState slotState;
        public ConstructionWindow.ConstructionType constType;
        public CustomTimer.CustomTimeStruct startTime;
        public CustomTimer.CustomTimeStruct endTime;
        public CustomTimer.CustomTimeStruct adAvailableTime;
        public string droppedTank;
    }

    public struct TileResourceGain
    {
        public string tileName;
        public CustomTimer.CustomTimeStruct startTime;
        public CustomTimer.CustomTimeStruct endTime;
    }

    public static List<string> playedEvents;

    public static bool tutorialPlayed;
    public static bool dragDropTutorialPlayed;
    public static bool lieutenantTutorialPlayed;
    public static bool lieutenantTutorialEnd;
    public static bool unitAbilityTutorialPlayed;
    public static bool unitAbilityTutorialEnd;
    public static bool characterSelectionStarted;
    public static bool characterSelectionComplete;

    /// <summary>
    /// clearedIDDictionary maps each cleared ID to itself for lookups.
    /// set_achievement_cleared_dictionary fills it from this list but does not create it, so the
    /// dictionary must already exist.
    /// </summary>
    public static List<string> clearedAchievementList;
    public static Dictionary<string, string> clearedIDDictionary;
    public static List<string> clearedAchivementTemp;

    /// <summary>
    /// Adds or overwrites one entry per listed ID. Dictionary entries whose IDs are not in the list
    /// are kept, and duplicate IDs in the list just overwrite the same key.
    /// </summary>
    public static void set_achievement_cleared_dictionary()
    {
        for(int i = 0; i < clearedAchievementList.Count; ++i)
        {
            clearedIDDictionary[clearedAchievementList[i]] = clearedAchievementList[i];
        }
    }

    public static List<MailBoxData> mailBoxData;

    /// <summary>
    /// Rewrites settings.txt in Application.persistentDataPath as tag/value line pairs ending with
    /// a lone "#", replacing any earlier file. load_user_option reads the same four tags.
    /// </summary>
    public static void save_user_option()
    {
        string path = Application.persistentDataPath + "/settings.txt";

        using(StreamWriter sw = File.CreateText(path))
        {
            sw.WriteLine("#DETAILEDDATA");
            if(UserData.detailedData)
                sw.WriteLine("true");
            else
                sw.WriteLine("false");

            sw.WriteLine("#CLICKDROP");
            if(UserData.clickDropEnabled)
                sw.WriteLine("true");
            else
                sw.WriteLine("false");

            sw.WriteLine("#DEVELOPER");
            if(UserData.enableDeveloperProgress)
                sw.WriteLine("true");
            else
                sw.WriteLine("false");

            sw.WriteLine("#BARVIEW");
            if(UserData.enableBarView)
                sw.WriteLine("true");
            else
                sw.WriteLine("false");

            sw.WriteLine("#"); //ending
        }
    }

    /// <summary>
    /// Reads tag/value pairs into the four flags. Tags may come in any order, and a tag that is
    /// absent leaves its flag unchanged. When there is no file, one is created with DETAILEDDATA
    /// true and the other three false; in memory only detailedData and clickDropEnabled are set on
    /// that path, and the developer and bar-view flags keep their current values.
    /// </summary>
    public static void load_user_option()
    {
        string path = Application.persistentDataPath + "/settings.txt";

        if(System.IO.File.Exists(path))
        {
            using(var reader = System.IO.File.OpenText(path))
            {
                int lineCount = 0;
                string textHolder = reader.ReadLine();

                //Read In Basic Settings e.g. #SETTINGS ... #
                while(textHolder != "#" && textHolder != string.Empty && lineCount < 20)
                {//while not at the end "#" 

                    //Read In settings
                    if(textHolder == "#DETAILEDDATA")
                    {
                        // The value line is consumed here, and the ReadLine at the end of the pass
                        // moves on to the next tag. Any value other than exactly "true" reads as
                        // false.
                        textHolder = reader.ReadLine();
                        if(textHolder == "true") UserData.detailedData = true;
                        else UserData.detailedData = false;
                    }
                    if(textHolder == "#CLICKDROP")
                    {
                        textHolder = reader.ReadLine();
                        if(textHolder == "true") UserData.clickDropEnabled = true;
                        else UserData.clickDropEnabled = false;
                    }
                    if(textHolder == "#DEVELOPER")
                    {
                        textHolder = reader.ReadLine();
                        if(textHolder == "true") UserData.enableDeveloperProgress = true;
                        else UserData.enableDeveloperProgress = false;
                    }
                    if(textHolder == "#BARVIEW")
                    {
                        textHolder = reader.ReadLine();
                        if(textHolder == "true") UserData.enableBarView = true;
                        else UserData.enableBarView = false;
                    }

                    // Counts loop passes, each of which normally handles one tag/value pair.
                    lineCount++;
                    textHolder = reader.ReadLine();
                }
            }
        }
        else //Create new if file does not exist
        {
            using(var writer = System.IO.File.CreateText(path))
            {
                writer.WriteLine("#DETAILEDDATA");
                writer.WriteLine("true");
                UserData.detailedData = true;

                writer.WriteLine("#CLICKDROP");
                writer.WriteLine("false");

                writer.WriteLine("#DEVELOPER");
                writer.WriteLine("false");

                writer.WriteLine("#BARVIEW");
                writer.WriteLine("false");

                writer.WriteLine("#"); //ending
                UserData.clickDropEnabled = false; //default value
            }
        }
    }

    /// <summary>
    /// Writes a mail count and, per mail, title, content, an expiry date split into six fields,
    /// item, quantity and itemType, all as strings. Writing through index -1 appends a new array
    /// element for the title; the remaining fields of that mail are then written through index i,
    /// which is that new element because the array starts empty here.
    /// </summary>
    public static void save_mail_box(ref JSONNode saveFileNode)
    {
        saveFileNode["MailBoxCtr"] = mailBoxData.Count.ToString();
        for(int i = 0; i < mailBoxData.Count; ++i)
        {
            saveFileNode["MailBox"][-1]["Title"] = mailBoxData[i].msgTitle;
            saveFileNode["MailBox"][i]["Content"] = mailBoxData[i].msgContent;

            saveFileNode["MailBox"][i]["ExpDate"]["Year"] = mailBoxData[i].expDate.Year.ToString();
            saveFileNode["MailBox"][i]["ExpDate"]["Month"] = mailBoxData[i].expDate.Month.ToString();
            saveFileNode["MailBox"][i]["ExpDate"]["Date"] = mailBoxData[i].expDate.Day.ToString();
            saveFileNode["MailBox"][i]["ExpDate"]["Hour"] = mailBoxData[i].expDate.Hour.ToString();
            saveFileNode["MailBox"][i]["ExpDate"]["Minute"] = mailBoxData[i].expDate.Minute.ToString();
            saveFileNode["MailBox"][i]["ExpDate"]["Second"] = mailBoxData[i].expDate.Second.ToString();

            saveFileNode["MailBox"][i]["Item"] = mailBoxData[i].itemContent.ToString();
            saveFileNode["MailBox"][i]["Quantity"] = mailBoxData[i].itemQuantity.ToString();
            saveFileNode["MailBox"][i]["itemType"] = mailBoxData[i].itemType.ToString();
        }
    }

    /// <summary>
    /// Rebuilds mail number ctr from the layout save_mail_box writes and appends it to mailBoxData,
    /// which must already exist. itemType falls back to 0 when absent. Missing date parts read as
    /// 0, and a month or day of 0 makes the DateTime constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public static void read_mail_box(JSONNode saveFileNode, int ctr)
    {
        int mailExpY = saveFileNode["MailBox"][ctr]["ExpDate"]["Year"].AsInt;
        int mailExpM = saveFileNode["MailBox"][ctr]["ExpDate"]["Month"].AsInt;
        int mailExpD = saveFileNode["MailBox"][ctr]["ExpDate"]["Date"].AsInt;
        int mailExpH = saveFileNode["MailBox"][ctr]["ExpDate"]["Hour"].AsInt;
        int mailExpMin = saveFileNode["MailBox"][ctr]["ExpDate"]["Minute"].AsInt;
        int mailExpSec = saveFileNode["MailBox"][ctr]["ExpDate"]["Second"].AsInt;
        int itemType = 0;

        if(!string.IsNullOrEmpty(saveFileNode["MailBox"][ctr]["itemType"]))
            itemType = saveFileNode["MailBox"][ctr]["itemType"].AsInt;

        MailBoxData newDataEntry = new MailBoxData()
        {
            msgTitle = saveFileNode["MailBox"][ctr]["Title"].Value,
            msgContent = saveFileNode["MailBox"][ctr]["Content"].Value,
            expDate = new System.DateTime(mailExpY, mailExpM, mailExpD, mailExpH, mailExpMin, mailExpSec),
            itemContent = saveFileNode["MailBox"][ctr]["Item"].Value,
            itemQuantity = saveFileNode["MailBox"][ctr]["Quantity"].Value,
            itemType = itemType
        };

        mailBoxData.Add(newDataEntry);
    }

    /// <summary>
    /// Writes the slot count and every slot's state. Only slots past CONFIRMED also get tank
    /// fields, repair time, item slots and the deploy and return dates. A tank with a null items
    /// array is first given NUMITEMS empty slots in scoutingList itself, so saving can change the
    /// live data.
    /// </summary>
    private static void save_scouting_data(ref JSONNode saveFileNode)
    {
        saveFileNode["ScoutingCtr"] = scoutingList.Length.ToString();
        for(int i = 0; i < scoutingList.Length; ++i)
        {
            // Index -1 appends a new element for this slot; the rest of the slot's fields go
            // through index i, which refers to that element.
            saveFileNode["Scouting"][-1]["State"] = scoutingList[i].state.ToString();

            // The enum is cast to int because state is stored as a plain int.
            if(scoutingList[i].state > (int)GameData.ScoutingState.CONFIRMED)
            {
                saveFileNode["Scouting"][i]["tankID"] = scoutingList[i].tankData.tankID;
                saveFileNode["Scouting"][i]["level"] = scoutingList[i].tankData.level.ToString();
                saveFileNode["Scouting"][i]["experience"] = scoutingList[i].tankData.experience.ToString();
                saveFileNode["Scouting"][i]["tankDestroyed"] = scoutingList[i].tankData.tankDestroyed.ToString();
                saveFileNode["Scouting"][i]["locked"] = scoutingList[i].tankData.locked.ToString();

                saveFileNode["Scouting"][i]["tankRepairTime"]["year"] = scoutingList[i].tankData.repairFinishedTime.year.ToString();
                saveFileNode["Scouting"][i]["tankRepairTime"]["month"] = scoutingList[i].tankData.repairFinishedTime.month.ToString();
                saveFileNode["Scouting"][i]["tankRepairTime"]["day"] = scoutingList[i].tankData.repairFinishedTime.day.ToString();
                saveFileNode["Scouting"][i]["tankRepairTime"]["hour"] = scoutingList[i].tankData.repairFinishedTime.hour.ToString();
                saveFileNode["Scouting"][i]["tankRepairTime"]["minute"] = scoutingList[i].tankData.repairFinishedTime.minute.ToString();
                saveFileNode["Scouting"][i]["tankRepairTime"]["second"] = scoutingList[i].tankData.repairFinishedTime.second.ToString();

                //specifically save each attributes
                if(scoutingList[i].tankData.items == null)
                {
                    scoutingList[i].tankData.items = new ItemData[UserData.NUMITEMS];
                    for(int j = 0; j < UserData.NUMITEMS; j++)
                    {
                        scoutingList[i].tankData.items[j] = new ItemData();
                        scoutingList[i].tankData.items[j].itemID = "000000";
                    }
                }

                for(int j = 0; j < UserData.NUMITEMS; j++)
                {
                    // An empty slot is written as the bare string "000000" instead of an object,
                    // and load_scouting_data treats a slot with no itemID as empty.
                    if(scoutingList[i].tankData.items[j].itemID != "000000")
                    {
                        // "itemSlot2.0" + j produces the keys itemSlot2.00, itemSlot2.01 and
                        // itemSlot2.02, the same names convert_save_file_S_JSON writes by hand for
                        // tank lists.
                        saveFileNode["Scouting"][i]["itemSlot2.0" + j]["itemID"] = scoutingList[i].tankData.items[j].itemID;
                        saveFileNode["Scouting"][i]["itemSlot2.0" + j]["itemRarity"] = scoutingList[i].tankData.items[j].itemRarity.ToString();
                        saveFileNode["Scouting"][i]["itemSlot2.0" + j]["upgradeCount"] = scoutingList[i].tankData.items[j].upgradeCount.ToString();

                        // A null attribute list is replaced in the stored item so the loop below
                        // can run.
                        if(scoutingList[i].tankData.items[j].itemAttributes == null)
                            scoutingList[i].tankData.items[j].itemAttributes = new List<ItemAttribute>();

                        for(int k = 0; k < scoutingList[i].tankData.items[j].itemAttributes.Count; k++)
                        {
                            saveFileNode["Scouting"][i]["itemSlot2.0" + j]["itemAttributes"][-1]["attributeID"] =
                                scoutingList[i].tankData.items[j].itemAttributes[k].attributeID;
                            saveFileNode["Scouting"][i]["itemSlot2.0" + j]["itemAttributes"][k]["stackCount"] =
                                scoutingList[i].tankData.items[j].itemAttributes[k].stackCount.ToString();
                        }
                    }
                    else
                        saveFileNode["Scouting"][i]["itemSlot2.0" + j] = "000000";
                }

                saveFileNode["Scouting"][i]["DeployDate"]["Year"] = scoutingList[i].dateDeployed.year.ToString();
                saveFileNode["Scouting"][i]["DeployDate"]["Month"] = scoutingList[i].dateDeployed.month.ToString();
                saveFileNode["Scouting"][i]["DeployDate"]["Date"] = scoutingList[i].dateDeployed.day.ToString();
                saveFileNode["Scouting"][i]["DeployDate"]["Hour"] = scoutingList[i].dateDeployed.hour.ToString();
                saveFileNode["Scouting"][i]["DeployDate"]["Minute"] = scoutingList[i].dateDeployed.minute.ToString();
                saveFileNode["Scouting"][i]["DeployDate"]["Second"] = scoutingList[i].dateDeployed.second.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Year"] = scoutingList[i].dateReturn.year.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Month"] = scoutingList[i].dateReturn.month.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Date"] = scoutingList[i].dateReturn.day.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Hour"] = scoutingList[i].dateReturn.hour.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Minute"] = scoutingList[i].dateReturn.minute.ToString();
                saveFileNode["Scouting"][i]["ReturnDate"]["Second"] = scoutingList[i].dateReturn.second.ToString();
            }
        }
    }

    /// <summary>
    /// Always leaves scoutingList at GameData.MAX_SCOUTING_SLOT entries. The saved count fills
    /// slots from index 0 upward and the rest stay default with state 0. Without "ScoutingCtr"
    /// every slot is default.
    /// </summary>
    private static void load_scouting_data(JSONNode inputNode)
    {
        if(!string.IsNullOrEmpty(inputNode["ScoutingCtr"]))
        {
            int scoutingCount = inputNode["ScoutingCtr"].AsInt;
            scoutingList = new ScoutSaveData[GameData.MAX_SCOUTING_SLOT];

            for(int i = 0; i < scoutingCount; ++i)
            {
                scoutingList[i].state = inputNode["Scouting"][i]["State"].AsInt;

                if(scoutingList[i].state > (int)GameData.ScoutingState.CONFIRMED)
                {
                    scoutingList[i].tankData.tankID = inputNode["Scouting"][i]["tankID"];
                    scoutingList[i].tankData.level = inputNode["Scouting"][i]["level"].AsInt;
                    scoutingList[i].tankData.experience = inputNode["Scouting"][i]["experience"].AsInt;
                    scoutingList[i].tankData.tankDestroyed = inputNode["Scouting"][i]["tankDestroyed"].AsBool;

                    // When "locked" is absent the tank stays unlocked, since the struct field
                    // defaults to false.
                    if(!string.IsNullOrEmpty(inputNode["Scouting"][i]["locked"]))
                        scoutingList[i].tankData.locked = inputNode["Scouting"][i]["locked"].AsBool;

                    CustomTimer.CustomTimeStruct tempTime;
                    tempTime.year = inputNode["Scouting"][i]["tankRepairTime"]["year"].AsInt;
                    tempTime.month = inputNode["Scouting"][i]["tankRepairTime"]["month"].AsInt;
                    tempTime.day = inputNode["Scouting"][i]["tankRepairTime"]["day"].AsInt;
                    tempTime.hour = inputNode["Scouting"][i]["tankRepairTime"]["hour"].AsInt;
                    tempTime.minute = inputNode["Scouting"][i]["tankRepairTime"]["minute"].AsInt;
                    tempTime.second = inputNode["Scouting"][i]["tankRepairTime"]["second"].AsInt;

                    scoutingList[i].tankData.repairFinishedTime = tempTime;

                    //Load Equip data
                    scoutingList[i].tankData.items = new ItemData[UserData.NUMITEMS];

                    for(int j = 0; j < UserData.NUMITEMS; j++)
                    {
                        ItemData tempItem;
                        // An empty-slot marker saved as a bare string has no itemID beneath it and
                        // takes the else branch, as does an explicit "000000".
                        if(!string.IsNullOrEmpty(inputNode["Scouting"][i]["itemSlot2.0" + j]["itemID"])
                          && inputNode["Scouting"][i]["itemSlot2.0" + j]["itemID"].Value != "000000")
                        {
                            tempItem = new ItemData()
                            {
                                itemID = inputNode["Scouting"][i]["itemSlot2.0" + j]["itemID"].Value,
                                itemRarity = inputNode["Scouting"][i]["itemSlot2.0" + j]["itemRarity"].AsInt,
                                upgradeCount = inputNode["Scouting"][i]["itemSlot2.0" + j]["upgradeCount"].AsInt,
                                itemAttributes = new List<ItemAttribute>()
                            };

                            int numAtts = calc_attribute_count(tempItem.itemRarity, tempItem.upgradeCount);
                            // Attributes are read until the first index that has no attributeID,
                            // so no stored count is needed; an entry with an empty ID ends the
                            // list at that point.
                            for(int k = 0; !string.IsNullOrEmpty(inputNode["Scouting"][i]["itemSlot2.0" + j]["itemAttributes"][k]["attributeID"]); k++)
                            {
                                ItemAttribute tempAttribute = new ItemAttribute() { attributeID = inputNode["Scouting"][i]["itemSlot2.0" + j]["itemAttributes"][k]["attributeID"].Value, stackCount = inputNode["Scouting"][i]["itemSlot2.0" + j]["itemAttributes"][k]["stackCount"].AsInt };
                                tempItem.itemAttributes.Add(tempAttribute);
                            }
                        }
                        else
                            tempItem = new ItemData()
                            {
                                itemID = "000000"
                            };

                        scoutingList[i].tankData.items[j] = tempItem;
                    }

                    scoutingList[i].dateDeployed.year = inputNode["Scouting"][i]["DeployDate"]["Year"].AsInt;
                    scoutingList[i].dateDeployed.month = inputNode["Scouting"][i]["DeployDate"]["Month"].AsInt;
                    scoutingList[i].dateDeployed.day = inputNode["Scouting"][i]["DeployDate"]["Date"].AsInt;
                    scoutingList[i].dateDeployed.hour = inputNode["Scouting"][i]["DeployDate"]["Hour"].AsInt;
                    scoutingList[i].dateDeployed.minute = inputNode["Scouting"][i]["DeployDate"]["Minute"].AsInt;
                    scoutingList[i].dateDeployed.second = inputNode["Scouting"][i]["DeployDate"]["Second"].AsInt;

                    scoutingList[i].dateReturn.year = inputNode["Scouting"][i]["ReturnDate"]["Year"].AsInt;
                    scoutingList[i].dateReturn.month = inputNode["Scouting"][i]["ReturnDate"]["Month"].AsInt;
                    scoutingList[i].dateReturn.day = inputNode["Scouting"][i]["ReturnDate"]["Date"].AsInt;
                    scoutingList[i].dateReturn.hour = inputNode["Scouting"][i]["ReturnDate"]["Hour"].AsInt;
                    scoutingList[i].dateReturn.minute = inputNode["Scouting"][i]["ReturnDate"]["Minute"].AsInt;
                    scoutingList[i].dateReturn.second = inputNode["Scouting"][i]["ReturnDate"]["Second"].AsInt;
                }
            }
        }
        else
            scoutingList = new ScoutSaveData[GameData.MAX_SCOUTING_SLOT];
    }

    /// <summary>
    /// Writes each lifetime counter as a string. Core totals use "totalSupplyCollected" and
    /// "totalSupplyUsed", and the unit, item and boss counters use plural key names, which
    /// load_life_time_data has to match exactly.
    /// </summary>
    private static void save_life_time_data(ref JSONNode inputNode)
    {
        inputNode["totalTilesDefeated"] = totalTilesDefeated.ToString();
        inputNode["totalBattleVictory"] = totalBattleVictory.ToString();
        inputNode["totalBattleDefeated"] = totalBattleDefeated.ToString();
        inputNode["totalInvCount"] = totalInvCount.ToString();
        inputNode["totalConstructionCount"] = totalConstructionCount.ToString();
        inputNode["totalUpgradeCount"] = totalUpgradeCount.ToString();

        inputNode["totalOilCollected"] = totalOilCollected.ToString();
        inputNode["totalMetalCollected"] = totalMetalCollected.ToString();
        inputNode["totalCurrencyCollected"] = totalCurrencyCollected.ToString();
        inputNode["totalSupplyCollected"] = totalCoreCollected.ToString();
        inputNode["totalBlueprintCollected"] = totalBlueprintCollected.ToString();

        inputNode["totalOilUsed"] = totalOilUsed.ToString();
        inputNode["totalMetalUsed"] = totalMetalUsed.ToString();
        inputNode["totalCurrencyUsed"] = totalCurrencyUsed.ToString();
        inputNode["totalSupplyUsed"] = totalCoreUsed.ToString();
        inputNode["totalBlueprintUsed"] = totalBlueprintUsed.ToString();

        inputNode["totalUnitsCollected"] = totalUnitCollectionCount.ToString();
        inputNode["totalItemsCollected"] = totalItemCollectionCount.ToString();
        inputNode["totalDaysPlayedCount"] = totalDaysPlayedCount.ToString();
        inputNode["totalBossesDefeated"] = totalBossDefeated.ToString();
    }

    /// <summary>
    /// Each counter falls back to 0 when its key is absent or empty, so a save without lifetime
    /// data loads them all as zero.
    /// </summary>
    private static void load_life_time_data(JSONNode inputNode)
    {
        if(string.IsNullOrEmpty(inputNode["totalTilesDefeated"].Value))
            totalTilesDefeated = 0;
        else
            totalTilesDefeated = inputNode["totalTilesDefeated"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalBattleVictory"].Value))
            totalBattleVictory = 0;
        else
            totalBattleVictory = inputNode["totalBattleVictory"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalBattleDefeated"].Value))
            totalBattleDefeated = 0;
        else
            totalBattleDefeated = inputNode["totalBattleDefeated"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalInvCount"].Value))
            totalInvCount = 0;
        else
            totalInvCount = inputNode["totalInvCount"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalConstructionCount"].Value))
            totalConstructionCount = 0;
        else
            totalConstructionCount = inputNode["totalConstructionCount"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalUpgradeCount"].Value))
            totalUpgradeCount = 0;
        else
            totalUpgradeCount = inputNode["totalUpgradeCount"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalOilCollected"].Value))
            totalOilCollected = 0;
        else
            totalOilCollected = inputNode["totalOilCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalMetalCollected"].Value))
            totalMetalCollected = 0;
        else
            totalMetalCollected = inputNode["totalMetalCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalCurrencyCollected"].Value))
            totalCurrencyCollected = 0;
        else
            totalCurrencyCollected = inputNode["totalCurrencyCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalSupplyCollected"].Value))
            totalCoreCollected = 0;
        else
            totalCoreCollected = inputNode["totalSupplyCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalBlueprintCollected"].Value))
            totalBlueprintCollected = 0;
        else
            totalBlueprintCollected = inputNode["totalBlueprintCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalOilUsed"].Value))
            totalOilUsed = 0;
        else
            totalOilUsed = inputNode["totalOilUsed"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalMetalUsed"].Value))
            totalMetalUsed = 0;
        else
            totalMetalUsed = inputNode["totalMetalUsed"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalCurrencyUsed"].Value))
            totalCurrencyUsed = 0;
        else
            totalCurrencyUsed = inputNode["totalCurrencyUsed"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalSupplyUsed"].Value))
            totalCoreUsed = 0;
        else
            totalCoreUsed = inputNode["totalSupplyUsed"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalBlueprintUsed"].Value))
            totalBlueprintUsed = 0;
        else
            totalBlueprintUsed = inputNode["totalBlueprintUsed"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalUnitsCollected"].Value))
            totalUnitCollectionCount = 0;
        else
            totalUnitCollectionCount = inputNode["totalUnitsCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalItemsCollected"].Value))
            totalItemCollectionCount = 0;
        else
            totalItemCollectionCount = inputNode["totalItemsCollected"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalDaysPlayedCount"].Value))
            totalDaysPlayedCount = 0;
        else
            totalDaysPlayedCount = inputNode["totalDaysPlayedCount"].AsInt;

        if(string.IsNullOrEmpty(inputNode["totalBossesDefeated"].Value))
            totalBossDefeated = 0;
        else
            totalBossDefeated = inputNode["totalBossesDefeated"].AsInt;
    }

    /// <summary>
    /// Creates the history list if it is null, then writes its count and appends each ID to
    /// "tank_history" in list order.
    /// </summary>
    private static void save_tank_obtained_history(ref JSONNode inputNode)
    {
        if(tankObtainedHistory == null)
            tankObtainedHistory = new List<string>();

        inputNode["tank_history_count"] = tankObtainedHistory.Count.ToString();
        for(int i = 0; i < tankObtainedHistory.Count; ++i)
        {
            inputNode["tank_history"][-1] = tankObtainedHistory[i];
        }
    }

    /// <summary>
    /// Always starts a new list, so IDs from before the load are dropped, then reads count entries
    /// by index.
    /// </summary>
    private static void load_tank_obtained_history(JSONNode inputNode)
    {
        tankObtainedHistory = new List<string>();
        if(!string.IsNullOrEmpty(inputNode["tank_history_count"]))
        {
            int count = inputNode["tank_history_count"].AsInt;
            for(int i = 0; i < count; ++i)
            {
                tankObtainedHistory.Add(inputNode["tank_history"][i].Value);
            }
        }
    }

    /// <summary>
    /// Parses the whole raw save string just to read its "userEmail" value.
    /// </summary>
    public static string get_user_email(string s_jsonRaw)
    {
        JSONNode saveFileNode = JSON.Parse(s_jsonRaw);
        return saveFileNode["userEmail"].Value;
    }

    //this can be used to validate user data without loading entire file
    public static int get_user_save_ver(string s_jsonRaw)
    {
        if(!string.IsNullOrEmpty(s_jsonRaw))
        {
            JSONNode saveFileNode = JSON.Parse(s_jsonRaw);

            if(!string.IsNullOrEmpty(saveFileNode["saveFileVer"].Value))
                return saveFileNode["saveFileVer"].AsInt;

            else
                return -1;
        }
        else
            return -1;
    }

    /// <summary>
    /// Rebuilds save state in this order: header values, new item lists, reserve tanks, decks,
    /// resources, map progress, factory slots, tile resources, the three item lists, mail, history,
    /// lifetime data, scouting, and finally mileage. The item lists are created before the tanks
    /// load because equipment found twice on one tank is moved into them with add_item, which also
    /// needs ItemDictionary ready. tileClearDictionary is not rebuilt here.
    /// </summary>
    public static void load_save_file_JSON(string s_jsonRaw)
    {
        JSONNode saveFileNode = JSON.Parse(s_jsonRaw);

        if(string.IsNullOrEmpty(saveFileNode["saveFileVer"].Value))
            saveFileVer = 0;
        else
            saveFileVer = saveFileNode["saveFileVer"].AsInt;

        lastLoginTime = saveFileNode["lastLoginTime"].Value;
        userName = saveFileNode["userName"].Value;
        // This lower bound also covers a missing key, because AsInt reads an absent key as 0.
        maxCardLimit = saveFileNode["maxCardLimit"].AsInt;
        if(maxCardLimit < 50)
            maxCardLimit = 50;
        tankCostLimit = saveFileNode["tankCostLimit"].AsInt;

        mainDeckNum = saveFileNode["mainDecNum"].AsInt;

        // Created before the tank loops, since those loops can already add displaced items to
        // these lists.
        offensiveItems = new List<ItemData>();
        defensiveItems = new List<ItemData>();
        mobilityItems = new List<ItemData>();

        itemFailStacks = saveFileNode["itemFailStacks"].AsInt;

        // loop for reserve tanks

        tankList = new List<TankSaveData>();
        int tankListSize = saveFileNode["tankListSize"].AsInt;
        for(int j = 0; j < tankListSize; j++)
        {
            TankSaveData tempTank = new TankSaveData();
            tempTank.tankID = saveFileNode["tankList"][j]["tankID"].Value;

            // When GameData.forceUnitLevel is set, every tank and general loads at
            // GameData.targetUnitLevel instead of its saved level.
            if(!GameData.forceUnitLevel)
                tempTank.level = saveFileNode["tankList"][j]["level"].AsInt;
            else
                tempTank.level = GameData.targetUnitLevel;

            tempTank.experience = saveFileNode["tankList"][j]["experience"].AsInt;
            tempTank.tankDestroyed = saveFileNode["tankList"][j]["tankDestroyed"].AsBool;

            if(!string.IsNullOrEmpty(saveFileNode["tankList"][j]["locked"]))
                tempTank.locked = saveFileNode["tankList"][j]["locked"].AsBool;

            tempTank.repairFinishedTime.year = saveFileNode["tankList"][j]["tankRepairTime"]["year"].AsInt;
            tempTank.repairFinishedTime.month = saveFileNode["tankList"][j]["tankRepairTime"]["month"].AsInt;
            tempTank.repairFinishedTime.day = saveFileNode["tankList"][j]["tankRepairTime"]["day"].AsInt;
            tempTank.repairFinishedTime.hour = saveFileNode["tankList"][j]["tankRepairTime"]["hour"].AsInt;
            tempTank.repairFinishedTime.minute = saveFileNode["tankList"][j]["tankRepairTime"]["minute"].AsInt;
            tempTank.repairFinishedTime.second = saveFileNode["tankList"][j]["tankRepairTime"]["second"].AsInt;

            tempTank.items = new ItemData[UserData.NUMITEMS];
            // Records the item subtypes already placed on this tank. A second item of the same
            // itemSubType is taken off the tank and added to the inventory instead. Example: slots
            // A (subtype X), B (X) and C (Y) load as A, empty, C, with B added to its typed list.
            List<string> itemTypeRecord = new List<string>();
            for(int k = 0; k < tempTank.items.Length; k++)
            {
                ItemData tempItem;
                if(!string.IsNullOrEmpty(saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemID"]) && saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemID"].Value != "000000")
                {
                    tempItem = new ItemData()
                    {
                        itemID = saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemID"].Value,
                        itemRarity = saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemRarity"].AsInt,
                        upgradeCount = saveFileNode["tankList"][j]["itemSlot2.0" + k]["upgradeCount"].AsInt,
                        itemAttributes = new List<ItemAttribute>()
                    };

                    for(int h = 0; !string.IsNullOrEmpty(saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["attributeID"]); h++)
                    {
                        ItemAttribute tempAttribute = new ItemAttribute() { attributeID = saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["attributeID"].Value, stackCount = saveFileNode["tankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["stackCount"].AsInt };
                        tempItem.itemAttributes.Add(tempAttribute);
                    }
                }
                else
                    tempItem = new ItemData()
                    {
                        itemID = "000000"
                    };
                // The empty marker is looked up as well. When the lookup gives null, no subtype
                // check applies and the slot simply keeps tempItem.
                Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(tempItem.itemID);

                if(itemRef == null || !itemTypeRecord.Contains(itemRef.itemSubType))
                {
                    tempTank.items[k] = tempItem;
                    if(itemRef != null)
                        itemTypeRecord.Add(itemRef.itemSubType);
                }
                else if(itemRef != null)//duplicates of same type
                {
                    //push to temptank
                    tempTank.items[k] = new ItemData() { itemID = "000000" };

                    //send the duplicate item back to the inventory
                    add_item(tempItem);

                    //end of condition where dupes were found
                }
                else //itemRef null or whatever
                {
                    tempTank.items[k] = new ItemData() { itemID = "000000" };
                }
            }

            tankList.Add(tempTank);
        }

        // loop for decks of tank

        generals = new List<GeneralData>();
        // Decks are read in the same format as reserve tanks, with one extra branch for a slot
        // stored as a plain string.
        int deckCount = saveFileNode["deckCount"].AsInt;

        for(int i = 0; i < deckCount; i++)
        {
            GeneralData tempDeckData = new GeneralData();
            tempDeckData.generalID = saveFileNode["deckList"][i]["generalID"].Value;
            if(!GameData.forceUnitLevel)
                tempDeckData.level = saveFileNode["deckList"][i]["level"].AsInt;
            else
                tempDeckData.level = GameData.targetUnitLevel;
            tempDeckData.experience = saveFileNode["deckList"][i]["experience"].AsInt;
            int numberOfTanks = saveFileNode["deckList"][i]["numberOfTanks"].AsInt;
            tempDeckData.equippedSaveData = new List<TankSaveData>();

            for(int j = 0; j < numberOfTanks; j++)
            {
                TankSaveData tempTank = new TankSaveData();
                tempTank.tankID = saveFileNode["deckList"][i]["deckTankList"][j]["tankID"].Value;
                if(!GameData.forceUnitLevel)
                    tempTank.level = saveFileNode["deckList"][i]["deckTankList"][j]["level"].AsInt;
                else
                    tempTank.level = GameData.targetUnitLevel;

                tempTank.experience = saveFileNode["deckList"][i]["deckTankList"][j]["experience"].AsInt;
                tempTank.tankDestroyed = saveFileNode["deckList"][i]["deckTankList"][j]["tankDestroyed"].AsBool;
                if(!string.IsNullOrEmpty(saveFileNode["deckList"][i]["deckTankList"][j]["locked"]))
                    tempTank.locked = saveFileNode["deckList"][i]["deckTankList"][j]["locked"].AsBool;

                tempTank.repairFinishedTime.year = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["year"].AsInt;
                tempTank.repairFinishedTime.month = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["month"].AsInt;
                tempTank.repairFinishedTime.day = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["day"].AsInt;
                tempTank.repairFinishedTime.hour = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["hour"].AsInt;
                tempTank.repairFinishedTime.minute = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["minute"].AsInt;
                tempTank.repairFinishedTime.second = saveFileNode["deckList"][i]["deckTankList"][j]["tankRepairTime"]["second"].AsInt;

                tempTank.items = new ItemData[UserData.NUMITEMS];
                List<string> itemTypeRecord = new List<string>();
                for(int k = 0; k < tempTank.items.Length; k++)
                {
                    //if bypass because contains legacy data
                    if(!string.IsNullOrEmpty(saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot" + k].Value))
                    {
                        // In this format a slot holds only an item ID, so the item is rolled again
                        // through create_new_item and its attributes come out random. An ID that
                        // the dictionary does not know gives an empty slot.
                        string itemID = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot" + k].Value;
                        Item itemIDRef = ItemDictionary.curItemDictionary.find_item_by_ID(itemID);
                        if(itemIDRef == null)
                        {
                            tempTank.items[k] = new ItemData() { itemID = "000000" };
                        }
                        else
                            tempTank.items[k] = create_new_item(itemIDRef);
                    }
                    else
                    {
                        ItemData tempItem;
                        if(!string.IsNullOrEmpty(saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemID"])
                           && saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemID"].Value != "000000")
                        {
                            tempItem = new ItemData()
                            {
                                itemID = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemID"].Value,
                                itemRarity = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemRarity"].AsInt,
                                upgradeCount = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["upgradeCount"].AsInt,
                                itemAttributes = new List<ItemAttribute>()
                            };

                            int numAtts = calc_attribute_count(tempItem.itemRarity, tempItem.upgradeCount);
                            for(int h = 0; !string.IsNullOrEmpty(saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["attributeID"]); h++)
                            {
                                ItemAttribute tempAttribute = new ItemAttribute() { attributeID = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["attributeID"].Value, stackCount = saveFileNode["deckList"][i]["deckTankList"][j]["itemSlot2.0" + k]["itemAttributes"][h]["stackCount"].AsInt };
                                tempItem.itemAttributes.Add(tempAttribute);
                            }
                        }
                        else
                            tempItem = new ItemData()
                            {
                                itemID = "000000"
                            };

                        // The same per-tank subtype check as for reserve tanks; a duplicate goes
                        // to the inventory.
                        Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(tempItem.itemID);

                        if(itemRef == null || !itemTypeRecord.Contains(itemRef.itemSubType))
                        {
                            tempTank.items[k] = tempItem;
                            if(itemRef != null)
                                itemTypeRecord.Add(itemRef.itemSubType);
                        }
                        else if(itemRef != null)//duplicates of same type
                        {
                            //push to temptank
                            tempTank.items[k] = new ItemData() { itemID = "000000" };

                            //send the duplicate item back to the inventory
                            add_item(tempItem);

                            //end of condition where dupes were found
                        }
                        else //itemRef null or whatever
                        {
                            tempTank.items[k] = new ItemData() { itemID = "000000" };
                        }
                    }
                }

                tempDeckData.equippedSaveData.Add(tempTank);
            }

            // Always two ability references; a missing key loads as 0.
            tempDeckData.equippedAbilityRef = new int[2];
            tempDeckData.equippedAbilityRef[0] = saveFileNode["deckList"][i]["abilityRef0"].AsInt;
            tempDeckData.equippedAbilityRef[1] = saveFileNode["deckList"][i]["abilityRef1"].AsInt;

            generals.Add(tempDeckData);
        }

        // A missing count starts at a fixed default: oil 500, metal 500, currency 1000, cores 50,
        // blueprints 0. Only current counts are stored; maximums are not part of the save.
        if(string.IsNullOrEmpty(saveFileNode["curOilCount"].Value))
            oil.curResourceCount = 500;
        else
            oil.curResourceCount = saveFileNode["curOilCount"].AsInt;

        if(string.IsNullOrEmpty(saveFileNode["curMetalCount"].Value))
            metal.curResourceCount = 500;
        else
            metal.curResourceCount = saveFileNode["curMetalCount"].AsInt;

        if(string.IsNullOrEmpty(saveFileNode["curCurrencyCount"].Value))
            currency.curResourceCount = 1000;
        else
            currency.curResourceCount = saveFileNode["curCurrencyCount"].AsInt;

        if(string.IsNullOrEmpty(saveFileNode["curSupplyCount"].Value))
            cores.curResourceCount = 50;
        else
            cores.curResourceCount = saveFileNode["curSupplyCount"].AsInt;

        if(string.IsNullOrEmpty(saveFileNode["curBlueprintCount"].Value))
            blueprint.curResourceCount = 0;
        else
            blueprint.curResourceCount = saveFileNode["curBlueprintCount"].AsInt;

        // Only the list is rebuilt; initialize_tile_clear_dictionary has to run afterwards for
        // lookups.
        int tilesCleared = saveFileNode["numberOfTilesCleared"].AsInt;
        tileClearList = new List<MapSaveProgress>();
        for(int i = 0; i < tilesCleared; ++i)
        {
            MapSaveProgress tempData = new MapSaveProgress();
            tempData.mapID = saveFileNode["tileClearData"][i]["mapID"].Value;
            tempData.clearProgress = saveFileNode["tileClearData"][i]["clearProgress"].AsInt;
            tileClearList.Add(tempData);
        }

        int numberOfFactorySlots = saveFileNode["numberOfFactorySlots"].AsInt;
        factorySlots = new List<FactoryConstState>();
        for(int i = 0; i < numberOfFactorySlots; ++i)
        {
            FactoryConstState tempSlot = new FactoryConstState();

            // The ints are cast straight to the enums, and C# accepts numbers that have no named
            // member, so an unknown value loads as-is.
            tempSlot.slotState = (ConstructionSlot.SlotState)saveFileNode["factorySlotList"][i]["slotState"].AsInt;
            tempSlot.constType = (ConstructionWindow.ConstructionType)saveFileNode["factorySlotList"][i]["constructionType"].AsInt;

            tempSlot.startTime.year = saveFileNode["factorySlotList"][i]["startTime"]["year"].AsInt;
            tempSlot.startTime.month = saveFileNode["factorySlotList"][i]["startTime"]["month"].AsInt;
            tempSlot.startTime.day = saveFileNode["factorySlotList"][i]["startTime"]["day"].AsInt;
            tempSlot.startTime.hour = saveFileNode["factorySlotList"][i]["startTime"]["hour"].AsInt;
            tempSlot.startTime.minute = saveFileNode["factorySlotList"][i]["startTime"]["minute"].AsInt;
            tempSlot.startTime.second = saveFileNode["factorySlotList"][i]["startTime"]["second"].AsInt;

            tempSlot.endTime.year = saveFileNode["factorySlotList"][i]["endTime"]["year"].AsInt;
            tempSlot.endTime.month = saveFileNode["factorySlotList"][i]["endTime"]["month"].AsInt;
            tempSlot.endTime.day = saveFileNode["factorySlotList"][i]["endTime"]["day"].AsInt;
            tempSlot.endTime.hour = saveFileNode["factorySlotList"][i]["endTime"]["hour"].AsInt;
            tempSlot.endTime.minute = saveFileNode["factorySlotList"][i]["endTime"]["minute"].AsInt;
            tempSlot.endTime.second = saveFileNode["factorySlotList"][i]["endTime"]["second"].AsInt;

            // A slot saved without an ad time gets the current UTC time instead.
            if(!string.IsNullOrEmpty(saveFileNode["factorySlotList"][i]["adAvailableTime"]["year"]))
            {
                tempSlot.adAvailableTime.year = saveFileNode["factorySlotList"][i]["adAvailableTime"]["year"].AsInt;
                tempSlot.adAvailableTime.month = saveFileNode["factorySlotList"][i]["adAvailableTime"]["month"].AsInt;
                tempSlot.adAvailableTime.day = saveFileNode["factorySlotList"][i]["adAvailableTime"]["day"].AsInt;
                tempSlot.adAvailableTime.hour = saveFileNode["factorySlotList"][i]["adAvailableTime"]["hour"].AsInt;
                tempSlot.adAvailableTime.minute = saveFileNode["factorySlotList"][i]["adAvailableTime"]["minute"].AsInt;
                tempSlot.adAvailableTime.second = saveFileNode["factorySlotList"][i]["adAvailableTime"]["second"].AsInt;
            }
            else
            {
                tempSlot.adAvailableTime = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime());
            }

            // The saver writes an empty string for no dropped tank, and this turns it back into
            // null.
            if(!string.IsNullOrEmpty(saveFileNode["factorySlotList"][i]["droppedTank"].Value))
                tempSlot.droppedTank = saveFileNode["factorySlotList"][i]["droppedTank"].Value;
            else
                tempSlot.droppedTank = null;

            factorySlots.Add(tempSlot);
        }

        int numTileResources = saveFileNode["numberOfTileResources"].AsInt;
        tileResources = new List<TileResourceGain>();
        for(int i = 0; i < numTileResources; ++i)
        {
            TileResourceGain tempTileRsc = new TileResourceGain();
            tempTileRsc.tileName = saveFileNode["tileResources"][i]["tileName"].Value;

            tempTileRsc.startTime.year = saveFileNode["tileResources"][i]["startTime"]["year"].AsInt;
            tempTileRsc.startTime.month = saveFileNode["tileResources"][i]["startTime"]["month"].AsInt;
            tempTileRsc.startTime.day = saveFileNode["tileResources"][i]["startTime"]["day"].AsInt;
            tempTileRsc.startTime.hour = saveFileNode["tileResources"][i]["startTime"]["hour"].AsInt;
            tempTileRsc.startTime.minute = saveFileNode["tileResources"][i]["startTime"]["minute"].AsInt;
            tempTileRsc.startTime.second = saveFileNode["tileResources"][i]["startTime"]["second"].AsInt;

            tempTileRsc.endTime.year = saveFileNode["tileResources"][i]["endTime"]["year"].AsInt;
            tempTileRsc.endTime.month = saveFileNode["tileResources"][i]["endTime"]["month"].AsInt;
            tempTileRsc.endTime.day = saveFileNode["tileResources"][i]["endTime"]["day"].AsInt;
            tempTileRsc.endTime.hour = saveFileNode["tileResources"][i]["endTime"]["hour"].AsInt;
            tempTileRsc.endTime.minute = saveFileNode["tileResources"][i]["endTime"]["minute"].AsInt;
            tempTileRsc.endTime.second = saveFileNode["tileResources"][i]["endTime"]["second"].AsInt;

            tileResources.Add(tempTileRsc);
        }

        int numOfOItem = saveFileNode["offItemCount"].AsInt;

        for(int i = 0; i < numOfOItem; i++)
        {
            //at one update legacy item data didn't have count
            if(!string.IsNullOrEmpty(saveFileNode["offensiveItems"][i]))
            {//is legacy data type
                string itemID = saveFileNode["offensiveItems"][i].Value;
                Item itemIDRef = ItemDictionary.curItemDictionary.find_item_by_ID(itemID);
            }
            else
            {//works normally
                // Object-form entries are rebuilt field by field from the "offensiveItems2.0"
                // array at the same index i.
                ItemData tempItem = new ItemData()
                {
                    itemID = saveFileNode["offensiveItems2.0"][i]["itemID"].Value,
                    itemRarity = saveFileNode["offensiveItems2.0"][i]["itemRarity"].AsInt,
                    upgradeCount = saveFileNode["offensiveItems2.0"][i]["upgradeCount"].AsInt,
                    itemAttributes = new List<ItemAttribute>()
                };

                int attCount = 0;
                int validateCount = 0;
                // Attributes are read until the first index with no attributeID, the same stop
                // rule used for tank slots.
                while(!string.IsNullOrEmpty(saveFileNode["offensiveItems2.0"][i]["itemAttributes"][attCount]["attributeID"]))
                {
                    ItemAttribute tempAttribute = new ItemAttribute()
                    {
                        attributeID = saveFileNode["offensiveItems2.0"][i]["itemAttributes"][attCount]["attributeID"].Value,
                        stackCount = saveFileNode["offensiveItems2.0"][i]["itemAttributes"][attCount]["stackCount"].AsInt
                    };

                    tempItem.itemAttributes.Add(tempAttribute);

                    attCount++;
                    validateCount++;
                }

                offensiveItems.Add(tempItem);
            }
        }

        int numOfDItem = saveFileNode["defItemCount"].AsInt;
        for(int i = 0; i < numOfDItem; i++)
        {
            //at one update legacy item data didn't have count
            if(!string.IsNullOrEmpty(saveFileNode["defensiveItems"][i]))
            {//is legacy data type
                continue;
            }
            {//works normally
                // Defensive and mobility entries use the same object layout under their own "2.0"
                // keys.
                ItemData tempItem = new ItemData()
                {
                    itemID = saveFileNode["defensiveItems2.0"][i]["itemID"].Value,
                    itemRarity = saveFileNode["defensiveItems2.0"][i]["itemRarity"].AsInt,
                    upgradeCount = saveFileNode["defensiveItems2.0"][i]["upgradeCount"].AsInt,
                    itemAttributes = new List<ItemAttribute>()
                };

                int attCount = 0;
                int validateCount = 0;

                while(!string.IsNullOrEmpty(saveFileNode["defensiveItems2.0"][i]["itemAttributes"][attCount]["attributeID"]))
                {
                    ItemAttribute tempAttribute = new ItemAttribute()
                    {
                        attributeID = saveFileNode["defensiveItems2.0"][i]["itemAttributes"][attCount]["attributeID"].Value,
                        stackCount = saveFileNode["defensiveItems2.0"][i]["itemAttributes"][attCount]["stackCount"].AsInt
                    };

                    tempItem.itemAttributes.Add(tempAttribute);

                    attCount++;
                    validateCount++;
                }

                defensiveItems.Add(tempItem);
            }
        }

        int numOfMItem = saveFileNode["mobItemCount"].AsInt;
        for(int i = 0; i < numOfMItem; i++)
        {
            //at one update legacy item data didn't have count
            if(!string.IsNullOrEmpty(saveFileNode["mobilityItems"][i]))
            {//is legacy data type
                continue;
            }
            {//works normally
                ItemData tempItem = new ItemData()
                {
                    itemID = saveFileNode["mobilityItems2.0"][i]["itemID"].Value,
                    itemRarity = saveFileNode["mobilityItems2.0"][i]["itemRarity"].AsInt,
                    upgradeCount = saveFileNode["mobilityItems2.0"][i]["upgradeCount"].AsInt,
                    itemAttributes = new List<ItemAttribute>()
                };

                int attCount = 0;
                int validateCount = 0;

                while(!string.IsNullOrEmpty(saveFileNode["mobilityItems2.0"][i]["itemAttributes"][attCount]["attributeID"]))
                {
                    ItemAttribute tempAttribute = new ItemAttribute()
                    {
                        attributeID = saveFileNode["mobilityItems2.0"][i]["itemAttributes"][attCount]["attributeID"].Value,
                        stackCount = saveFileNode["mobilityItems2.0"][i]["itemAttributes"][attCount]["stackCount"].AsInt
                    };

                    tempItem.itemAttributes.Add(tempAttribute);

                    attCount++;
                    validateCount++;
                }

                mobilityItems.Add(tempItem);
            }
        }

        int MailBoxItemCtr = saveFileNode["MailBoxCtr"].AsInt;

        // Recreated before read_mail_box appends to it, so mail from before the load is dropped.
        mailBoxData = new List<MailBoxData>();
        for(int i = 0; i < MailBoxItemCtr; ++i)
        {
            read_mail_box(saveFileNode, i);
        }

        // These helpers read their own keys from the same node and each replaces its own static
        // state.
        load_tank_obtained_history(saveFileNode);
        load_life_time_data(saveFileNode);
        load_scouting_data(saveFileNode);

        // The mileage system receives the node last so it can read its own keys.
        GDMileageSystem.LoadMileageInfo(saveFileNode);
    }

    /// <summary>
    /// Builds the save JSON from the statics and returns it as a string. A null login time, user
    /// name, email, tank ID, general ID or map ID is written as a placeholder and turns on
    /// validationMode, which skips writing the local TempData.txt copy. The string is returned in
    /// either case.
    /// </summary>
    public static string convert_save_file_S_JSON()
    {
        JSONNode sendVal = new JSONClass();

        bool validationMode = false;
        // The current version is written first and the static is incremented afterwards, so two
        // saves in one session produce N and then N+1.
        sendVal["saveFileVer"] = saveFileVer.ToString();
        saveFileVer++;

        if(UserData.lastLoginTime == null)
        {
            validationMode = true;
            sendVal["lastLoginTime"] = "NULL";
        }
        else
        {
            sendVal["lastLoginTime"] = UserData.lastLoginTime;
        }

        if(UserData.userName == null)
        {
            validationMode = true;
            sendVal["userName"] = "NULL";
        }
        else
        {
            sendVal["userName"] = UserData.userName;
        }

        if(UserData.userEmail == null)
        {
            validationMode = true;
            sendVal["userEmail"] = "NULL";
        }
        else
        {
            sendVal["userEmail"] = UserData.userEmail;
        }

        sendVal["maxCardLimit"] = maxCardLimit.ToString();
        sendVal["tankCostLimit"] = tankCostLimit.ToString();
        sendVal["mainDecNum"] = mainDeckNum.ToString();
        sendVal["itemFailStacks"] = itemFailStacks.ToString();

        // loop for reserve tanks

        sendVal["tankListSize"] = tankList.Count.ToString();

        // Each tank's ID is appended through index -1, and its other fields then go through index
        // j, the element just added.
        for(int j = 0; j < tankList.Count; j++)
        {
            if(tankList[j].tankID == null)
            {
                validationMode = true;
                sendVal["tankList"][-1]["tankID"] = "NULL";
            }
            else
            {
                sendVal["tankList"][-1]["tankID"] = tankList[j].tankID;
            }

            sendVal["tankList"][j]["level"] = tankList[j].level.ToString();
            sendVal["tankList"][j]["experience"] = tankList[j].experience.ToString();
            sendVal["tankList"][j]["tankDestroyed"] = tankList[j].tankDestroyed.ToString();
            sendVal["tankList"][j]["locked"] = tankList[j].locked.ToString();

            sendVal["tankList"][j]["tankRepairTime"]["year"] = tankList[j].repairFinishedTime.year.ToString();
            sendVal["tankList"][j]["tankRepairTime"]["month"] = tankList[j].repairFinishedTime.month.ToString();
            sendVal["tankList"][j]["tankRepairTime"]["day"] = tankList[j].repairFinishedTime.day.ToString();
            sendVal["tankList"][j]["tankRepairTime"]["hour"] = tankList[j].repairFinishedTime.hour.ToString();
            sendVal["tankList"][j]["tankRepairTime"]["minute"] = tankList[j].repairFinishedTime.minute.ToString();
            sendVal["tankList"][j]["tankRepairTime"]["second"] = tankList[j].repairFinishedTime.second.ToString();

            // Slots 0, 1 and 2 are written one by one as itemSlot2.00, itemSlot2.01 and
            // itemSlot2.02, matching the keys the loader builds from "itemSlot2.0" + k. Each
            // tank's items array must therefore hold at least three entries, and any slot that is
            // not empty needs a non-null itemAttributes list.
            if(tankList[j].items[0].itemID != "000000")
            {
                sendVal["tankList"][j]["itemSlot2.00"]["itemID"] = tankList[j].items[0].itemID;
                sendVal["tankList"][j]["itemSlot2.00"]["itemRarity"] = tankList[j].items[0].itemRarity.ToString();
                sendVal["tankList"][j]["itemSlot2.00"]["upgradeCount"] = tankList[j].items[0].upgradeCount.ToString();

                for(int h = 0; h < tankList[j].items[0].itemAttributes.Count; h++)
                {
                    sendVal["tankList"][j]["itemSlot2.00"]["itemAttributes"][-1]["attributeID"] =
                        tankList[j].items[0].itemAttributes[h].attributeID;
                    sendVal["tankList"][j]["itemSlot2.00"]["itemAttributes"][h]["stackCount"]
                        = tankList[j].items[0].itemAttributes[h].stackCount.ToString();
                }
            }
            else
                sendVal["tankList"][j]["itemSlot2.00"] = "000000";

            if(tankList[j].items[1].itemID != "000000")
            {
                sendVal["tankList"][j]["itemSlot2.01"]["itemID"] = tankList[j].items[1].itemID;
                sendVal["tankList"][j]["itemSlot2.01"]["itemRarity"] = tankList[j].items[1].itemRarity.ToString();
                sendVal["tankList"][j]["itemSlot2.01"]["upgradeCount"] = tankList[j].items[1].upgradeCount.ToString();

                for(int h = 0; h < tankList[j].items[1].itemAttributes.Count; h++)
                {
                    sendVal["tankList"][j]["itemSlot2.01"]["itemAttributes"][-1]["attributeID"] =
                        tankList[j].items[1].itemAttributes[h].attributeID;
                    sendVal["tankList"][j]["itemSlot2.01"]["itemAttributes"][h]["stackCount"]
                        = tankList[j].items[1].itemAttributes[h].stackCount.ToString();
                }
            }
            else
                sendVal["tankList"][j]["itemSlot2.01"] = "000000";

            if(tankList[j].items[2].itemID != "000000")
            {
                sendVal["tankList"][j]["itemSlot2.02"]["itemID"] = tankList[j].items[2].itemID;
                sendVal["tankList"][j]["itemSlot2.02"]["itemRarity"] = tankList[j].items[2].itemRarity.ToString();
                sendVal["tankList"][j]["itemSlot2.02"]["upgradeCount"] = tankList[j].items[2].upgradeCount.ToString();

                for(int h = 0; h < tankList[j].items[2].itemAttributes.Count; h++)
                {
                    sendVal["tankList"][j]["itemSlot2.02"]["itemAttributes"][-1]["attributeID"] =
                        tankList[j].items[2].itemAttributes[h].attributeID;
                    sendVal["tankList"][j]["itemSlot2.02"]["itemAttributes"][h]["stackCount"]
                        = tankList[j].items[2].itemAttributes[h].stackCount.ToString();
                }
            }
            else
                sendVal["tankList"][j]["itemSlot2.02"] = "000000";
        }

        // loop for decks of tank
        sendVal["deckCount"] = generals.Count.ToString();

        // Decks are written in the same shape the loader reads: general fields, a tank count, then
        // each tank with the same three item slots.
        for(int i = 0; i < generals.Count; i++)
        {
            if(generals[i].generalID == null)
            {
                validationMode = true;
                // A null general ID is written as "000000", unlike the "NULL" used for tank IDs,
                // and it also turns on validationMode.
                sendVal["deckList"][-1]["generalID"] = "000000";
            }
            else
            {
                sendVal["deckList"][-1]["generalID"] = generals[i].generalID;
            }

            sendVal["deckList"][i]["level"] = generals[i].level.ToString();
            sendVal["deckList"][i]["experience"] = generals[i].experience.ToString();

            sendVal["deckList"][i]["numberOfTanks"] = generals[i].equippedSaveData.Count.ToString();

            for(int j = 0; j < generals[i].equippedSaveData.Count; j++)
            {
                if(generals[i].equippedSaveData[j].tankID == null)
                {
                    validationMode = true;
                    sendVal["deckList"][i]["deckTankList"][-1]["tankID"] = "NULL";
                }
                else
                {
                    sendVal["deckList"][i]["deckTankList"][-1]["tankID"] = generals[i].equippedSaveData[j].tankID;
                }

                sendVal["deckList"][i]["deckTankList"][j]["level"] = generals[i].equippedSaveData[j].level.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["experience"] = generals[i].equippedSaveData[j].experience.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankDestroyed"] = generals[i].equippedSaveData[j].tankDestroyed.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["locked"] = generals[i].equippedSaveData[j].locked.ToString();

                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["year"] = generals[i].equippedSaveData[j].repairFinishedTime.year.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["month"] = generals[i].equippedSaveData[j].repairFinishedTime.month.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["day"] = generals[i].equippedSaveData[j].repairFinishedTime.day.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["hour"] = generals[i].equippedSaveData[j].repairFinishedTime.hour.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["minute"] = generals[i].equippedSaveData[j].repairFinishedTime.minute.ToString();
                sendVal["deckList"][i]["deckTankList"][j]["tankRepairTime"]["second"] = generals[i].equippedSaveData[j].repairFinishedTime.second.ToString();

                if(generals[i].equippedSaveData[j].items[0].itemID != "000000")
                {
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"]["itemID"] = generals[i].equippedSaveData[j].items[0].itemID;
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"]["itemRarity"] = generals[i].equippedSaveData[j].items[0].itemRarity.ToString();
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"]["upgradeCount"] = generals[i].equippedSaveData[j].items[0].upgradeCount.ToString();

                    for(int h = 0; h < generals[i].equippedSaveData[j].items[0].itemAttributes.Count; h++)
                    {
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"]["itemAttributes"][-1]["attributeID"] =
                            generals[i].equippedSaveData[j].items[0].itemAttributes[h].attributeID;
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"]["itemAttributes"][h]["stackCount"]
                            = generals[i].equippedSaveData[j].items[0].itemAttributes[h].stackCount.ToString();
                    }
                }
                else
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.00"] = "000000";

                if(generals[i].equippedSaveData[j].items[1].itemID != "000000")
                {
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"]["itemID"] = generals[i].equippedSaveData[j].items[1].itemID;
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"]["itemRarity"] = generals[i].equippedSaveData[j].items[1].itemRarity.ToString();
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"]["upgradeCount"] = generals[i].equippedSaveData[j].items[1].upgradeCount.ToString();

                    for(int h = 0; h < generals[i].equippedSaveData[j].items[1].itemAttributes.Count; h++)
                    {
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"]["itemAttributes"][-1]["attributeID"] =
                            generals[i].equippedSaveData[j].items[1].itemAttributes[h].attributeID;
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"]["itemAttributes"][h]["stackCount"]
                            = generals[i].equippedSaveData[j].items[1].itemAttributes[h].stackCount.ToString();
                    }
                }
                else
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.01"] = "000000";

                if(generals[i].equippedSaveData[j].items[2].itemID != "000000")
                {
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"]["itemID"] = generals[i].equippedSaveData[j].items[2].itemID;
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"]["itemRarity"] = generals[i].equippedSaveData[j].items[2].itemRarity.ToString();
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"]["upgradeCount"] = generals[i].equippedSaveData[j].items[2].upgradeCount.ToString();

                    for(int h = 0; h < generals[i].equippedSaveData[j].items[2].itemAttributes.Count; h++)
                    {
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"]["itemAttributes"][-1]["attributeID"] =
                            generals[i].equippedSaveData[j].items[2].itemAttributes[h].attributeID;
                        sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"]["itemAttributes"][h]["stackCount"]
                            = generals[i].equippedSaveData[j].items[2].itemAttributes[h].stackCount.ToString();
                    }
                }
                else
                    sendVal["deckList"][i]["deckTankList"][j]["itemSlot2.02"] = "000000";
            }


            // Reads indexes 0 and 1 directly, so every general needs an equippedAbilityRef array
            // with at least two entries.
            sendVal["deckList"][i]["abilityRef0"] = generals[i].equippedAbilityRef[0].ToString();
            sendVal["deckList"][i]["abilityRef1"] = generals[i].equippedAbilityRef[1].ToString();
        }

        // Only current counts are saved; the load side supplies defaults when these keys are
        // missing.
        sendVal["curOilCount"] = oil.curResourceCount.ToString();
        sendVal["curMetalCount"] = metal.curResourceCount.ToString();
        sendVal["curCurrencyCount"] = currency.curResourceCount.ToString();
        sendVal["curSupplyCount"] = cores.curResourceCount.ToString();
        sendVal["curBlueprintCount"] = blueprint.curResourceCount.ToString();

        // loop for tilesCleared 

        sendVal["numberOfTilesCleared"] = tileClearList.Count.ToString();

        // Both branches write clearProgress; they differ only in the placeholder used for a null
        // mapID.
        for(int i = 0; i < tileClearList.Count; i++)
        {
            if(tileClearList[i].mapID == null)
            {
                validationMode = true;
                sendVal["tileClearData"][-1]["mapID"] = "NULL";
                sendVal["tileClearData"][i]["clearProgress"] = tileClearList[i].clearProgress.ToString();
            }
            else
            {
                sendVal["tileClearData"][-1]["mapID"] = tileClearList[i].mapID;
                sendVal["tileClearData"][i]["clearProgress"] = tileClearList[i].clearProgress.ToString();
            }
        }

        // loog of construction slot states

        sendVal["numberOfFactorySlots"] = factorySlots.Count.ToString();

        // Enums are stored as their int values, which the loader casts back.
        for(int i = 0; i < factorySlots.Count; i++)
        {
            sendVal["factorySlotList"][-1]["slotState"] = ((int)factorySlots[i].slotState).ToString();
            sendVal["factorySlotList"][i]["constructionType"] = ((int)factorySlots[i].constType).ToString();
            sendVal["factorySlotList"][i]["startTime"]["year"] = factorySlots[i].startTime.year.ToString();
            sendVal["factorySlotList"][i]["startTime"]["month"] = factorySlots[i].startTime.month.ToString();
            sendVal["factorySlotList"][i]["startTime"]["day"] = factorySlots[i].startTime.day.ToString();
            sendVal["factorySlotList"][i]["startTime"]["hour"] = factorySlots[i].startTime.hour.ToString();
            sendVal["factorySlotList"][i]["startTime"]["minute"] = factorySlots[i].startTime.minute.ToString();
            sendVal["factorySlotList"][i]["startTime"]["second"] = factorySlots[i].startTime.second.ToString();

            sendVal["factorySlotList"][i]["endTime"]["year"] = factorySlots[i].endTime.year.ToString();
            sendVal["factorySlotList"][i]["endTime"]["month"] = factorySlots[i].endTime.month.ToString();
            sendVal["factorySlotList"][i]["endTime"]["day"] = factorySlots[i].endTime.day.ToString();
            sendVal["factorySlotList"][i]["endTime"]["hour"] = factorySlots[i].endTime.hour.ToString();
            sendVal["factorySlotList"][i]["endTime"]["minute"] = factorySlots[i].endTime.minute.ToString();
            sendVal["factorySlotList"][i]["endTime"]["second"] = factorySlots[i].endTime.second.ToString();

            sendVal["factorySlotList"][i]["adAvailableTime"]["year"] = factorySlots[i].adAvailableTime.year.ToString();
            sendVal["factorySlotList"][i]["adAvailableTime"]["month"] = factorySlots[i].adAvailableTime.month.ToString();
            sendVal["factorySlotList"][i]["adAvailableTime"]["day"] = factorySlots[i].adAvailableTime.day.ToString();
            sendVal["factorySlotList"][i]["adAvailableTime"]["hour"] = factorySlots[i].adAvailableTime.hour.ToString();
            sendVal["factorySlotList"][i]["adAvailableTime"]["minute"] = factorySlots[i].adAvailableTime.minute.ToString();
            sendVal["factorySlotList"][i]["adAvailableTime"]["second"] = factorySlots[i].adAvailableTime.second.ToString();

            // A null droppedTank becomes an empty string here, and the loader turns that back into
            // null.
            if(factorySlots[i].droppedTank != null)
                sendVal["factorySlotList"][i]["droppedTank"] = factorySlots[i].droppedTank;
            else
                sendVal["factorySlotList"][i]["droppedTank"] = string.Empty;
        }

        sendVal["numberOfTileResources"] = tileResources.Count.ToString();

        for(int i = 0; i < tileResources.Count; i++)
        {
            sendVal["tileResources"][-1]["tileName"] = tileResources[i].tileName;

            sendVal["tileResources"][i]["startTime"]["year"] = tileResources[i].startTime.year.ToString();
            sendVal["tileResources"][i]["startTime"]["month"] = tileResources[i].startTime.month.ToString();
            sendVal["tileResources"][i]["startTime"]["day"] = tileResources[i].startTime.day.ToString();
            sendVal["tileResources"][i]["startTime"]["hour"] = tileResources[i].startTime.hour.ToString();
            sendVal["tileResources"][i]["startTime"]["minute"] = tileResources[i].startTime.minute.ToString();
            sendVal["tileResources"][i]["startTime"]["second"] = tileResources[i].startTime.second.ToString();

            sendVal["tileResources"][i]["endTime"]["year"] = tileResources[i].endTime.year.ToString();
            sendVal["tileResources"][i]["endTime"]["month"] = tileResources[i].endTime.month.ToString();
            sendVal["tileResources"][i]["endTime"]["day"] = tileResources[i].endTime.day.ToString();
            sendVal["tileResources"][i]["endTime"]["hour"] = tileResources[i].endTime.hour.ToString();
            sendVal["tileResources"][i]["endTime"]["minute"] = tileResources[i].endTime.minute.ToString();
            sendVal["tileResources"][i]["endTime"]["second"] = tileResources[i].endTime.second.ToString();
        }

        //offItems new list, snt changes are not saved well, only used new refs
        sendVal["offItemCount"] = offensiveItems.Count.ToString();
        int itemCount = offensiveItems.Count;

        for(int i = 0; i < offensiveItems.Count; i++)
        {
            sendVal["offensiveItems2.0"][-1]["itemID"] = offensiveItems[i].itemID;
            sendVal["offensiveItems2.0"][i]["itemRarity"] = offensiveItems[i].itemRarity.ToString();
            sendVal["offensiveItems2.0"][i]["upgradeCount"] = offensiveItems[i].upgradeCount.ToString();

            for(int j = 0; j < offensiveItems[i].itemAttributes.Count; j++)
            {
                // Attributes here are written by index j directly, and index j of the new array
                // creates element j in order.
                sendVal["offensiveItems2.0"][i]["itemAttributes"][j]["attributeID"] = offensiveItems[i].itemAttributes[j].attributeID;
                sendVal["offensiveItems2.0"][i]["itemAttributes"][j]["stackCount"] = offensiveItems[i].itemAttributes[j].stackCount.ToString();
            }
        }

        //defItems temp fix
        sendVal["defItemCount"] = defensiveItems.Count.ToString();
        itemCount = defensiveItems.Count;

        for(int i = 0; i < itemCount; i++)
        {
            sendVal["defensiveItems2.0"][-1]["itemID"] = defensiveItems[i].itemID;
            sendVal["defensiveItems2.0"][i]["itemRarity"] = defensiveItems[i].itemRarity.ToString();
            sendVal["defensiveItems2.0"][i]["upgradeCount"] = defensiveItems[i].upgradeCount.ToString();

            for(int j = 0; j < defensiveItems[i].itemAttributes.Count; j++)
            {
                sendVal["defensiveItems2.0"][i]["itemAttributes"][j]["attributeID"] = defensiveItems[i].itemAttributes[j].attributeID;
                sendVal["defensiveItems2.0"][i]["itemAttributes"][j]["stackCount"] = defensiveItems[i].itemAttributes[j].stackCount.ToString();
            }
        }

        sendVal["mobItemCount"] = mobilityItems.Count.ToString();
        itemCount = mobilityItems.Count;

        for(int i = 0; i < itemCount; i++)
        {
            sendVal["mobilityItems2.0"][-1]["itemID"] = mobilityItems[i].itemID;
            sendVal["mobilityItems2.0"][i]["itemRarity"] = mobilityItems[i].itemRarity.ToString();
            sendVal["mobilityItems2.0"][i]["upgradeCount"] = mobilityItems[i].upgradeCount.ToString();

            for(int j = 0; j < mobilityItems[i].itemAttributes.Count; j++)
            {
                sendVal["mobilityItems2.0"][i]["itemAttributes"][j]["attributeID"] = mobilityItems[i].itemAttributes[j].attributeID;
                sendVal["mobilityItems2.0"][i]["itemAttributes"][j]["stackCount"] = mobilityItems[i].itemAttributes[j].stackCount.ToString();
            }
        }

        // These helpers add their own keys to the same node; the loader reads them back with the
        // matching load methods.
        save_tank_obtained_history(ref sendVal);

        save_mail_box(ref sendVal);

        save_life_time_data(ref sendVal);

        save_scouting_data(ref sendVal);

        // The mileage system returns a node, and that node replaces sendVal for the rest of this
        // method.
        sendVal = GDMileageSystem.SaveMileageInfo(sendVal);

        string realRawData = string.Empty;
        // If serialization throws, the exception is logged and an empty string is returned.
        try
        {
            realRawData = sendVal.ToString();
        }
        catch(Exception e)
        {
            Debug.Log(e);
        }

        // The session-time keys are added after realRawData was captured, so they appear only in
        // the local TempData.txt copy and not in the returned string.
        if(!validationMode)
        {
            //save local file
            sendVal["curSessionTimeH"] = (CustomTimeManager.CurInstance.GetUTCTime() - AmazonCognitoServices.curTime).Hours.ToString();
            sendVal["curSessionTimeM"] = (CustomTimeManager.CurInstance.GetUTCTime() - AmazonCognitoServices.curTime).Minutes.ToString();
            sendVal["curSessionTimeS"] = (CustomTimeManager.CurInstance.GetUTCTime() - AmazonCognitoServices.curTime).Seconds.ToString();
            // File.WriteAllText replaces any earlier TempData.txt with this save.
            File.WriteAllText(Application.persistentDataPath + "/TempData.txt", sendVal.ToString());
        }

        return realRawData;
    }
}
