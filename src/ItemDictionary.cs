/*
 * Defines item prefabs with flat stat values and applies them to a tank's combat data, plus a
 * cached lookup that loads items from an asset bundle by ID. calculate_item_stat fetches the Item
 * through ItemDictionary.curItemDictionary, scales each positive base stat by a multiplier from
 * tier and upgrade count, then adds bonuses from the item's attributes. The overload with
 * statModifiedList wraps it to report which displayed stats changed. curItemDictionary is set in
 * ItemDictionary.Start, so stat calculation depends on that having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * The item class to store the item stat data
 */
public class Item : MonoBehaviour
{
    public string itemName;
    public Sprite itemSprite;
    public enum ItemType
    {
        OFFENSIVE,
        DEFENSIVE,
        MOBILITY
    }
    public ItemType itemType;
    public string itemSubType;
    /// <summary>
    /// Enters the multiplier as itemTier minus 1, so tier 1 adds nothing beyond upgrades.
    /// </summary>
    public int itemTier;
    public int sellCost;
    public int sellMetalCost;
    public int repCost;

    //Offensive item stat variables
    public float hpVal = 0f;
    public int armorVal = 0;
    public float damageVal = 0f;
    public float accuracyIncrease = 0f;
    public float attackRangeMod = 0f;

    //Defensive item stat variables
    public float turretRotationSpeed = 0f;
    public float evasionIncrease = 0f;

    //Mobility item stat variables
    public float attackSpeed = 0f;
    public float movementIncrease = 0f;

    //AT tank exclusive stat variable
    public float critHit = 0f;

    public float critRate = 0f;

    public float penetration = 0f;

    public static int get_item_stat_multiplier(int itemTier, int upgradeCount)
    {
        // Tiers step by ITEM_UPGRADE_MAX, so tier 1 with 2 upgrades gives 3, and each higher tier
        // adds ITEM_UPGRADE_MAX more.
        return (1 + ((itemTier - 1) * GameData.ITEM_UPGRADE_MAX) + upgradeCount);
    }

    public static void calculate_item_stat(ref UnitData.TankCombatData tankCombatData, UserData.ItemData itemData)
    {
        // The ID must resolve to an item for the stats below to be read.
        Item itemObj = ItemDictionary.curItemDictionary.find_item_by_ID(itemData.itemID);
        // Only positive stat values are applied, so zero or negative fields leave the tank
        // unchanged.
        if (itemObj.hpVal > 0f)
        {
            tankCombatData.hp += (int)(itemObj.hpVal * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount));
            // maxHp is reset to the new hp rather than raised by the same amount, so any gap
            // between them is lost.
            tankCombatData.maxHp = tankCombatData.hp;
        }
        if (itemObj.damageVal > 0f) tankCombatData.damage += (int)(itemObj.damageVal * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount));
        // A percent reduction of reload time, e.g. attackSpeed 5 at multiplier 3 scales it by
        // 0.85.
        if (itemObj.attackSpeed > 0f) tankCombatData.reloadTime *= (100f - (itemObj.attackSpeed * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount))) / 100f;
        if (itemObj.accuracyIncrease > 0f) tankCombatData.accuracy += itemObj.accuracyIncrease * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        // The range mod is in hundredths, e.g. 50 at multiplier 2 adds 1.
        if (itemObj.attackRangeMod > 0f) tankCombatData.range += itemObj.attackRangeMod * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount) / 100f;
        // Armor stays an int product with no rounding.
        if (itemObj.armorVal > 0) tankCombatData.armor += itemObj.armorVal * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        if (itemObj.evasionIncrease > 0f) tankCombatData.evasion += itemObj.evasionIncrease * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        // Movement and turret rotation are percent increases, e.g. 10 at multiplier 2 scales the
        // speed by 1.2.
        if (itemObj.movementIncrease > 0f) tankCombatData.moveSpeed *= (1.0f + (itemObj.movementIncrease * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount)) / 100f);
        if (itemObj.turretRotationSpeed > 0f) tankCombatData.turnSpeed *= (1.0f + (itemObj.turretRotationSpeed * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount)) / 100f);
        if (itemObj.critRate > 0f) tankCombatData.critRate += itemObj.critRate * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        if (itemObj.critHit > 0f) tankCombatData.critHit += itemObj.critHit * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        if (itemObj.penetration > 0f) tankCombatData.armorPen += itemObj.penetration * get_item_stat_multiplier(itemObj.itemTier, itemData.upgradeCount);
        //Calculation and addition of all item attributes
        int itemAttributeCount = itemData.itemAttributes.Count;
        for (int i = 0; i < itemAttributeCount; i++)
        {
            // Attribute IDs are matched as exact strings and unknown IDs are ignored; each bonus
            // scales by stackCount but not by item tier.
            if (itemData.itemAttributes[i].attributeID == "RNG")
            {
                // The range attribute adds a flat amount per stack, unlike the item's base range
                // mod, which is divided by 100.
                tankCombatData.range += GameData.ATTRIBUTE_RNG * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "ATKSPD")
            {
                // At stackCount 2, reload time is multiplied by 1 minus twice ATTRIBUTE_ATKSPD
                // over 100.
                tankCombatData.reloadTime *= (1.0f - (GameData.ATTRIBUTE_ATKSPD * itemData.itemAttributes[i].stackCount) / 100f);
            }
            else if (itemData.itemAttributes[i].attributeID == "ROT")
            {
                tankCombatData.turnSpeed *= (1.0f + GameData.ATTRIBUTE_ROT * itemData.itemAttributes[i].stackCount / 100f);
            }
            else if (itemData.itemAttributes[i].attributeID == "MOVESPD")
            {
                tankCombatData.moveSpeed *= (1.0f + GameData.ATTRIBUTE_MOVESPD * itemData.itemAttributes[i].stackCount / 100f);
            }
            else if (itemData.itemAttributes[i].attributeID == "ARM")
            {
                // Armor is truncated after multiplying by the stack count.
                tankCombatData.armor += (int)(GameData.ATTRIBUTE_ARM * itemData.itemAttributes[i].stackCount);
            }
            else if (itemData.itemAttributes[i].attributeID == "ARMPER")
            {
                // The percent armor bonus accumulates separately in armorAddPer and is truncated
                // to an int.
                tankCombatData.armorAddPer += (int)(GameData.ATTRIBUTE_ARMPER * itemData.itemAttributes[i].stackCount);
            }
            else if (itemData.itemAttributes[i].attributeID == "EVA")
            {
                tankCombatData.evasion += GameData.ATTRIBUTE_EVA * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "PEN")
            {
                tankCombatData.armorPen += GameData.ATTRIBUTE_PEN * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "CRIT")
            {
                tankCombatData.critHit += GameData.ATTRIBUTE_CRIT * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "CRITRATE")
            {
                tankCombatData.critRate += GameData.ATTRIBUTE_CRITRATE * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "ACC")
            {
                tankCombatData.accuracy += GameData.ATTRIBUTE_ACC * itemData.itemAttributes[i].stackCount;
            }
            else if (itemData.itemAttributes[i].attributeID == "HP")
            {
                // HP and DMG truncate the per-stack value before multiplying, so any fractional
                // part is dropped once per stack.
                tankCombatData.hp += (int)(GameData.ATTRIBUTE_HP) * itemData.itemAttributes[i].stackCount;
                tankCombatData.maxHp = tankCombatData.hp;
            }
            else if (itemData.itemAttributes[i].attributeID == "DMG")
            {
                tankCombatData.damage += (int)(GameData.ATTRIBUTE_DMG) * itemData.itemAttributes[i].stackCount;
            }
        }
    }

    /// <summary>
    /// Runs the main overload, then marks in statModifiedList each displayed stat whose value
    /// changed; the array must be indexable by every TowerDetailPanel.StatType used below.
    /// </summary>
    public static void calculate_item_stat(ref UnitData.TankCombatData tankCombatData, UserData.ItemData itemData, ref bool[] statModifiedList)
    {
        // Snapshots the current values so that changes can be detected after the call.
        UnitData.TankCombatData tempData = new UnitData.TankCombatData
        {
            hp = tankCombatData.hp,
            maxHp = tankCombatData.maxHp,
            armor = tankCombatData.armor,
            armorAddPer = tankCombatData.armorAddPer,
            damage = tankCombatData.damage,
            armorPen = tankCombatData.armorPen,
            critRate = tankCombatData.critRate,
            critHit = tankCombatData.critHit,
            tankType = tankCombatData.tankType,
            reloadTime = tankCombatData.reloadTime,
            evasion = tankCombatData.evasion,
            accuracy = tankCombatData.accuracy,
            initMoveSpeed = tankCombatData.initMoveSpeed,
            moveSpeed = tankCombatData.moveSpeed,
            moveAnimationSpdMod = tankCombatData.moveAnimationSpdMod,
            turnSpeed = tankCombatData.turnSpeed,
            range = tankCombatData.range,
            blastRadius = tankCombatData.blastRadius,
            targetingDegree = tankCombatData.targetingDegree
        };

        calculate_item_stat(ref tankCombatData, itemData);

        // Flags are only set, never cleared, so one array can collect changes across several
        // items; armorAddPer has no flag of its own.
        if (tankCombatData.hp != tempData.hp) statModifiedList[(int)TowerDetailPanel.StatType.HP] = true;
        if (tankCombatData.damage != tempData.damage) statModifiedList[(int)TowerDetailPanel.StatType.DAMAGE] = true;
        // Float fields are compared exactly, so any nonzero change counts.
        if (tankCombatData.reloadTime != tempData.reloadTime) statModifiedList[(int)TowerDetailPanel.StatType.ATK_SPD] = true;
        if (tankCombatData.range != tempData.range) statModifiedList[(int)TowerDetailPanel.StatType.RANGE] = true;
        if (tankCombatData.armor != tempData.armor) statModifiedList[(int)TowerDetailPanel.StatType.ARMOR] = true;
        if (tankCombatData.evasion != tempData.evasion) statModifiedList[(int)TowerDetailPanel.StatType.EVASION] = true;
        if (tankCombatData.moveSpeed != tempData.moveSpeed) statModifiedList[(int)TowerDetailPanel.StatType.MOBILITY] = true;
        if (tankCombatData.turnSpeed != tempData.turnSpeed) statModifiedList[(int)TowerDetailPanel.StatType.ROTATION_SPEED] = true;
        if (tankCombatData.accuracy != tempData.accuracy) statModifiedList[(int)TowerDetailPanel.StatType.ACCURACY] = true;
        if (tankCombatData.critRate != tempData.critRate) statModifiedList[(int)TowerDetailPanel.StatType.CRIT_RATE] = true;
        if (tankCombatData.critHit != tempData.critHit) statModifiedList[(int)TowerDetailPanel.StatType.CRIT_DMG] = true;
        if (tankCombatData.armorPen != tempData.armorPen) statModifiedList[(int)TowerDetailPanel.StatType.PENETRATION] = true;
    }

    public float make_percentage(int intValue)
    {
        // Turns a percent bonus into a factor, e.g. 20 gives 1.2 and -10 gives 0.9.
        return (((float)intValue + 100) / 100.0f);
    }

    public float make_percentage(float floatValue)
    {
        // The same conversion for floats, e.g. 12.5 gives 1.125.
        return ((floatValue + 100.0f) / 100.0f);
    }
}

//Dictionary containing all items in the game
public class ItemDictionary : MonoBehaviour
{
    /// <summary>
    /// Set by Start and null before it runs.
    /// </summary>
    public static ItemDictionary curItemDictionary;
    public List<ItemTier> tierList;
    public Sprite[] itemSpriteList;
    /// <summary>
    /// Caches Item components loaded by ID; entries are added only by find_item_by_ID.
    /// </summary>
    IDictionary<string, Item> itemDictionary = new Dictionary<string, Item>();

    [Serializable]
    public struct ItemTier
    {
        /// <summary>
        /// Groups items by type within each tier for inspector setup; lookups by ID go through the
        /// bundle cache instead.
        /// </summary>
        public List<Item> itemListOffensive;
        public List<Item> itemListDefensive;
        public List<Item> itemListMobility;
    }

    //Retrieves the item, loading it from the asset bundle if not cached yet
    public Item find_item_by_ID(string itemID)
    {
        // Cached items return without touching the asset bundle.
        if (itemDictionary.ContainsKey(itemID))
        {
            return itemDictionary[itemID];
        }
        else
        {
            // Loads from the item bundle at the prefab path; a null result leaves the cache
            // unchanged and returns null.
            GameObject itemObject = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("item", "Assets/Prefabs/InGameObject/Item", itemID);
            if (itemObject != null) {
                Item item = itemObject.GetComponent<Item>();
                // Stores the prefab's component, so later lookups share the same Item instance.
                itemDictionary[itemID] = item;
                return item;
            }
        }

        return null;
    }

    //Function to check if item with such id exists
    //Returns true or false
    public bool check_item_exists(string itemName)
    {
        // Null or empty names return false without a load.
        if (itemName != null && itemName.Length > 0)
        {
            if (itemDictionary.ContainsKey(itemName)) return true;
            else
            {
                // Loads the item to test that it exists but does not cache it, so find_item_by_ID
                // will load it again.
                UnityEngine.Object itemObj = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("item", "Assets/Prefabs/InGameObject/Item", itemName);
                if (itemObj != null) return true;
            }
        }
        return false;
    }

    public void initialize_item_dictionary()
    {
        // Publishes this instance for the static stat calculation in Item.
        curItemDictionary = this;
    }
    // Use this for initialization
    void Start ()
    {
        initialize_item_dictionary();
    }
}
