using System.Collections.Generic;
using UnityEngine;

public class GameData
{
    //Note: save data should NOT BE STORED in this. Store essential ones into 'GameSaveManager.cs'
    //Note: Some data here may turn into non-saving game data. Please filter them when you create a save.

    //Any other global values that's used throughout the game should be stored here:
    //Rarity for example, can be stored here, since it's value always remained the same, and referenced by many scripts

    public static string curTileID; //tile selected by the player during the main game
    public static int curCombatIndex; //0, 1, 2 > Enemy Data for each at 'curTileIndex'

    public static int resourceToUse; //after battle, player may have earned resource when winning in battle.

    public static string lastPlayerSuccessfulAction; //this is used for 'combat victory screen', showing which ability has executed last turn.

    //Ability that's used for 'on going animation'
    public static AbilityAnimation.AbilityAnimationData animationData;
    //Note: if there is moments when more than two abilities considered as 'valid' exist at once, then software might crash.
    //Also, don't copycat 'status ability' (mostly, 'static' values that won't change throughout the battle)

    //List of 'newly generated' ID available, in the format of
    //ProjectileGenerationData: {ownerIndex, sourceID, mDamage, mLifeTime, projectileID, comingFromThePair, slotPos, targetPosition, targetDir, targetTransform}
    public static List<ProjectileTracker.ProjectileGenerationData> frameProjectileData;

    /// <summary>
    /// other 'simple' save system. MessageTag requires 1) unitID_something 2) 1234 (numbers)
    /// It could either generate 'message notification' or not. If it creates notification, some kind of 'interpretation' is needed
    /// </summary>
    public struct SecretaryMessage{
        public string messageTag;
    }
    /// <summary>
    /// This list is created when the class loads. The other lists here stay null until something
    /// assigns them.
    /// </summary>
    public static List<SecretaryMessage> messageList = new List<SecretaryMessage>();

    public struct AbilityUseTracker{
        public string abilityID;
        public int useCtr;
    }

    //Ability ID uses ability list index (total, 6)
    public static List<AbilityUseTracker> abilityUseTracker;

    /// <summary>
    /// Replaces any earlier tracker list. abilityList must hold at least two IDs, because indexes 0
    /// and 1 are read.
    /// </summary>
    public static void initialize_ability_tracker(string[] abilityList){ //'AwakeCheck → Ready_Check'
        abilityUseTracker = new List<AbilityUseTracker>();
        AbilityUseTracker mTracker;

        mTracker = new AbilityUseTracker();
        mTracker.abilityID = abilityList[0];
        mTracker.useCtr = 0;
        abilityUseTracker.Add(mTracker);

        mTracker = new AbilityUseTracker();
        mTracker.abilityID = abilityList[1];
        mTracker.useCtr = 0;
        abilityUseTracker.Add(mTracker);

        // This third Add repeats mTracker, so the list ends with three entries, and the last two
        // both hold abilityList[1] with useCtr 0.
        abilityUseTracker.Add(mTracker);
    }

    //This is the latest opponent data required for battle generation. This data is 'immutable' throughout the battle.
    //CombatTimelineManager's AwakeCheck → Ready_Check loads this data, and pass it onto GameData.cs for battle data generation.
    //Note: Immutable means that this data will be dumped right after battle is over.
    public static UserData.GeneralData tempOpponentData;

    //Note: you can call any variables within this script anywhere.

    /// <summary>
    /// Get the Clear point for the current enemy
    /// </summary>
    /// <param name="enemyLevel"></param>
    /// <returns></returns>
    public static int PVELB_GetClearPt(int enemyLevel)
    {
        // Grows with the square of the enemy level. For example, level 5 gives 100 + 25 = 125.
        return 100 + enemyLevel * enemyLevel;
    }

    public static int PVELB_GetOilReq(int enemyLevel)
    {
        // 30 + (level-1)*10 is always a multiple of 10, so halving it never truncates. Level 1
        // gives 15 and level 3 gives 50 / 2 = 25.
        return (30 + (enemyLevel-1)*10) / 2;
    }

    /// <summary>
    /// Builds year, then a two-digit month, then a two-digit day. Single digits get a leading "0",
    /// so month 3 and day 7 append "0307".
    /// </summary>
    public static string GetDateStringRep()
    {
        string returnVal = CustomTimeManager.CurInstance.GetUTCTime().Year.ToString();
        // 10월부터 년과 달의 숫자가 두자리
        if ((System.DateTime.UtcNow.Month / 10) > 0)
        {
            returnVal += CustomTimeManager.CurInstance.GetUTCTime().Month.ToString();
        }
        else
        {
            returnVal += "0" + CustomTimeManager.CurInstance.GetUTCTime().Month;
        }
        // 10일 부터 년과 달, 날짜의 숫자가 두자리
        if ((System.DateTime.UtcNow.Day / 10) > 0)
        {
            returnVal += CustomTimeManager.CurInstance.GetUTCTime().Day.ToString();
        }
        else
        {
            returnVal += "0" + CustomTimeManager.CurInstance.GetUTCTime().Day;
        }
        return returnVal;
    }

    public static float get_actual_dis(GameObject unitObj, GameObject otherObj){
        // Center-to-center distance minus 75% of unitObj's CharacterController radius. Only
        // unitObj's radius counts. A distance of 10 with radius 2 gives 8.5. unitObj must carry a
        // CharacterController.
        return (unitObj.transform.position - otherObj.transform.position).magnitude - unitObj.GetComponent<CharacterController>().radius*0.75f;
    }

    public static bool unlockAllTiles = false;

    public static bool forceUnitLevel = false;
    public static int targetUnitLevel = 49;

    /// <summary>
    /// UnitData.get_unit_combat_data hard-codes 50 as its scaling cap and does not read this field.
    /// </summary>
    public static int MAXLEVEL = 50;
    public static int MAXLEVELBREAK1 = 40;
    public static int MAXLEVELBREAK2 = 50;

    public static int MAXUNITTIER = 5;
    public static int MAXITEMTIER = 10;
    public static int MAXCHAPTERCOUNT = 10;

    //AbilityData
    public static int SHARED_ABILITY_OFFSET = 6;

    /// <summary>
    /// Entries follow the order of UnitData.TankTypes. Keep the two in step if either is reordered.
    /// </summary>
    public static string[] UNITTYPELIST = new string[]{
        "Light", "Medium", "Heavy", "Tank Destroyer", "Artillery",
    };

    public static string[] ITEMTYPELIST = new string[]{
        "Offensive", "Defensive", "Mobility"
    };

    /// <summary>
    /// One letter per entry of UNITTYPELIST, in the same order.
    /// </summary>
    public static string[] UNITCHARDISPLAY = new string[]{
        "L", "M", "H", "D", "A"
    };

     //resources
    public static float TIER1_BUILD = 1f; //used to be '10f' min
    public static float TIER2_BUILD = 2.5f; //used to be '30f' min
    public static float TIER3_BUILD = 8f; //used to be '1h'
    public static float TIER4_BUILD = 24f; //used to be '3h'
    public static float TIER5_BUILD = 48f; //used to be '6h'

    //resource cost to advance built
    public static int REGBUILD_OIL_COST = 50;
    public static int REGBUILD_METAL_COST = 250;
    public static int REGBUILD_CURRENCY_COST = 1000;

    //used to be 500 silver
    public static int TIER3_BLUEPRINT_SELL = 5;
    public static int TIER4_BLUEPRINT_SELL = 25;
    public static int TIER5_BLUEPRINT_SELL = 400;

    //used to be 1000 silver
    public static int TIER3_BLUEPRINT_BUY = 50;
    public static int TIER4_BLUEPRINT_BUY = 250;
    public static int TIER5_BLUEPRINT_BUY = 4000;

    //scouting variable
    public static int MAX_SCOUTING_SLOT = 5; //base value of old data to current data beginning check.
    public static int SCOUT_ROLLMAX = 1000;

    //advance build variable
    public static float ADV_BUILD_TIME = 4f; //time is 4 hours
    public static int ADVBUILD_OIL_COST = 50;
    public static int ADVBUILD_METAL_COST = 750;
    public static int ADVBUILD_CURRENCY_COST = 1800;

    //advance build variable
    public static int AD_CD_Time = 5; //5 min
    public static int AD_TIME_DECREASE = 1; //1 hr

    //base store values (for when buildinglevel is zero)
    public static int MAX_OIL_WELL_STORAGE = 300;
    public static int MAX_METAL_WELL_STORAGE = 300;
    public static int MAX_CURRENCY_WELL_STORAGE = 1000;

    //gain per tick
    public static int OIL_GAIN_PER_TICK = 5;
    public static int METAL_GAIN_PER_TICK = 5;
    public static int CURRENCY_GAIN_PER_TICK = 5;

    //increment per build level
    public static int MAX_OIL_INCREASE = 1000;
    public static int MAX_METAL_INCREASE = 0;
    public static int MAX_CURRENCY_INCREASE = 4000;

    //max limit
    public static int MAX_BASE_OIL = 1000;
    public static int MAX_BASE_METAL = 0;
    public static int MAX_BASE_CURRENCY = 0;

    public static float AVG_MOVE_SPEED = 2.5f;

    //item upgrade
    public static int MAX_ATTRIBUTE_TYPE = 4; // 4 + Primary Attribute
    public static int ATTRIBUTE_PER_TIER = 5;
    public static int ITEM_UPGRADE_MAX = 15;

    //item attribute ratio
    public static float ATTRIBUTE_RNG = 0.083333336f;
    public static float ATTRIBUTE_ATKSPD = 0.8333333f;
    public static float ATTRIBUTE_ROT = 0.8333333f;
    public static float ATTRIBUTE_MOVESPD = 0.41666666f;

    public static float ATTRIBUTE_ARM = 1.25f;
    public static float ATTRIBUTE_ARMPER = 0.38333333f;
    public static float ATTRIBUTE_EVA = 0.33333334f;
    public static float ATTRIBUTE_PEN = 0.6666667f;

    public static float ATTRIBUTE_CRIT = 2.5f;
    public static float ATTRIBUTE_CRITRATE = 0.5f;
    public static float ATTRIBUTE_ACC = 0.5833333f;

    public static float ATTRIBUTE_HP = 16.6666666f;
    public static float ATTRIBUTE_DMG = 4.1666665f;

    /// <summary>
    /// Same order as the ATTRIBUTE_ ratio fields declared above, RNG through DMG.
    /// </summary>
    public static string[] ATTRIBUTE_ID_LIST = new string[]{
            "RNG", "ATKSPD", "ROT", "MOVESPD", "ARM", "ARMPER", "EVA", "PEN", "CRIT", "CRITRATE", "ACC", "HP", "DMG"
        };

    public static int PVELB_LEVELINCREMENT = 2;

    public static bool rangeDisplayActive = false; //for displaying range around each troop
    public static float rangeModifierVal = 0.65f;

    public static float resourceRegenTime = 4f;

    public static float unitWidthOffset = 3f;

    public static bool damageTakenDisplay = true;

    //state of a scouting slot (UserData.ScoutSaveData.state)
    public enum ScoutingState { NONE, AVAILABLE, CONFIRMED, DEPLOYED, RETURNING, RETURNED, INJURED, DIED = INJURED }

    //kind of a scouting journal event (ScoutingEventHandler.ScoutingEvent.eventType)
    public enum ScoutingEventType { OIL, METAL, CURRENCY, CORE, ITEM, HURT, PERMAHURT, DEADLY }
}
