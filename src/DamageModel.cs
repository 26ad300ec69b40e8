using UnityEngine;

//This script serves as a base class for any type of non-graphical projectiles.  It contains a basic constant
//projectile that is instantiated at the position of the shooter and travels straight unless wall physics are
//introduced.
public class DamageModel : MonoBehaviour {
	//The position that the projectile is trying to hit
	[HideInInspector]
	public CharacterBaseBehavior target;

	//Used to track how fast the projectile travels
	public float projectileVelocity;

	//This value is checked by TankMovement script to see whether or not to rotate the turret
    public bool isLinear;

    //Hit Effect Gamebject reference.
    [HideInInspector]
    public GameObject hitEffect;

	//The direction the projectile needs to move to travel straight from location to target
	[HideInInspector]
	public Vector3 movementDir;

    protected UnitData.TankCombatData combatDataStore; 

	//Basic time tracker to destroy projectile if it doesn't hit anything after a period
	private float bulletTracker;

	//OnCollisionEnter is automatically activated when the game object that this script is attached to is in a collision
	public virtual void OnCollisionEnter(Collision curCollision)
	{
		// Collisions with anything but target are ignored, and the projectile keeps flying until
		// the timeout.
		bool validHit = true;

		//Makes sure that the game object this hits is the same as the target chosen
		if (target != null && curCollision.collider.gameObject == target.gameObject)
		{
			//If this shot is able to hit the target it removes hp based on the weapons damage
			if (validHit)
			{
				// Accuracy 90 against evasion 30 hits 60% of the time. Armor acts as a percentage,
				// so armor 40 cuts 50 damage to 30.
				float hitVal = combatDataStore.accuracy - target.combatData.evasion;
				float randValue = Random.Range(0f, 100f);
				if (randValue < hitVal)
				{
					target.combatData.hp -= (int)(combatDataStore.damage * (1.0f - (target.combatData.armor / 100.0f)));
					// The hit effect appears only on a hit, but a miss against the target still
					// destroys the projectile.
					Instantiate(hitEffect, this.transform.position, this.transform.rotation);
				}
			
			//The projectile is destroyed after it is finished with its impact
			Destroy(this.gameObject);
            }
		}
	}

	//Initializes the combat data for projectile stats, target transform, movementDir of transform, and the bullet tracker
	public virtual void initialize_projectile(CharacterBaseBehavior targetIn, UnitData.TankCombatData combatData) 
	{		
		//gets Combatdata values normally obtained from upgrades and properties of the unit firing this
		combatDataStore = combatData;
		target = targetIn;
		movementDir = Vector3.forward;
		// Without this call bulletTracker stays 0 and Update destroys the projectile on its first
		// frame.
		bulletTracker = Time.time + 5;
	}

	//Overloaded required for CannonProjectile
	public virtual void initialize_projectile(Vector3 targetPos, UnitData.TankCombatData combatData) { }

	//Update moves the game object each frame according to the vector3 movementDir and has a basic detector for removing
	//the projectile after a few seconds in case it doesn't hit anything
	public virtual void Update()
	{
		//Moves the projectile forwards via its vector3
      transform.Translate(movementDir * projectileVelocity * Time.deltaTime);

		//Destroys bullet if it has not hit anything within a set time limit
		if (bulletTracker < Time.time)
		{
			Destroy(this.gameObject);
		}
	}
}
