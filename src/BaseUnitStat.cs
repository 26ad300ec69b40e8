using UnityEngine;

//Scaling stat of a unit (sits on the unit prefab, referenced by UnitData.myData.unitScalingStat).
//hp, armor and damage grow with the unit's level; the experience table is shared by all units (static).
public class BaseUnitStat : MonoBehaviour
{
    [System.Serializable]
    public struct UnitStats
    {
        public int hp;
        public int armor;
        public int damage;
    }

    [Tooltip("hp, armor and damage at level 1")]
    public UnitStats baseStat;
    [Tooltip("hp, armor and damage gained per level")]
    public UnitStats statGrowth;

    //stats at the given level: level 1 = baseStat, +statGrowth every level after that.
    //Note: callers handle levels over 50 themselves (they extrapolate from level 49 and 50).
    public UnitStats get_scale_stat(int level)
    {
        int levelGain = Mathf.Max(level, 1) - 1;

        return new UnitStats {
            hp = baseStat.hp + statGrowth.hp * levelGain,
            armor = baseStat.armor + statGrowth.armor * levelGain,
            damage = baseStat.damage + statGrowth.damage * levelGain
        };
    }

    //experience needed to go from 'level' to the next level. tier = unit rarity (1-5), generals use 3.
    //A battle gives CombatData.GetEXP(enemyLevel) = 100 + 18L + (L/1.6)^2, so a level takes about 2 battles early on
    //and about 5 battles near the max level. Higher tiers need 25% more per tier. Never 0 (callers divide by it).
    public static int get_exp_value(int level, int tier)
    {
        level = Mathf.Max(level, 1);
        tier = Mathf.Clamp(tier, 1, GameData.MAXUNITTIER);

        float tierMultiplier = 1f + 0.25f * (tier - 1);

        return (int)((100f + (40f * level) + 2f * Mathf.Pow(level, 2f)) * tierMultiplier);
    }

    public static int get_exp_value(UserData.TankSaveData tankSaveData)
    {
        int unitTier = 3; //same default as CombatResultScreen.check_level_up, when the unit is unknown

        if (UnitDictionary.unitDictionaryRef != null)
        {
            UnitData unitData = UnitDictionary.unitDictionaryRef.get_unit_data(tankSaveData.tankID);

            if (unitData != null)
            {
                unitTier = unitData.myData.rarity;
            }
        }

        return get_exp_value(tankSaveData.level, unitTier);
    }
}
