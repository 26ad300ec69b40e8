using System.Collections.Generic;
using UnityEngine;

public class UnitData : MonoBehaviour
{
    //data storage for Unit property, and also object data storage

    public struct TankCombatData{
        public int hp;
        public int maxHp;
        public int armor;
        public float armorAddPer;
        public int damage;
        public float armorPen;
        public float critRate;
        public float critHit;
        public TankTypes tankType;
        public float reloadTime;
        public float evasion;
        public float accuracy;
        public float initMoveSpeed; //newly added
        public float moveSpeed;
        public float moveAnimationSpdMod;
        public float turnSpeed; //newly added
        public float range;
        public float blastRadius;
        public float targetingDegree;
    }

    [System.Serializable]
    public struct AttackInfo{
        public string attackID;
        public float attackRatio;
        public float maxRange;
        public float minRange;
        public float reloadSpd;
    }

    [System.Serializable]
    public struct TankData{
        public string unitName; //the ID of the unit
        public string normalName; //custom name
        public int rarity; //A must-have option
        public int level; //test option only

        public int tankCost;

        public string spriteDataName;
        public string tankFaceSpriteName; //for diary and character dialogue display
        public string tankCardSpriteName; //list selection display.

        public string tankPortraitSpriteName;

        public BaseUnitStat unitScalingStat;
        public TankTypes tankType; //will be used for display, and effect on combat.

        [Tooltip("Recognizes units beyond attack range")]
        public float searchRadius; //Recognition / targeting radius //how far you can see
        [Tooltip("Number of shots fired per second")]
        public float attackSpd; //this will be converted into seconds and actually used in combat

        [Tooltip("The distance that the unit can attack")]
        public float range; //the distance that a tank can shoot. Ex: AT gun = 30
        public float minRange; //for artilleries, support units for direct-fire battle

        [Tooltip("Determines chance that a unit can dodge. \n Hit rate determined by accuracy - evasion")]
        public float evasion; //amount that determines how frequent the unit dodges the bullet before getting dmg
        [Tooltip("Determines chance that a unit can hit. \n Hit rate determined by accuracy - evasion")]
        public int accuracy; //amount that determines how accurate the unit is towards hitting the target
        
        [Tooltip("Speed in Unity units per second")]
        public float moveSpeed; //this will be converted into speed and actually used in combat
        [Tooltip("Determines the speed of the moveloop animation. \n 1 is normal, 2 is twice the speed")]
        public float moveAnimationSpeedMod;

        [Tooltip("How fast a unit can turn in degrees per second")]
        public float turnSpeed;

        [Tooltip("Amount of armor that a unit can ignore. \n E.damage = damage * ( 1 - (defense(%) - armor pen)")]
        public float armorPen;
        [Tooltip("Chance of hitting a crit damage. 10 = 10%")]
        public float critRate;
        [Tooltip("Damage multiplier. 10 = 110% damage from base damage")]
        public float critHit;
        public float blastRadius; //AoE attack radius
        public float aoeDamageModifier; //reduces AoE attack damage from enemies further away from center of impact
        [Tooltip("+- degrees away from (0,0,1) vector")]
        public float attackDegree;

        public int repairCostCredit;
        public int repairCostMetal;
        public TextAsset dialogueData;

        public List<string> unitObjectNameList; //3D model name for visual asset
        public BaseAbility abilityData; //status effect and effect animation
        public GameObject passiveAbility; //passive ability object containing 'baseAbility'

        public List<AttackInfo> variableAttackList; //attack data for multistage tank
    }

    public enum TankTypes {
        LIGHT_TANK, //LT, M3, 
        MEDIUM_TANK, //MT,
        HEAVY_TANK, //HT,
        TANK_DESTROYER, //TD, AT,
        ARTILLERY //Artillery,
    };

    GameObject[] unitSkinList;
    CharacterSpriteData charSpriteData;

    /// <summary>
    /// The cache is sized by unitObjectNameList and filled lazily. A skinRef past the end falls
    /// back to skin 0. skinRef must be non-negative, and the list needs at least one name.
    /// </summary>
    public GameObject get_unit_skin(int skinRef){

        // If unitObjectNameList is empty, the array stays at length 0 and is reallocated on every
        // call.
        if(unitSkinList == null || unitSkinList.Length == 0){
            unitSkinList = new GameObject[myData.unitObjectNameList.Count];
        }

        if(unitSkinList.Length > skinRef && unitSkinList[skinRef] == null){
            unitSkinList[skinRef] = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                myData.unitObjectNameList[skinRef]);
        }

        if(unitSkinList.Length <= skinRef){
            if(unitSkinList[0] == null){
                unitSkinList[0] = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                    myData.unitObjectNameList[0]);
            }
            return unitSkinList[0];
        }

        return unitSkinList[skinRef];
    }

    //ID must be unique

    public TankData myData;

    Sprite tankFaceSprite;
    /// <summary>
    /// Cached after the first successful load. A CharacterSpriteData object named by spriteDataName
    /// takes priority. tankFaceSpriteName is loaded only when that object cannot be loaded.
    /// </summary>
    public Sprite TankFaceSprite{
        get{
            if(tankFaceSprite == null) {
                if(charSpriteData == null){
                    GameObject dataObj = null;

                    if(!string.IsNullOrEmpty(myData.spriteDataName)){
                        dataObj = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                            myData.spriteDataName);
                    }

                    if(dataObj != null){
                        charSpriteData = dataObj.GetComponent<CharacterSpriteData>();
                    } else {
                        tankFaceSprite =  AssetBundleLoadManager.bundleManager.load_resource_sprite(name, "Assets/Prefabs/InGameObject/UnitData/" + name, myData.tankFaceSpriteName);
                    }
                }

                // charSpriteData is shared by the sprite getters, so whichever getter loads it
                // first saves the others a bundle load.
                if(charSpriteData != null){
                    tankFaceSprite = charSpriteData.smallImage;
                }
            }
            return tankFaceSprite;
        }
    }

    Sprite tankCardSprite;
    public Sprite TankCardSprite{
        get{
            if(tankCardSprite == null) {
                if(charSpriteData == null){
                    GameObject dataObj = null;

                    if(!string.IsNullOrEmpty(myData.spriteDataName)){
                        dataObj = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                            myData.spriteDataName);
                    }

                    if(dataObj != null){
                        charSpriteData = dataObj.GetComponent<CharacterSpriteData>();
                        // The object loaded by spriteDataName must carry CharacterSpriteData.
                        // Otherwise GetComponent returns null and this line throws.
                        tankCardSprite = charSpriteData.medImage;
                    } else {
                        tankCardSprite = AssetBundleLoadManager.bundleManager.load_resource_sprite(name, "Assets/Prefabs/InGameObject/UnitData/" + name, myData.tankCardSpriteName);
                    }
                } 
                
                if(charSpriteData != null){
                    tankCardSprite = charSpriteData.medImage;
                }
            }
            return tankCardSprite;
        }
    }

    Sprite tankPortraitXL;
    public Sprite TankPortraitXL{
        get{
            if(tankPortraitXL == null) {
                if(charSpriteData == null){
                    GameObject dataObj = null;

                    if(!string.IsNullOrEmpty(myData.spriteDataName)){
                        dataObj = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                            myData.spriteDataName);
                    }

                    if(dataObj != null){
                        charSpriteData = dataObj.GetComponent<CharacterSpriteData>();
                        tankPortraitXL = charSpriteData.largeImage;
                    } else {
                        tankPortraitXL = AssetBundleLoadManager.bundleManager.load_resource_sprite(name, "Assets/Prefabs/InGameObject/UnitData/" + name, myData.tankPortraitSpriteName);
                    }
                } 
                
                if(charSpriteData != null){
                    tankPortraitXL = charSpriteData.largeImage;
                }
            }
            return tankPortraitXL;
        }
    }

    Sprite tankArmyPortrait;
    /// <summary>
    /// This getter has no cache check and reloads on every access. When nothing loads, it returns
    /// the last sprite it got. It has no fallback sprite name.
    /// </summary>
    public Sprite TankArmySprite{
        get{
            GameObject dataObj = null;

            if(!string.IsNullOrEmpty(myData.spriteDataName)){
                dataObj = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(name, "Assets/Prefabs/InGameObject/UnitData/" + name, 
                    myData.spriteDataName);
            }

            if(dataObj != null){
                charSpriteData = dataObj.GetComponent<CharacterSpriteData>();
                tankArmyPortrait = charSpriteData.armyImage;
            }
            
            return tankArmyPortrait;
        }
    }

    public void load_face_sprite_data(){ 
    }

    /// <summary>
    /// A non-null sprite set here is returned by TankFaceSprite without any bundle load.
    /// </summary>
    public void set_face_sprite_data(Sprite inputFaceSprite){
        tankFaceSprite = inputFaceSprite;
    }

    //returns specific unit's combat data to respective parties. 
    //level dictates the scaling of the unit's hp, armor and damage.
    public static TankCombatData get_unit_combat_data(UnitData unitData, int level){

        TankCombatData returnData = new TankCombatData{
            armorAddPer = 0, //Note: armor add percentage, works when resolving battle.

            reloadTime = 1/unitData.myData.attackSpd, //temp stat for now. will be changed by ability / outside factors

            armorPen = unitData.myData.armorPen,
            critHit = unitData.myData.critHit,
            critRate = unitData.myData.critRate,
            evasion = unitData.myData.evasion,
            accuracy = unitData.myData.accuracy,

            moveSpeed = unitData.myData.moveSpeed, //temp stat for now. will be changed by ability / outside factors
            initMoveSpeed = unitData.myData.moveSpeed,
            moveAnimationSpdMod = unitData.myData.moveAnimationSpeedMod, 
            turnSpeed = unitData.myData.turnSpeed,

            range = unitData.myData.range, //temp stat for now. will be changed by ability / outside factors
            blastRadius = unitData.myData.blastRadius,
            targetingDegree = unitData.myData.attackDegree
        };

        // Up to level 50, the stat table is used directly.
        if(level <= 50){
            var mBaseStat = unitData.myData.unitScalingStat.get_scale_stat(level);

            returnData.hp = mBaseStat.hp;
            returnData.maxHp = mBaseStat.hp;
            returnData.armor = mBaseStat.armor;
            returnData.damage = mBaseStat.damage;

        } else { //over level 50.
            var mBaseStat = unitData.myData.unitScalingStat.get_scale_stat(50);
            var pBaseStat = unitData.myData.unitScalingStat.get_scale_stat(49);

            // Above 50, the 49-to-50 step is added once per squared bonus level. With hp 950 at
            // level 49 and 1000 at level 50, level 53 gives 1000 + 50 * 9 = 1450. Armor starts
            // from the level-49 value: armor 100 at level 49 and 104 at level 50 give 100 + 4 * 4
            // = 116 at level 52.
            int pBonusScale = level - 50;

            returnData.hp = mBaseStat.hp + (mBaseStat.hp - pBaseStat.hp) * pBonusScale*pBonusScale;
            returnData.maxHp = returnData.hp;
            returnData.armor = pBaseStat.armor + (mBaseStat.armor - pBaseStat.armor) * pBonusScale*pBonusScale;
            returnData.damage = mBaseStat.damage + (mBaseStat.damage - pBaseStat.damage) * pBonusScale*pBonusScale;
        }

        return returnData; 
    }

    static float tank_armor_convert(int flatArmor){
        // Maps flat armor to a percentage that rises toward 100. Armor 0 gives about 0.4, and
        // armor 263 gives about 50.2. Flat armor of -262.6 makes the denominator zero.
        return -25900f/ ( (float) flatArmor/1.01f + 260f) + 100;
    }

    public static float get_effective_armor(TankCombatData combatData){ //use this for stat display panel
        // armorAddPer is added as percentage points on top of the converted value.
        return tank_armor_convert(combatData.armor) + combatData.armorAddPer;
    }
    
    /// <summary>
    /// returns Offensive, Defensive, and Overall stats. Used for troop info display panel
    /// </summary>
    /// <param name="tankData"></param>
    /// <returns>int[3]</returns>
    public static int[] calculate_benchmark_stats(UserData.TankSaveData tankData){
        
        UnitData unitData = UnitDictionary.unitDictionaryRef.get_unit_data(tankData.tankID);

        TankCombatData combatData = UnitData.get_unit_combat_data(unitData, tankData.level);
        
        for(int i = 0; i < tankData.items.Length; i++){

            // Items whose itemID is "000000" add no stats.
            if(tankData.items[i].itemID != "000000"){
                Item.calculate_item_stat(ref combatData, tankData.items[i]);
            }
        }

        var benchmarks = new int[3];

        // The defensive score is hp scaled up by armor percent and evasion percent.
        benchmarks[0] = (int) (1f * combatData.hp * (1 + get_effective_armor(combatData)/100f) * (1 + combatData.evasion/100f));

        float accuracy = Mathf.Clamp(combatData.accuracy/100f, 0f, 1f);

        // The offensive score is shots per second times expected damage per shot, times accuracy
        // clamped to 0..1. Damage 100, crit rate 10, crit hit 50, reload 0.5 and accuracy 90 give
        // 2 * (90 + 15) * 0.9 = 189.
        benchmarks[1] = (int) (1f / combatData.reloadTime * (combatData.damage * (1 - combatData.critRate/100f) + 
            combatData.damage * (1 + combatData.critHit/100f) * combatData.critRate/100f) * accuracy);

        // The overall score blends offense with 2% of defense, then adds rarity cubed. Offense
        // 189, defense 5000 and rarity 3 give (189 + 100) * 0.3 + 27 = 113.7, truncated to 113.
        benchmarks[2] = (int) ( (benchmarks[1] + benchmarks[0] * 0.02f ) * 0.3f 
            + Mathf.Pow((float) unitData.myData.rarity, 3f) );

        return benchmarks;
    }
}
