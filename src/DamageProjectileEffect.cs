/*
 * Applies damage when its MultiEffectWarhead collides. Damage and armor penetration are derived
 * once from the owner's stats. Each contacted character on the target side is damaged at most once
 * per hit list. With penetration off, processing stops after the first target is hit. With
 * penetration on, run_time_constraints clears the hit list every damageInverval seconds, so the
 * same character can be damaged again.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageProjectileEffect : BaseProjectileEffect
{
	public int accuracyModifier;
	public float damageModifier;
	public float armorIgnoreModifier;

	public bool penetration;
	public float damageInverval = 1f;
	public GameObject missExplosion;
	public GameObject hitExplosion;

	private int damageDealt;
    private List<CharacterBaseBehavior> calculatedTarget = new List<CharacterBaseBehavior>();
	private UnitData.TankCombatData combatDataAcc;
	private float timeTracker;

	public override void initialize_projectile_effect(MultiEffectWarhead ownerScript)
	{
		base.initialize_projectile_effect(ownerScript);

		// The product is truncated to an integer, for example owner damage 25 with damageModifier
		// 1.5 gives 37.
		damageDealt = (int)(ownerScript.HitData.owner.combatData.damage * damageModifier);

		// The owner's armor penetration is truncated and added to the value set on the component,
		// so the field holds the sum afterwards.
		armorIgnoreModifier += (int)ownerScript.HitData.owner.combatData.armorPen;

        combatDataAcc = ownerScript.HitData.owner.combatData;
        timeTracker = 0f;
	}

    public override void hit_effect(List<CharacterBaseBehavior> potentialTargets)
    {
        bool targetHit = false;
        for (int i = 0; i < potentialTargets.Count; i++)
            {
            if (!calculatedTarget.Contains(potentialTargets[i]))
            {
                if(potentialTargets[i].playerOwner == owner.HitData.targetRef)
                {
                    calculatedTarget.Add(potentialTargets[i]);
                    targetHit = true;

                    //chance to miss missile not implemented
                    int missChance = Random.Range(0, 101);
                    // With acc fixed at 100 and a roll from 0 to 100 inclusive, only a roll of
                    // exactly 100 takes the miss branch.
                    int acc = 100;

                    if (missChance < acc)
                    {
                        potentialTargets[i].GetComponent<DamageCalculator>().apply_damage(damageDealt, armorIgnoreModifier);
                        if (hitExplosion != null)
                        {
                            Instantiate(hitExplosion, transform.position, Quaternion.identity);
                        }

                    }
                    else if (missExplosion != null)
                    {
                        Instantiate(missExplosion, transform.position, Quaternion.identity);
                    }
                }
            }
            // Setting i to Count ends the loop once a target has been hit while penetration is
            // off.
            if (!penetration && targetHit)
            {
                i = potentialTargets.Count;
            }
        }
    }

    public override void run_time_constraints()
    {
        if (penetration)
        {
            // The timer starts at 0, so the first call clears the list and starts the interval.
            // After that, each time the timer runs out the list is replaced, forgetting every
            // character already hit.
            if (timeTracker <= 0f)
            {
                timeTracker = damageInverval;
                calculatedTarget = new List<CharacterBaseBehavior>();
            }
            else
            {
                timeTracker -= Time.deltaTime;
            }

            
        }
    }
}
