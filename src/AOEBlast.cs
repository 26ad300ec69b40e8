/*
 * Spawns a scaled area blast that damages units of one owner type once each when they touch it,
 * then destroys itself when its duration runs out. A spawner calls initialize_blast to set the
 * damage, target side and size. OnCollisionEnter then handles each new collider, and Update counts
 * down the lifetime. Subclasses override these three methods and share blastChecker and
 * targetUnitType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using System.Linq;

//AOE Blast Particle Effect
public class AOEBlast : MonoBehaviour {
    public float duration;
    [HideInInspector]
    public List<GameObject> blastChecker = new List<GameObject>();
    private bool damageApplied;
    private int damageVal;
    public int targetUnitType;
    public float damageValMultiplier = 1f;
    private BaseWarhead.ProjectileData? projectileData = null;
    public GameObject particleEffect;

    public virtual void initialize_blast(float radius, int damageValIn, int unitTypeIn)
    {
        damageApplied = false;
        // Truncates after scaling, e.g. 33 with a multiplier of 0.5 gives 16.
        damageVal = (int)(damageValIn * damageValMultiplier);
        // Zero means no inspector value was set, so the caller's type is used; a nonzero prefab
        // value wins.
        if (targetUnitType == 0) targetUnitType = unitTypeIn;
        // Multiplies the current scale rather than setting it, so a second call would compound.
        transform.localScale = transform.localScale * radius;
        //Play particle effect at the blast position
        if (particleEffect != null)
        {
            GameObject emitterObj = Instantiate(particleEffect, this.transform.position, Quaternion.identity);
            emitterObj.transform.localScale = this.transform.localScale;
        }
    }

    public virtual void OnCollisionEnter(Collision myCollision)
    {
        foreach (ContactPoint contact in myCollision.contacts)
        { 
            //Check whether unit has collided before and check whether this unit is on the target side
            if (!blastChecker.Contains(contact.otherCollider.gameObject)) {
                blastChecker.Add(contact.otherCollider.gameObject);
                CharacterBaseBehavior unitHit = contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();
                // Damage needs both a matching owner and a DamageCalculator; otherwise the object
                // stays recorded and is ignored.
                if (unitHit != null && unitHit.playerOwner == targetUnitType) {
                    DamageCalculator hitTank = unitHit.GetComponent<DamageCalculator>();
                    if (hitTank != null)
                    {
                        if (projectileData == null) hitTank.apply_damage(damageVal);
                        else hitTank.apply_damage(projectileData);                       
                    }
                }
            }
        }
    }

    public virtual void Update()
    {
        // Stops every coroutine on this component each frame, including those started by
        // subclasses that call base.Update.
        StopAllCoroutines();

        transform.Translate(0.001f * Mathf.Sin(Time.time) * Vector3.down * Time.deltaTime);
        duration -= Time.deltaTime;
        if (duration <= 0f)
        {
            Destroy(gameObject);
        }
    }
}
