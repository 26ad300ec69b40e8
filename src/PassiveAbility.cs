/*
 * Describes a passive ability and its stat modifiers; get_stat_mod_data packs these into a
 * StatModData.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveAbility : MonoBehaviour {

    /// <summary>
    /// Values follow declaration order, so inserting a member before the end shifts the stored
    /// value of every later member in serialized data.
    /// </summary>
    public enum StatIdentifier
    {
        HP,
        DAMAGE,
        ARMOR,
        ACCURACY,
        FIREDELAY,
        CRITRATE,
        CRITHIT,
        ARMORPEN,
        RANGE,
        EVASION,
        TURNSPEED,
        MOVESPEED,
        NONE
        
    }

    [System.Serializable]
    
    public struct StatModifier
    {
        public StatIdentifier statIdentifier;
        public int int32StatVal;
        public float floatStatVal;
    }
    public struct StatModData
    {
        public string abilityName;
        public string abilityID;
        public Sprite spriteRef;
        public float abilityDuration;
        public int stackCount;
        public GameObject modifierParticle;
        public List<StatModifier> statList;
    }
    public string abilityName;
    public string abilityID;
    public int abilityTier;
    public Sprite abilitySprite;
    [TextArea]
    public string abilityDescription;
    public float abilityDuration;
    public int maxStackCount;

    // Load in modifiers
    public List<StatModifier> statVal;

    public StatModData get_stat_mod_data()
    {
        // abilityName and modifierParticle are left unset and stackCount takes maxStackCount.
        // statList is the same List object as statVal, so edits through either show in both.
        return new StatModData()
        {
            spriteRef = this.abilitySprite,
            abilityID = this.abilityID,
            abilityDuration = this.abilityDuration,
            stackCount = maxStackCount,
            statList = statVal,
        };
    }
    
}
