using UnityEngine;
 
 
public class AOEWarhead : BaseWarhead 
{
	/// <summary>
	/// Scatters the aim point for owners below 100 accuracy. Example: accuracy 80 gives
	/// intendDistance 2, so X moves by -2 to 2 and Z by -2 to 0.
	/// </summary>
	private Vector3 apply_accuracy_variation(CharacterBaseBehavior targetIn, CharacterBaseBehavior owner)
	{
		//LongRange support sytem
		Vector3 position = targetIn.transform.position;
		
		// At 100 accuracy or more the shot lands exactly on the target's position.
		if (owner.combatData.accuracy < 100)
		{
			//Added accuracy mod%
			float intendDistance = 10 - owner.combatData.accuracy / 10;

			//randomly assign variation in accuracy
			float accuracyMod = Random.Range(-0, -intendDistance);

			//accuracy left and right
			float accuracyModLeftRight = Random.Range(-intendDistance, intendDistance);

			Debug.Log("Artillery shot Z variation: " + accuracyMod + " | X variation: " + accuracyModLeftRight);

			return new Vector3(position.x + accuracyModLeftRight, position.y, position.z + accuracyMod);
		}
		else
		{
			return position;
		}
	}

	/// <summary>
	/// Aims propulsion at the scattered point rather than the target's collider centre. It stores
	/// targetRef so the blast knows which side to damage.
	/// </summary>
	public override void initialize_projectile(CharacterBaseBehavior targetIn, CharacterBaseBehavior owner, float damageModifier)
	{
		propulsionScript = GetComponent<BasePropulsion>();
		propulsionScript.initialize_propulsion(apply_accuracy_variation(targetIn, owner));

		combatDataStore = owner.combatData;
        target = targetIn;
		targetRef = target.playerOwner;

		set_projectile_data(owner, damageModifier);
	}

	public override void OnCollisionEnter(Collision curCollision)
	{
		//Collider has been ported to base class and Collider will solely use OnCollisonEnter function

	}

	/// <summary>
	/// The blast is triggered by reaching the ground, not by collision. The empty OnCollisionEnter
	/// override keeps the base hit logic from firing.
	/// </summary>
	private void Update()
	{

		if (transform.position.y <= 0.1f)
		{
			GameObject newHitEffect = GameObject.Instantiate(hitEffect, transform.position, Quaternion.identity);
			
			// A shell that has already sunk below the ground gets its effect raised to 0.05 so it
			// stays visible.
			if (transform.position.y < 0)
			{
				newHitEffect.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
			}
			
			if (CombatBaseScript.combatObj != null)
			{
				newHitEffect.transform.SetParent(CombatBaseScript.combatObj.transform.parent);
			}

			//Initialize damage effect on its own
			newHitEffect.GetComponent<AOEBlast>().initialize_blast(projectileData.blastRadius, (int)(projectileData.damage), targetRef);
			
			//base now handles all collision occur by hit effect, but AOE is unique due to its random nature, therefore it
			//must get its own custom effect
			 
			Destroy(gameObject);
		}
	}
}
