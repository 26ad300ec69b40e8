/*
 * A warhead that hands its behaviour to every BaseProjectileEffect component on the same object.
 * Each initialize overload runs the base initialization, sets a ten-second lifetime, collects the
 * effect components and passes this warhead to each of them. Afterwards Update calls each effect's
 * run_time_constraints every frame. A collision passes the contacted characters to each effect's
 * hit_effect. Effects ask for removal through mark_for_delete, which takes effect at the end of
 * the collision handler or on the next Update.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ProjectileDestructionEffect))]
public class MultiEffectWarhead : BaseWarhead
{
    private bool markForDestroy;
    private List<BaseProjectileEffect> projectileEffectList;
    private float maxTimeDuration;
 
    public void mark_for_delete()
    {
        markForDestroy = true;
    }

    public override void initialize_projectile(CharacterBaseBehavior targetIn, CharacterBaseBehavior owner, float damageModifier)
    {
        // This sets the lifetime limit, for example a projectile launched at 12.0 s is destroyed
        // by Update after 22.0 s.
        maxTimeDuration = Time.time + 10f;

        base.initialize_projectile(targetIn, owner, damageModifier);
        // The effect list is built only in the initialize overloads, so Update and
        // OnCollisionEnter need one of them to have run first.
        projectileEffectList = new List<BaseProjectileEffect>(GetComponents<BaseProjectileEffect>());

        for (int i = 0; i < projectileEffectList.Count; i++)
        {
            projectileEffectList[i].initialize_projectile_effect(this);
 
        }
     
    }

    public override void initialize_projectile(Vector3 targetIn, CharacterBaseBehavior owner, float damageModifier)
    {
        maxTimeDuration = Time.time + 10f;

        base.initialize_projectile(targetIn,owner, damageModifier);
        projectileEffectList = new List<BaseProjectileEffect>(GetComponents<BaseProjectileEffect>());

        for (int i = 0; i < projectileEffectList.Count; i++)
        {
            projectileEffectList[i].initialize_projectile_effect(this);
      
        }
    }

    public override void initialize_projectile(int potentialTargetRef, CharacterBaseBehavior owner, float damageModifier)
    {
        // Here the base call runs before the lifetime is set. The order does not change the
        // result.
        base.initialize_projectile(potentialTargetRef, owner, damageModifier);

        maxTimeDuration = Time.time + 10f;

        projectileEffectList = new List<BaseProjectileEffect>(GetComponents<BaseProjectileEffect>());
        for (int i = 0; i < projectileEffectList.Count; i++)
        {
            projectileEffectList[i].initialize_projectile_effect(this);
        }
    }

    public override void OnCollisionEnter(Collision curCollision)
    {
        List<CharacterBaseBehavior> potentialTargetsNearby = new List<CharacterBaseBehavior>();

        for (int i = 0; i < curCollision.contacts.Length; i++)
        {

            CharacterBaseBehavior tempChar = curCollision.contacts[i].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

            // Several contact points can belong to one character, so each character is added only
            // once.
            if (tempChar != null && !potentialTargetsNearby.Contains(tempChar))
            {
                potentialTargetsNearby.Add( tempChar );
            }

        }

        //all projectile effect must be based off the key component, ProjectileDestructionEffect
        for (int i = 0; i < projectileEffectList.Count; i++)
        {
            projectileEffectList[i].hit_effect(potentialTargetsNearby);

        }

        // Effects raise the flag inside hit_effect, so the check comes after all of them have run.
        if (markForDestroy)
        {
            Destroy(gameObject);

        }
	}

    private void Update()
    {
        // Unity's Destroy takes effect at the end of the frame, so the effects below still get
        // this frame's run_time_constraints call.
        if (markForDestroy)
        {
            Destroy(gameObject);
        }

        if (Time.time > maxTimeDuration)
        {
            Destroy(gameObject);
        }

        for (int i = 0; i < projectileEffectList.Count; i++)
        {
            projectileEffectList[i].run_time_constraints();

        }
    }
}
