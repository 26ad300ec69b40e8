using System.Collections.Generic;
using UnityEngine;

//Lifetime achievements in tiers, one per AchieveType (achievementRTD is indexed by (int)AchieveType).
//An achievement's tiers (requirement, description, reward) are game content; one with no tiers is not shown.
public class AchievementData {

    public enum AchieveType
    {
        CHARACTERS,
        CONSTRUCTIONS,
        CURRENCY,
        EQUIPS,
        METAL,
        OIL,
        PLAYERLEVEL,
        TOTALBATTLES,
        UPGRADES
    }

    [System.Serializable]
    public class Achievements
    {
        public int tierLevels;
        public AchieveType achievementType;
        public string title;
        public Sprite icon;

        //Player's lifetime count (UserData's counter of this kind, which the save keeps), and the tier it has reached.
        int storedCount;
        public int totalDataCount
        {
            // A kind UserData counts always reads the live counter, and the setter's value is then
            // not read. Only a kind with no counter (PLAYERLEVEL) uses the stored value.
            get { return lifetime_count(achievementType) ?? storedCount; }
            set { storedCount = value; }
        }

        public int playerProgress
        {
            get
            {
                int tier = 0;
                while (tier < System.Math.Min(tierLevels, requirements.Length) - 1 && totalDataCount >= requirements[tier]) tier++;
                return tier;
            }
        }

        //One entry per tier.
        public int[] requirements = new int[0];
        public string[] descriptions = new string[0];
        public string[] rewardIDs = new string[0];
        public int[] rewardCounts = new int[0];

        int latest_tier(int tierCount)
        {
            // Callers pass a length above 0; Math.Clamp throws when the upper bound falls below 0.
            // The clamp also keeps a shorter array, such as fewer rewards than requirements, in
            // range.
            return System.Math.Clamp(playerProgress, 0, tierCount - 1);
        }

        public string latestDescription()
        {
            return descriptions.Length > 0 ? descriptions[latest_tier(descriptions.Length)] : string.Empty;
        }

        public string latestRewardID()
        {
            return rewardIDs.Length > 0 ? rewardIDs[latest_tier(rewardIDs.Length)] : string.Empty;
        }

        public int latestRewardCount()
        {
            return rewardCounts.Length > 0 ? rewardCounts[latest_tier(rewardCounts.Length)] : 0;
        }

        public int latestRequirement()
        {
            return requirements.Length > 0 ? requirements[latest_tier(requirements.Length)] : 0;
        }
    }

    /// <summary>
    /// Built once on first use of the class. Every achievement starts with empty tier arrays.
    /// </summary>
    public static List<Achievements> achievementRTD = create_achievement_list();

    static List<Achievements> create_achievement_list()
    {
        List<Achievements> retList = new List<Achievements>();

        // The enum values run from 0 in order, so list index == (int)type. Adding a value anywhere
        // keeps that rule; reordering changes the saved meaning of indices.
        foreach (AchieveType type in System.Enum.GetValues(typeof(AchieveType)))
        {
            retList.Add(new Achievements() { achievementType = type, title = type.ToString() });
        }

        return retList;
    }

    //Records the player's new lifetime count (the achievement is then on the tiers it has reached).
    public static void update_achievement(AchieveType type, int value)
    {
        // This throws for a type with no entry, so the list must hold every enum value.
        achievementRTD[(int)type].totalDataCount = value;
    }

    //UserData's lifetime counter of that kind; null for a kind it does not count
    static int? lifetime_count(AchieveType type)
    {
        switch (type)
        {
            case AchieveType.CHARACTERS: return UserData.totalUnitCollectionCount;
            case AchieveType.CONSTRUCTIONS: return UserData.totalConstructionCount;
            case AchieveType.CURRENCY: return UserData.totalCurrencyCollected;
            case AchieveType.EQUIPS: return UserData.totalItemCollectionCount;
            case AchieveType.METAL: return UserData.totalMetalCollected;
            case AchieveType.OIL: return UserData.totalOilCollected;
            case AchieveType.TOTALBATTLES: return UserData.totalBattleVictory;
            case AchieveType.UPGRADES: return UserData.totalUpgradeCount;
            default: return null;
        }
    }
}
