/*
 * Deals a fixed damage every timeInterval seconds to units of the target owner type while they
 * stay within the blast radius. Collision entry adds each unit to healList once. A coroutine
 * started by initialize_blast drops entries that are destroyed or have moved beyond the scaled
 * collider radius. Update applies damage to the units that remain, and the inherited Update
 * handles the lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Class for damage over time on the units
public class AbilityDot : AOEBlast
{
    public float timeInterval;
    bool checkCollision;
    float timeIntervalTracker;
    public int unitLevel;
    int dmgValue;

    public List<CharacterBaseBehavior> healList = new List<CharacterBaseBehavior>();

    /// <summary>
    /// Replaces the base setup, so no particle is spawned and the base damage field is left unset;
    /// dmgValue becomes, e.g., 15 from 10 with a multiplier of 1.5.
    /// </summary>
    public override void initialize_blast(float radius, int dmgValIn, int unitTypeIn)
    {
        checkCollision = true;
        dmgValue = (int)(dmgValIn * damageValMultiplier);
        if (targetUnitType == 0) targetUnitType = unitTypeIn;
        timeIntervalTracker = timeInterval + Time.time;

        //scale is based on size. prefabs are 1 size
        transform.localScale = transform.localScale * radius;

        StartCoroutine(unit_distance_check());
    }

    public override void OnCollisionEnter(Collision myCollision)
    {
        foreach (ContactPoint contact in myCollision.contacts)
        {
            // There is no exit handler, so blastChecker is never cleared and a unit that walks out
            // and back in is not listed again.
            if (!blastChecker.Contains(contact.otherCollider.gameObject))
            {
                blastChecker.Add(contact.otherCollider.gameObject);
                CharacterBaseBehavior unitHit = contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

                if (unitHit != null && unitHit.playerOwner == targetUnitType)
                {
                    healList.Add(contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>());
                }
            }
        }
    }

    IEnumerator unit_distance_check()
    {
        while (true)
        {
            if (healList != null)
            {
                for (int i = 0; i < healList.Count; i++)
                {
                    // The limit is the collider radius times the x scale, e.g. a radius of 0.5 at
                    // scale 4 gives 2 world units.
                    if (healList[i] == null || GameData.get_actual_dis(this.gameObject, healList[i].gameObject) > (this.gameObject.GetComponent<SphereCollider>().radius * this.transform.localScale.x))
                    {
                        healList.RemoveAt(i);
                        i--;
                    }
                    // Yields after every entry, so one unit is checked per frame.
                    yield return null;
                }
            }
            yield return null;
        }
    }

    public void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void Update()
    {
        base.Update();

        if (Time.time > timeIntervalTracker)
        {
            for (int i = 0; i < healList.Count; ++i)
            {
                if (healList[i] == null)
                {
                    healList.RemoveAt(i--);
                }
                else
                {
                    DamageCalculator dmgApplier = healList[i].gameObject.GetComponent<DamageCalculator>();
                    if (dmgApplier != null)
                    {
                        dmgApplier.apply_damage(dmgValue);
                    }
                }
            }
            timeIntervalTracker = Time.time + timeInterval;
        }
    }
}
