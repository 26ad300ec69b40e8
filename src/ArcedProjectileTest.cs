/*
 * Runs the same arc calculation as a standalone object flying toward a fixed targetPosition, and
 * logs its flight time and landing position so trajectories can be tried out.
 */
using UnityEngine;

public class ArcedProjectileTest : MonoBehaviour {
	public float projectileSpeed;
	public Vector3 targetPosition;
	private float dropVal;
	private float yVel;
	private float xVel;
	private Vector3 xzMoveVector;
	private float distToTravel;
	private float yVelModRate;
	public float errorMultiplier = 0.85f;

	void Start () 
	{
		Vector3 projectileTargetVector = targetPosition - new Vector3(this.transform.position.x, 0, this.transform.position.z);
		xzMoveVector = new Vector3(projectileTargetVector.x, 0, projectileTargetVector.z).normalized;

		Vector3 tempVector = xzMoveVector;
		tempVector.y = this.transform.forward.y;
		float angle = Vector3.Angle(xzMoveVector, tempVector.normalized);
	
		yVel = projectileSpeed * Mathf.Sin(angle * Mathf.Deg2Rad);
		xVel = projectileSpeed * Mathf.Cos(angle * Mathf.Deg2Rad);

		// This local variable, not the field, feeds the flight time. It measures from the
		// ground-projected start point, so the target's y is included.
		float distToTravel = (new Vector3(this.transform.position.x, 0, this.transform.position.z) -
		targetPosition).magnitude;

		//1 = s/(m/s)
		float seconds = (1 * distToTravel / xVel);
		Debug.Log(seconds);

		yVelModRate = 2 * (-this.transform.position.y - (yVel * seconds)) / (seconds * seconds);
		
	}

	void Update()
	{
		transform.Translate(xVel * xzMoveVector * Time.deltaTime, Space.World);
		transform.Translate(yVel * Vector3.up * Time.deltaTime, Space.World);
		
		// Below 1, errorMultiplier weakens the solved downward acceleration, so the object stays
		// up longer and lands beyond the computed point.
		yVel += yVelModRate * Time.deltaTime * errorMultiplier;
		// Landing is detected at a height of 0.1 or less rather than at exactly zero.
		if (transform.position.y <= .1f)
		{
			Debug.Log(transform.position);
			Destroy(gameObject);
		}
	}
	
}
