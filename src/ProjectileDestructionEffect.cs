using UnityEngine;
using System.Collections.Generic;

public class ProjectileDestructionEffect : BaseProjectileEffect 
{
	public enum DestructionType
	{
		ON_HIT_ENEMY, //only destroyed when enemy hits the projectile
		ON_HIT_TARGET, //destroyed once the projectile hits the target
		OWNER_DESTROYED, //if owner of this projectile(a tower) is destroyed, this projectile is destroyed
		TIME_BASED
	}

	public DestructionType destroyMethod;
	public GameObject destructionEffect; //only momentary effect plays, if true projectile disappear
	[HideInInspector]
	public float duration;

    public override void hit_effect(List<CharacterBaseBehavior> potentialTargets)
    {
        // The projectile is removed on touching any character whose side differs from the owner's.
        if (destroyMethod == DestructionType.ON_HIT_ENEMY)
        {
            bool enemyInContact = false;
            for(int i = 0; i < potentialTargets.Count; i++)
            {
                if (potentialTargets[i].playerOwner != owner.HitData.ownerRef)
                {
                    enemyInContact = true;
                }
            }

            if (enemyInContact)
            {
                owner.mark_for_delete();
            }
        }
    }

    public override void run_time_constraints()
	{
		// duration counts down per frame. When it reaches 0 or below, deletion is requested, so a
		// duration of 0 removes the warhead on its first update.
		if (destroyMethod == DestructionType.TIME_BASED && duration <= 0f)
		{
			owner.mark_for_delete();
		}
		else if (destroyMethod == DestructionType.TIME_BASED && duration > 0f)
		{
			duration -= Time.deltaTime;
		}

		if (destroyMethod == DestructionType.OWNER_DESTROYED)
		{
			// Unity's null check is also true for a destroyed owner. A tower's projectile is
			// removed when the tower is removed.
			if (owner.HitData.owner == null)
			{
				owner.mark_for_delete();
			}
		}
	}

	public override void initialize_projectile_effect (MultiEffectWarhead ownerWarhead)
	{
		base.initialize_projectile_effect(ownerWarhead);
	}
}
