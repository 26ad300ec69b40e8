/*
 * Builds one bundle of stat modifiers for a timed buff and registers it. The bundle goes to an
 * AOEBuffAbilityEffect on the same GameObject when there is one, and otherwise to the buffed
 * character's stat tracker. The sibling TimeBasedAbility supplies the bundle's ID, duration, stack
 * count (its maxStackCount) and icon, so it must be present. Each nonzero buff field adds one
 * modifier. Damage, fire delay and range become deltas from the character's current combatData,
 * while accuracy, penetration and crit values pass through as set.
 */
using UnityEngine;

public class AbilityEffectAttackBuff : BaseAbilityEffect 
{
    public bool autoAttackReset = false;

    //stat modifications
    public float attackBuff = 0;
    private int attackModVal = 0;

    public float attackSpeedBuff = 0;
    private float attackSpeedModVal = 0;

    public int accuracyBuff = 0;

    public float rangeBuff = 0;
    private float rangeMod = 0;

    public int penetrationBuff = 0;

    public float critChance = 0;
    public float critDamage = 0;

    public override void initialize_effect()
    {
        TimeBasedAbility timeBasedAbility = GetComponent<TimeBasedAbility>();
        PassiveAbility.StatModData statData = new PassiveAbility.StatModData();

        statData.abilityID = timeBasedAbility.abilityID;
        statData.abilityDuration = timeBasedAbility.abilityDuration;
        statData.stackCount = timeBasedAbility.maxStackCount;
        statData.spriteRef = timeBasedAbility.buffIconDisplay;
        statData.statList = new System.Collections.Generic.List<PassiveAbility.StatModifier>();

        if(attackBuff != 0)
        {
            int prevAttackVal;
            prevAttackVal = character.combatData.damage;
            // Damage is written temporarily so the stored delta matches the truncating int cast,
            // then restored; the tracker gets only the difference. attackBuff is a percentage of
            // current damage: damage 40 with attackBuff 150 gives 40 * 150 / 100 = 60, a modifier
            // of +20, while attackBuff 50 would give -20.
            character.combatData.damage = (int)(character.combatData.damage * attackBuff / 100.0f);
            attackModVal = character.combatData.damage - prevAttackVal;
            character.combatData.damage = prevAttackVal;

            statData.statList.Add(new PassiveAbility.StatModifier() {
                int32StatVal = attackModVal,
                statIdentifier = PassiveAbility.StatIdentifier.DAMAGE
            });
        }

        if (attackSpeedBuff != 0)
        {            
            // attackSpeedBuff divides the reload time, and the FIREDELAY modifier is the change in
            // delay: reloadTime 2 with attackSpeedBuff 2 gives 1, a modifier of -1.
            float buffedReloadTime = character.combatData.reloadTime * (1.0f / attackSpeedBuff);
            attackSpeedModVal = buffedReloadTime - character.combatData.reloadTime;

            statData.statList.Add(new PassiveAbility.StatModifier() {
                floatStatVal = attackSpeedModVal,
                statIdentifier = PassiveAbility.StatIdentifier.FIREDELAY
            });
        }

        if (accuracyBuff != 0)
        {
            statData.statList.Add(new PassiveAbility.StatModifier()
            {
                int32StatVal = accuracyBuff,
                statIdentifier = PassiveAbility.StatIdentifier.ACCURACY
            });
        }

        if(rangeBuff != 0)
        {
            float preModRange = character.combatData.range;
            // rangeBuff is a multiplier on current range and only the difference is stored: range
            // 10 with rangeBuff 1.2 gives +2.
            rangeMod = ((preModRange * rangeBuff) - preModRange);

            Debug.Log(rangeMod);

            statData.statList.Add(new PassiveAbility.StatModifier()
            {
                floatStatVal = rangeMod,
                statIdentifier = PassiveAbility.StatIdentifier.RANGE
            });
        }

        if (penetrationBuff != 0)
        {
            // The integer penetration value is carried in the float slot of its modifier.
            statData.statList.Add(new PassiveAbility.StatModifier()
            {
                floatStatVal = penetrationBuff,
                statIdentifier = PassiveAbility.StatIdentifier.ARMORPEN
            });
        }

        if (critChance != 0)
        {
            statData.statList.Add(new PassiveAbility.StatModifier()
            {
                floatStatVal = critChance,
                statIdentifier = PassiveAbility.StatIdentifier.CRITRATE
            });
        }

        if (critDamage != 0)
        {
            statData.statList.Add(new PassiveAbility.StatModifier()
            {
                floatStatVal = critDamage,
                statIdentifier = PassiveAbility.StatIdentifier.CRITHIT
            });
        }

        // When set, the attack node's reload restarts at once, separately from the stat bundle.
        if(autoAttackReset)
        {
            character.attackNode.reload_reset();
        }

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
