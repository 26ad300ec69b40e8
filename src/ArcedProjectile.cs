/*
 * Flies a projectile on a ballistic arc toward its target's position and damages a unit of the
 * target's owner type that it strikes. Wherever the flight ends, it spawns an area blast and
 * destroys itself: a blast with full damage on collision, or with 30 percent damage on reaching
 * the ground.
 */
using UnityEngine;

public class ArcedProjectile : DamageModel {
    public float errorCorrection;

    private int targetType;
    private Vector3 targetPosition;
    private float dropVal;
    private float yVel;
    private float xVel;
    private Vector3 xzMoveVector;
    private float distToTravel;
    private float yVelModRate;

    public override void initialize_projectile(CharacterBaseBehavior targetIn, UnitData.TankCombatData combatData) {
        base.initialize_projectile(targetIn, combatData);
        targetType = target.playerOwner;
        targetPosition = target.transform.position;
        // Only the shooter's height is dropped here, so the target's own y stays in this vector
        // and in distToTravel.
        Vector3 projectileTargetVector = targetPosition - new Vector3(this.transform.position.x, 0, this.transform.position.z);
        xzMoveVector = new Vector3(projectileTargetVector.x, 0, projectileTargetVector.z).normalized;

        Vector3 tempVector = xzMoveVector;
        tempVector.y = this.transform.forward.y;
        // Both vectors share the same horizontal part, so the angle lies between 0 and 90 degrees,
        // and pitching down gives the same upward yVel as pitching up.
        float angle = Vector3.Angle(xzMoveVector, tempVector.normalized);

        yVel = projectileVelocity * Mathf.Sin(angle * Mathf.Deg2Rad);
        xVel = projectileVelocity * Mathf.Cos(angle * Mathf.Deg2Rad);

        distToTravel = projectileTargetVector.magnitude;

        //1 = s/(m/s)
        float seconds = (1 * distToTravel / xVel);

        // Solves y0 + v·t + a·t²/2 = 0 for a, so the arc reaches height zero after the horizontal
        // flight time. For example, y0 = 2, yVel = 10 and t = 2 give a = 2(−2 − 20)/4 = −11.
        yVelModRate = 2 * (-this.transform.position.y - (yVel * seconds)) / (seconds * seconds);
    }

    public override void OnCollisionEnter(Collision curCollision) {
        bool validHit = true;

        CharacterBaseBehavior unit = curCollision.collider.gameObject.GetComponent<CharacterBaseBehavior>();
        if (unit != null && unit.playerOwner == targetType)
		{
			target = unit;

			if (validHit)
			{
				// Hit chance is a percentage: accuracy 80 against evasion 20 hits on 60 percent of
				// rolls. Armor then cuts damage by its percent, so 100 damage against armor 25
				// deals 75.
				float hitVal = combatDataStore.accuracy - target.combatData.evasion;
				float randValue = Random.Range(0f, 100f);
				if (randValue < hitVal)
				{
					target.combatData.hp -= (int)(combatDataStore.damage * (1.0f - (target.combatData.armor / 100.0f)));
				}
			}
        }

        GameObject eObj = Instantiate(hitEffect, transform.position, transform.rotation);
        eObj.GetComponent<AOEBlast>().
        initialize_blast(5, combatDataStore.damage, target.playerOwner);

        Destroy(this.gameObject);
    }

    public override void Update() {

        Vector3 aheadVector = transform.position + xzMoveVector * xVel * Time.deltaTime + yVel * Vector3.up * Time.deltaTime;
        transform.LookAt(aheadVector);

        transform.Translate(xVel * xzMoveVector * Time.deltaTime, Space.World);
        distToTravel -= xVel;
        transform.Translate(yVel * Vector3.up * Time.deltaTime, Space.World);
        // errorCorrection scales the solved acceleration; 1 follows the computed arc exactly.
        yVel += yVelModRate * Time.deltaTime * errorCorrection;
        if (transform.position.y <= 0.1f || xVel <= 0)
        {
            GameObject eObj = Instantiate(hitEffect, transform.position, transform.rotation);
            eObj.GetComponent<AOEBlast>().
            initialize_blast(5, (int)(combatDataStore.damage * 0.3f), target.playerOwner);
            Destroy(this.gameObject);
        }
    }
	
}
