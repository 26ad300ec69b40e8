/*
 * Damages every unit of the target owner type that the blast touches, once each, and attaches a
 * timed stun effect to each of those units that has no BaseGeneral component. Start falls back to
 * a radius of 10 and a damage of 1 only when initialize_blast has not already run. The initialized
 * flag keeps that fallback from overwriting or rescaling a blast its creator set up.
 */
using UnityEngine;
using UnityEngine.UI;

//This script damages units of the target type in range and applies a stun effect to those that are not generals
public class AOEStun : AOEBlast
{
    //Sets whether it is initialized or not
    private bool initialized;

    //How much damage the AOE does
    private int damage;

    public float stunDuration;

    public GameObject stunEffect;

    // Use this for initialization
    void Start()
    {
        if (!initialized)
            initialize_blast(10, 1, targetUnitType);
    }

    /// <summary>
    /// Radius multiplies the prefab's current scale, so a prefab at scale 1 given radius 5 becomes
    /// scale 5 on each axis.
    /// </summary>
    public override void initialize_blast(float radius, int damageValIn, int unitTypeIn)
    {
        initialized = true;

        // The scaled damage is truncated toward zero: 7 with a multiplier of 1.5 gives 10.
        damage = (int)(damageValIn * damageValMultiplier);

        targetUnitType = unitTypeIn;

        this.transform.localScale = this.transform.localScale * (radius);
    }

    public override void OnCollisionEnter(Collision myCollision)
    {
        for (int contactPoint = 0; contactPoint < myCollision.contacts.Length; contactPoint++)
        {
            // blastChecker remembers every object already handled, so a unit with several contact
            // points, or one that collides again, is hit only once.
            if (!blastChecker.Contains(myCollision.contacts[contactPoint].otherCollider.gameObject))
            {
                blastChecker.Add(myCollision.contacts[contactPoint].otherCollider.gameObject);
                CharacterBaseBehavior target = myCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

                if (target != null)
                {
                    if (target.playerOwner == targetUnitType)
                    {
                        DamageCalculator dmgcalc = target.GetComponent<DamageCalculator>();
                        if (dmgcalc != null)
                            dmgcalc.apply_damage(damage);

                        // Generals still take the damage above but get no stun.
                        if (target.GetComponent<BaseGeneral>() == null)
                        {
                            GameObject aEObj = Instantiate(stunEffect, target.gameObject.transform.position, Quaternion.identity);
                            aEObj.transform.SetParent(target.gameObject.transform);
                            aEObj.GetComponent<StunEffect>().install_effect(target);
                            // The duration is assigned before initialize_effect runs, so the
                            // effect starts with this blast's stunDuration.
                            aEObj.GetComponent<StunEffect>().duration = stunDuration;
                            aEObj.GetComponent<StunEffect>().initialize_effect();
                            
                        }
                    }
                }
            }
        }
    }

}
