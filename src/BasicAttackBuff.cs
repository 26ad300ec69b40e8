/*
 * Timed self-buff that raises damage by a percentage and swaps the attack node's projectile until
 * duration elapses, then undoes both and starts the cooldown. The power-up effect is created once
 * at install as a hidden child of the character and is toggled on and off.
 */
using UnityEngine;

public class BasicAttackBuff : BaseAbility {

    public float attackModifier;

    //this is to determine how long 
    public float duration;

    public GameObject specialProjectile;

    public GameObject powerUpEffect;

    private GameObject prevProjectile;

    private float abilityDurationTracker;

    private int damageModVal;

    public override void install_ability(CharacterBaseBehavior baseCharIn)
    {
        base.install_ability(baseCharIn);

        powerUpEffect = Instantiate(powerUpEffect, baseChar.transform.position, powerUpEffect.transform.rotation);
        powerUpEffect.transform.parent = baseChar.transform;
        powerUpEffect.SetActive(false);
    }

    public override void initialize_ability()
    {
        base.initialize_ability();
        
        int prevDamage = baseChar.combatData.damage;
        // attackModifier is a percentage of the current damage, truncated to int: damage 30 with
        // attackModifier 150 gives 45, a delta of 15.
        baseChar.combatData.damage = (int)(baseChar.combatData.damage * attackModifier / 100);
        damageModVal = baseChar.combatData.damage - prevDamage;

        prevProjectile = baseChar.attackNode.projectile;
        baseChar.attackNode.projectile = specialProjectile;

        abilityDurationTracker = Time.time + duration;

        powerUpEffect.SetActive(true);
    }

    public override bool run_ability()
    {
        if(abilityDurationTracker < Time.time)
        {
            return true;
        }
        return false;
    }

    public override void deactivate_ability()
    {
        // Subtracting the delta rather than restoring a saved value keeps any other damage changes
        // made while the buff ran.
        baseChar.combatData.damage -= damageModVal;
        baseChar.attackNode.projectile = prevProjectile;

        powerUpEffect.SetActive(false);

        timeTracker = Time.time + abilityCD;
    }
}
