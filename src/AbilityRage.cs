using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//This class has one specific manner of buffing from AOE Blast, so I included it here instead of in AOE Blast
public class AbilityRage : AOEBlast
{
	//This time interval is set by the outside script that built the hit effect
	public float timeInterval;

	//Sets whether or not this script is able to check collisions
	private bool checkCollision;

	//This float is a private tracker for regular time intervals pulled from inputted value
	private float timeIntervalTracker;

	//The icon shown in the buff menu while this ability is applied
	public Sprite buffIcon;

	//This is a list to store all objects that are hit in the blast area
	public List<CharacterBaseBehavior> rageList = new List<CharacterBaseBehavior>();

	//This PassiveAbility( Within DamageCalculator ) modifies firedelay and damage so units attack harder
	private PassiveAbility.StatModData tempMod;
	//This StatModifier within tempMod modifies fire delay
	private PassiveAbility.StatModifier fireDelayMod;
	//This StatModifier within tempMod modifies damage
	private PassiveAbility.StatModifier damageMod;

	//This function would be packed in Start but requires outside input
	//It is the start sequence that sets shared variables
	public override void initialize_blast(float radius, int rageValIn, int unitTypeIn)
	{
		// There is no Start fallback here, so the caller must call this to set the ID, icon,
		// targeting and timer.
		tempMod.statList = new List<PassiveAbility.StatModifier>();
		fireDelayMod.statIdentifier = PassiveAbility.StatIdentifier.FIREDELAY;
		damageMod.statIdentifier = PassiveAbility.StatIdentifier.DAMAGE;
		tempMod.abilityID = "Attacker";
		tempMod.spriteRef = buffIcon;
		tempMod.abilityDuration = 1.0f;
		tempMod.stackCount = 0;
		tempMod.modifierParticle = particleEffect;

		checkCollision = true;
		// The buff always targets allies, whatever unitTypeIn is passed.
		targetUnitType = (int)(CombatGameGlobals.UnitType.ALLY);

		//Sets timeIntervalTracker which is used in Update to apply the buff over time
		timeIntervalTracker = timeInterval + Time.time;

		// This multiplies the current scale, so repeated calls compound it.
		this.transform.localScale = this.transform.localScale * (radius);
	}

	//When this blast gameobject collides with an object that has a CharacterBaseBehavior component attached it will add it to the list
	public override void OnCollisionEnter(Collision myCollision)
	{
		for (int contactPoint = 0; contactPoint < myCollision.contacts.Length; contactPoint++)
		{
			//Blast hits every object in range once
			//AddRange within the blastChecker list that will be check each blast hit to insure it only hits once per effect
			if (!blastChecker.Contains(myCollision.contacts[contactPoint].otherCollider.gameObject))
			{
				// blastChecker records each collider only once per blast. An ally that exits and
				// walks back in is therefore never added to rageList again.
				blastChecker.Add(myCollision.contacts[contactPoint].otherCollider.gameObject);
				CharacterBaseBehavior target = myCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

				if (target != null)
				{
					if (target.playerOwner == targetUnitType)
						rageList.Add(myCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>());
				}
			}
		}
	}

	//When two objects leave this script's game object's collision area it removed the object from the list
	void OnCollisionExit(Collision collisionInfo)
	{
		rageList.Remove(collisionInfo.gameObject.GetComponent<CharacterBaseBehavior>());
	}

	public override void Update()
	{
		//Base.Update() performs critical functions, so it shouldn't be ignored
		base.Update();

		//When Time.time passes timeIntervalTracker all objects within the list will be buffed
		if (Time.time > timeIntervalTracker)
		{
			//This for loop cycles through all the objects in the rageList and buffs them every time interval
			//In the case that a target is null it will remove them from the list
			for (int count = 0; count < rageList.Count; count++)
			{
				//Removes target from rageList if null
				if (rageList[count] == null)
					rageList.Remove(rageList[count]);
				else
				{
					// Units without a DamageCalculator stay listed but get no buff.
					DamageCalculator dmgCalc = rageList[count].GetComponent<DamageCalculator>();
					if (dmgCalc != null)
					{
						// With reloadTime 2 the fire delay modifier is 0.4. With damage 30 the
						// damage modifier is 15, truncated from half.
						fireDelayMod.floatStatVal = 0.2f * rageList[count].combatData.reloadTime;
						damageMod.int32StatVal = (int)(rageList[count].combatData.damage * 0.5f);
						// A fresh list each tick keeps this tick's modifiers from being appended
						// to the list built on the previous tick.
						tempMod.statList = new List<PassiveAbility.StatModifier>();
						tempMod.statList.Add(fireDelayMod);
						tempMod.statList.Add(damageMod);
						dmgCalc.apply_stat_modifier(tempMod);
					}
				}
			}
			//Updates timeIntervalTracker for next cycle
			timeIntervalTracker = Time.time + timeInterval;
		}
	}
}
