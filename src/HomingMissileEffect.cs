/*
 * When run, this ability effect starts a coroutine that continues while the character has a
 * locked-on target. Every missileCooldown seconds it reloads the muzzle list from the attack node,
 * counts a missile and advances a muzzle index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomingMissileEffect : BaseAbilityEffect 
{
	public GameObject projectile;
	public float missileCooldown;
	public int missileCount;
	public int muzzleCount;
	public Vector3 initialFirePosition;

	private List<GameObject> muzzles = new List<GameObject>();

	public override bool run_effect()
	{
		StartCoroutine(fire_missiles());

		return true;
	}

	private IEnumerator fire_missiles()
	{
		int missileTracker = 0;
		int muzzleTracker = 0;
		while (character.targetLockedOn != null)
		{
			muzzles = character.attackNode.additionalMuzzle;

			missileTracker += 1;
			// The post-increment tests the old value, so with muzzleCount 2 the index goes 1, 2,
			// then wraps to 0.
			if (muzzleTracker++ >= muzzleCount)
				muzzleTracker = 0;
			yield return new WaitForSeconds(missileCooldown);
		}
	}
}
