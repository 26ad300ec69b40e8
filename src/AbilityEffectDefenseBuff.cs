/*
 * Builds a timed armor and evasion modifier bundle labelled from the sibling TimeBasedAbility's
 * ID, duration, stack count and icon. It hands the bundle to an AOEBuffAbilityEffect on the same
 * object if there is one, else to the character's stat tracker. Both modifiers are always added,
 * even when a buff is zero.
 */
using UnityEngine;

public class AbilityEffectDefenseBuff : BaseAbilityEffect {
    
    public float armorBuff = 0;

    public int evasionBuff = 0;

    public override void initialize_effect()
    {
        TimeBasedAbility timeBasedAbility = GetComponent<TimeBasedAbility>();
        PassiveAbility.StatModData statData = new PassiveAbility.StatModData();

        statData.abilityID = timeBasedAbility.abilityID;
        statData.abilityDuration = timeBasedAbility.abilityDuration;
        statData.stackCount = timeBasedAbility.maxStackCount;
        statData.spriteRef = timeBasedAbility.buffIconDisplay;
        statData.statList = new System.Collections.Generic.List<PassiveAbility.StatModifier>();

        float newArmor = character.combatData.armor + armorBuff;
        // A reduction that would push armor below zero is cut back so the result lands at exactly
        // zero: armor 5 with armorBuff -8 gives -3, and -8 - (-3) = -5. With armor 10 and
        // armorBuff -4 the sum stays positive, so the modifier stays -4.
        if(newArmor < 0)
        {
            newArmor = armorBuff - newArmor;
        }
        else
        {
            newArmor = armorBuff;
        }

        Debug.Log("Stat buff activated!");

        statData.statList.Add(new PassiveAbility.StatModifier()
        {
            floatStatVal = newArmor,
            statIdentifier = PassiveAbility.StatIdentifier.ARMOR
        });

        statData.statList.Add(new PassiveAbility.StatModifier()
        {
            int32StatVal = evasionBuff,
            statIdentifier = PassiveAbility.StatIdentifier.EVASION
        });

        AOEBuffAbilityEffect aoeBuffScript = GetComponent<AOEBuffAbilityEffect>();
        if (aoeBuffScript == null)
        {
            character.statModifiedTracker.add_modifier(statData);
        }
        else
        {
            aoeBuffScript.add_new_modifier(statData);
        }
    }

    public override void deactivate_effect()
    {
    }
}
