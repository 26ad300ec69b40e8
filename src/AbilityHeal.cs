using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//This class has one specific manner of healing from AOE Blast, so I included it here instead of in AOE Blast
public class AbilityHeal : AOEBlast
{
	//Sets whether it is initialized or not
	private bool initialized;

	//This time interval is set by the outside script that built the hit effect
	public float timeInterval;

	//Sets whether or not this script is able to check collisions
	private bool checkCollision;

	//This float is a private tracker for regular time intervals pulled from inputted value
	private float timeIntervalTracker;
	
	//How much the AOE heals
	public int healVal;

	//This is a list to store all objects that are hit in the blast area
	public List<CharacterBaseBehavior> healList = new List<CharacterBaseBehavior>();

	//This is the PassiveAbility pa_mod that stores the passive healing effect that goes on a target
	private PassiveAbility.StatModData tempMod;

	//Start pulls all data from the outside script that built the hit AOE and stores it locally on the script
	void Start()
	{
		// The fallback with radius 1 runs only when no caller initialized the blast first. The
		// inspector healVal is still scaled by damageValMultiplier.
		if (!initialized)
			initialize_blast(1.0f, healVal, targetUnitType);
	}

	//AbilityHeal blast is initialized with the appropriate variables and starts its own unique sequence
	//Changes targetUnitType based on who casted it and turns checkCollision on
	public override void initialize_blast(float radius, int healValIn, int unitTypeIn)
	{
		initialized = true;

		tempMod.statList = new List<PassiveAbility.StatModifier>();
		tempMod.abilityID = "Healing";

		// This modifier carries no stat changes. It only tags the unit with the "Healing" ID and
		// particle, while hp is raised directly in Update.
		tempMod.abilityDuration = 0.2f;
		tempMod.stackCount = 0;
		if (particleEffect != null)
			tempMod.modifierParticle = particleEffect;

		checkCollision = true;

		// The cast truncates, so 20 * 1.5 gives 30. Below this, ENEMY and ALLY are swapped, and
		// any other unitTypeIn leaves targetUnitType as it was.
		healVal = (int)(healValIn * damageValMultiplier);

		//Changes targetting type to conform with who cast it
		if (unitTypeIn == (int)(CombatGameGlobals.UnitType.ENEMY))
			targetUnitType = (int)(CombatGameGlobals.UnitType.ALLY);
		else if (unitTypeIn == (int)(CombatGameGlobals.UnitType.ALLY))
			targetUnitType = (int)(CombatGameGlobals.UnitType.ENEMY);

		//Sets timeIntervalTracker which is used in Update to apply regular healing over time
		timeIntervalTracker = timeInterval + Time.time;

		this.transform.localScale = this.transform.localScale * (radius);
	}

	//When this blast gameobject collides with an object that has a CharacterBaseBehavior component attached it will add it to the list
	public override void OnCollisionEnter(Collision myCollision)
	{
		CharacterBaseBehavior target = myCollision.gameObject.GetComponent<CharacterBaseBehavior>();
		if (target != null)
		{
			if (target.playerOwner == targetUnitType)
			{
				// Contains keeps a unit that reports several collisions from being healed twice
				// per tick or getting a second particle. A unit that leaves and re-enters is added
				// again.
				if (!healList.Contains(target))
				{
					healList.Add(target);
					if (particleEffect != null)
					{
						// The particle is parented to the target so it follows the unit.
						GameObject effect = Instantiate(particleEffect, target.gameObject.transform.position, Quaternion.identity);
						effect.transform.SetParent(target.gameObject.transform);
					}
				}
			}
		}
	}

	//When two objects leave this script's game object's collision area it removed the object from the list
	void OnCollisionExit(Collision myCollision)
	{
		// Remove does nothing for objects that are not in the list, including ones without a
		// CharacterBaseBehavior.
		healList.Remove(myCollision.gameObject.GetComponent<CharacterBaseBehavior>());
	}

	public override void Update()
	{
		//Base.Update() performs critical functions, so it shouldn't be ignored
		base.Update();

		//When Time.time passes timeIntervalTracker all objects within the list will be ticked for healval
		if (Time.time > timeIntervalTracker)
		{
			// The post-decrement in RemoveAt keeps the index on the element that shifts into the
			// freed slot.
			for (int count = 0; count < healList.Count; count++)
			{
				//Removes target from healList if null
				if (healList[count] == null)
					healList.RemoveAt(count--);
				else
				{
					DamageCalculator dmgCalc = healList[count].GetComponent<DamageCalculator>();
					if (dmgCalc != null)
					{
						// A fresh empty list each tick means the modifier never carries stats from
						// an earlier call.
						tempMod.statList = new List<PassiveAbility.StatModifier>();
						dmgCalc.apply_stat_modifier(tempMod);
						// Hp rises only for units with a DamageCalculator, but the cap below
						// applies to every listed unit.
						healList[count].combatData.hp += healVal;
					}
					//Caps hp at the unit's maximum
					if (healList[count].combatData.hp > healList[count].combatData.maxHp)
						healList[count].combatData.hp = healList[count].combatData.maxHp;
				}
			}
			//Updates timeIntervalTracker for next cycle of healing
			timeIntervalTracker = Time.time + timeInterval;
		}
	}
}
