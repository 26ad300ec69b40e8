/*
 * Builds a timed movement modifier bundle labelled from the sibling TimeBasedAbility and passes it
 * to an AOEBuffAbilityEffect on the same object if present, otherwise to the character's stat
 * tracker. Move speed is scaled by a multiplier and turn speed is changed by a flat amount. Both
 * modifiers are always added.
 */
using UnityEngine;
using System.Collections.Generic;
public class AbilityEffectMobilityBuff : BaseAbilityEffect 
{
    public float speedBuff = 0;
    private float speedBuffMod = 0;

    public float turnSpeedBuff = 0;
    private float turnSpeedMod = 0;

    public override void initialize_effect()
    {
        TimeBasedAbility timeBasedAbility = GetComponent<TimeBasedAbility>();
        PassiveAbility.StatModData statData = new PassiveAbility.StatModData();

        statData.abilityID = timeBasedAbility.abilityID;
        statData.abilityDuration = timeBasedAbility.abilityDuration;
        statData.stackCount = timeBasedAbility.maxStackCount;
        statData.spriteRef = timeBasedAbility.buffIconDisplay;
        statData.statList = new System.Collections.Generic.List<PassiveAbility.StatModifier>();
        
        float prevMovementSpeed;
        prevMovementSpeed = character.combatData.moveSpeed;
        // speedBuff multiplies the current move speed and only the difference is stored: moveSpeed
        // 5 with speedBuff 1.5 gives +2.5.
        float speedBuffModVal = (prevMovementSpeed * speedBuff) - prevMovementSpeed;

        statData.statList.Add(new PassiveAbility.StatModifier() {
            floatStatVal = speedBuffModVal,
            statIdentifier = PassiveAbility.StatIdentifier.MOVESPEED
        });


        float prevTurnSpeed = character.combatData.turnSpeed;
        // Turn speed is changed in place, clamped at zero and then restored, so only the clamped
        // difference reaches the tracker: turnSpeed 90 with turnSpeedBuff -120 clamps to 0, a
        // modifier of -90.
        character.combatData.turnSpeed += turnSpeedBuff;

        if(character.combatData.turnSpeed < 0)
        {
            character.combatData.turnSpeed = 0;
        }

        turnSpeedMod = character.combatData.turnSpeed - prevTurnSpeed;
        character.combatData.turnSpeed = prevTurnSpeed;

        statData.statList.Add(new PassiveAbility.StatModifier() {
            floatStatVal = turnSpeedMod,
            statIdentifier = PassiveAbility.StatIdentifier.TURNSPEED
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
