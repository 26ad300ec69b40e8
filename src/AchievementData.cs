using System.Collections.Generic;
using UnityEngine;

//Stands in for the game's missing AchievementData, written from its callers.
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

        //Player's lifetime count, and the tier the player is on.
        public int totalDataCount;
        public int playerProgress;

        //One entry per tier.
        public int[] requirements = new int[0];
        public string[] descriptions = new string[0];
        public string[] rewardIDs = new string[0];
        public int[] rewardCounts = new int[0];

        int latest_tier(int tierCount)
        {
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

    public static List<Achievements> achievementRTD = create_achievement_list();

    static List<Achievements> create_achievement_list()
    {
        List<Achievements> retList = new List<Achievements>();

        foreach (AchieveType type in System.Enum.GetValues(typeof(AchieveType)))
        {
            retList.Add(new Achievements() { achievementType = type, title = type.ToString() });
        }

        return retList;
    }

    //Records the player's new lifetime count and moves the achievement up the tiers it has reached.
    public static void update_achievement(AchieveType type, int value)
    {
        Achievements achievement = achievementRTD[(int)type];
        achievement.totalDataCount = value;

        while (achievement.playerProgress < achievement.tierLevels - 1 && achievement.totalDataCount >= achievement.latestRequirement())
        {
            achievement.playerProgress++;
        }
    }
}
