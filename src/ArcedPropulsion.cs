/*
 * Moves a projectile along the solved ballistic arc while it is rising or above height 1. After
 * that, it turns gradually toward the stored target point at the last arc speed. This Update
 * replaces the base movement entirely, so the base spin and five-second timeout do not run.
 */
using UnityEngine;

public class ArcedPropulsion : BasePropulsion 
{
	private Vector3 targetPosition;
	private float dropVal;
	private float yVel;
	private float xVel;
	private Vector3 xzMoveVector;
	private float distToTravel;
	private float yVelModRate;
	private float finalSpeed;
	public float errorCorrection = 1.0f;

	public override void initialize_propulsion(Vector3 targetPos)
	{
		targetPosition = targetPos;
		Vector3 projectileTargetVector = targetPosition - new Vector3(this.transform.position.x, 0, this.transform.position.z);
		xzMoveVector = new Vector3(projectileTargetVector.x, 0, projectileTargetVector.z).normalized;

		Vector3 tempVector = xzMoveVector;
		tempVector.y = this.transform.forward.y;
		float angle = Vector3.Angle(xzMoveVector, tempVector.normalized);
	
		yVel = projectileSpeed * Mathf.Sin(angle * Mathf.Deg2Rad);
		xVel = projectileSpeed * Mathf.Cos(angle * Mathf.Deg2Rad);

		distToTravel = projectileTargetVector.magnitude;

		//1 = s/(m/s)
		float seconds = (1 * distToTravel / xVel);

		yVelModRate = 2 * (-this.transform.position.y - (yVel * seconds)) / (seconds * seconds);
	}
	
	public override void Update()
	{
		// The arc continues through the apex and on the way down until the height drops to 1 or
		// below.
		if (yVel > 0 || transform.position.y > 1)
		{
			Vector3 aheadVector = transform.position + xzMoveVector * xVel * Time.deltaTime + yVel * Vector3.up * Time.deltaTime;
			transform.LookAt(aheadVector);

			transform.Translate(xVel * xzMoveVector * Time.deltaTime, Space.World);
			distToTravel -= xVel;
			transform.Translate(yVel * Vector3.up * Time.deltaTime, Space.World);

			yVel += yVelModRate * Time.deltaTime * errorCorrection;

			// This speed is refreshed on every arc frame, so the steering phase keeps the speed
			// reached at the switch.
			finalSpeed = Mathf.Sqrt (xVel * xVel + yVel *  yVel);
		}
		else
		{
			Vector3 aheadVector = targetPosition - transform.position;
			Quaternion look = Quaternion.LookRotation(aheadVector);
			// The blend factor is about 0.087 times deltaTime, so at 60 fps each frame covers
			// roughly 0.15 percent of the remaining turn.
			transform.rotation = Quaternion.Slerp(transform.rotation, look, 5 * Mathf.Deg2Rad * Time.deltaTime);
			// The move is in local space, so the projectile travels along whichever way it
			// currently faces.
			transform.Translate(finalSpeed * Vector3.forward * Time.deltaTime);
		}
	}
}
