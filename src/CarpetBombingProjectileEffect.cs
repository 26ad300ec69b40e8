/*
 * Fires timed volleys for a MultiEffectWarhead. Initialization parents the effect to the owning
 * character and works out each muzzle's world position and facing once. Each later
 * run_time_constraints call past the interval fires one projectile per muzzle toward points offset
 * from the owner. Because the muzzle arrays are filled only at initialization, they keep the
 * owner's pose at that moment.
 */
using UnityEngine;

public class CarpetBombingProjectileEffect : BaseProjectileEffect
{
	public GameObject projectile;
	public float fireTime;
	public int fireCount;
	public int muzzleCount;
    public Vector3 firstMuzzlePosition;
    public Vector3 sequentialMuzzleOffset;
    public Vector3 initialMuzzleRotation;
    public Vector3 muzzleRotationOffset;
    private Vector3[] muzzlePos;
    private Quaternion[] muzzleRotations;

	public Vector3 initialFirePositionOffset;
	public Vector3 instantOffset;
	public Vector3 sequentialOffset;
	private float fireTimeTracker;
	private int fireCountTracker;

	public override void run_time_constraints()
	{
		base.run_time_constraints();

		if (owner.HitData.owner != null && fireCountTracker > 0 && fireTimeTracker < Time.time)
		{
            // Each volley moves the aim further by sequentialOffset. The first volley (tracker
            // equal to fireCount) uses initialFirePositionOffset alone, the second adds one
            // sequentialOffset, and so on.
            Vector3 firePosOffset = initialFirePositionOffset + (sequentialOffset * (fireCount - fireCountTracker));

            for (int i = 0; i < muzzleCount; i++)
            {
                GameObject tempObj = Instantiate(projectile, muzzlePos[i], muzzleRotations[i]);
                tempObj.GetComponent<BaseWarhead>().initialize_projectile(owner.HitData.owner.transform.TransformPoint(firePosOffset), owner.HitData.owner, 1f);
                // Within a volley, each muzzle's aim point shifts by sequentialMuzzleOffset, the
                // same step that spaces the muzzles.
                firePosOffset += sequentialMuzzleOffset;

            }

			fireCountTracker -= 1;
			fireTimeTracker = Time.time + fireTime;
		}
	}

	public override void initialize_projectile_effect(MultiEffectWarhead ownerWarhead)
	{
        Debug.Log("Carpet Bombing Projectile is arming");
		base.initialize_projectile_effect(ownerWarhead);

		// The check uses a strict less-than, so the first volley fires on the first frame whose
		// time is later than initialization.
		fireTimeTracker = Time.time;
		fireCountTracker = fireCount;

		transform.parent = owner.HitData.owner.transform;

        muzzlePos = new Vector3[muzzleCount];
        muzzleRotations = new Quaternion[muzzleCount];

        Vector3 muzzleCellPos = firstMuzzlePosition;
        Vector3 muzzleCellRotation = initialMuzzleRotation;

        for (int i = 0; i < muzzleCount; i++)
        {
            muzzlePos[i] = owner.HitData.owner.transform.TransformPoint(muzzleCellPos);
            muzzleCellPos += sequentialMuzzleOffset;
            // Rotation offsets add up in the owner's local space before they become a world-space
            // look rotation.
            muzzleRotations[i] = Quaternion.LookRotation(owner.HitData.owner.transform.TransformDirection(muzzleCellRotation));
            muzzleCellRotation += muzzleRotationOffset;
        }
	}
}
