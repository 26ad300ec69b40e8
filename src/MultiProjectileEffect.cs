/*
 * Spawns fireCount projectiles one at a time from this object's position, fireTime seconds apart.
 * Each one turns by a random yaw within plus or minus degreeOffset. The effect parents itself to
 * the owner, so spawning follows the owner. Spawned warheads get the side number from the owner
 * warhead's hit data instead of a specific target.
 */
using UnityEngine;

public class MultiProjectileEffect : BaseProjectileEffect 
{
	public GameObject projectile;
	public float fireTime;
	public int fireCount;
	public float degreeOffset;
	public GameObject creationEffect;
	public bool childToParent;


	private float fireTimeTracker;
	private int fireCountTracker;

	public override void run_time_constraints()
	{
		base.run_time_constraints();
		if (owner.HitData.owner != null && fireCountTracker > 0 && fireTimeTracker < Time.time)
				{
			float degreeVariant = Random.Range(-degreeOffset, degreeOffset);
			GameObject tempObj = Instantiate(projectile, transform.position, transform.rotation);
			tempObj.GetComponent<BaseWarhead>().initialize_projectile(owner.HitData.targetRef, owner.HitData.owner,1f);
			// The yaw is applied after initialize_projectile has already run on the spawned
			// warhead.
			tempObj.transform.Rotate(Vector3.up * degreeVariant);
			fireTimeTracker = Time.time + fireTime;
			fireCountTracker -= 1;

		}
	}

	public override void initialize_projectile_effect(MultiEffectWarhead ownerWarhead)
	{
		base.initialize_projectile_effect(ownerWarhead);

		fireTimeTracker = Time.time;
		fireCountTracker = fireCount;

		transform.parent = owner.HitData.owner.transform;
	}
}
