/*
 * Base hooks for effect components on a MultiEffectWarhead: initialization stores that warhead,
 * and the per-frame and on-hit hooks do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseProjectileEffect : MonoBehaviour 
{
	protected MultiEffectWarhead owner;

	public virtual void initialize_projectile_effect(MultiEffectWarhead ownerWarhead)
	{
		owner = ownerWarhead;
	}

	public virtual void run_time_constraints()
	{

	}

    public virtual void hit_effect(List<CharacterBaseBehavior> potentialTargets)
    {

    }
}
