using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area effect that slows the movement of units of the target type inside it and burns them with damage over time
/// </summary>


public class MolotovProjectile : AOEBlast 
{
	//This time interval is set by the outside script that built the hit effect
	public float timeInterval;

	//Sets whether or not this script is able to check collisions
	private bool checkCollision;

	//This float is a private tracker for regular time intervals pulled from inputted value
	private float timeIntervalTracker;

    //This Sprite is a reference to the icon that sits inside the buffDisplayMenu when this skill is applied
    public Sprite buffIcon;

    //This int is reset for each instance of the ability
    private int abilityIDiterator;

    //The passive ability data used to create the debuff on the unit
    private PassiveAbility.StatModData tempMod;
    //This statModifier, within tempMod, is used to modify move speed. Move speed is lowered it acts as a DEBUFF
    private PassiveAbility.StatModifier statMod;

	//The amount of damage the debuff deals each tick
	private int dot;
    
    //This is a list to store all objects that are hit in the blast area
    public List<CharacterBaseBehavior> defendList = new List<CharacterBaseBehavior>();
	
	//This function would be packed in Start
	//It is the start sequence that sets shared variables
	public override void initialize_blast(float radius, int dmgValIn, int unitTypeIn)
	{
		// This is 1% of the input, truncated. 250 gives 2, and anything under 100 gives 0, which
		// the tick turns into 1 damage.
		dot = (int)(dmgValIn * 0.01f);

        //sets the string and stat of the pa_mod
        tempMod.statList = new List<PassiveAbility.StatModifier>();
		statMod.statIdentifier = PassiveAbility.StatIdentifier.MOVESPEED;
        tempMod.abilityID = "Molotov";
        //sets the buff sprite displayed in the buff menu while this ability is applied
        tempMod.spriteRef = buffIcon;
        //Sets how long the ability lasts
        //Also helps consolidate multiple abilities with the same ID while duplicating the behavior, but not the overall duration
        tempMod.abilityDuration = 1f;
        tempMod.stackCount = 0;

        checkCollision = true;
        //sets the iterator specific to this instance of the ability
        abilityIDiterator = 0;
        // Unlike AbilityHeal, the type passed in is used as is.
        targetUnitType = unitTypeIn;

        //Sets timeIntervalTracker which is used in Update to apply regular damage over time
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
				// blastChecker records each collider once per blast. A unit that exits and walks
				// back in is never burned or slowed again by this blast.
				blastChecker.Add(myCollision.contacts[contactPoint].otherCollider.gameObject);
				CharacterBaseBehavior target = myCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

				if (target != null)
				{
					if (target.playerOwner == targetUnitType)
					{
						// MinePlacement units are never slowed or burned.
						if (!(target is MinePlacement))
                			defendList.Add(myCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>());
					}
				}
			}
		}
    }

    //When two objects leave this script's game object's collision area it removed the object from the list
    void OnCollisionExit(Collision collisionInfo)
    {
        defendList.Remove(collisionInfo.gameObject.GetComponent<CharacterBaseBehavior>());
    }

    public override void Update()
    {
        //Base.Update() performs critical functions, so it shouldn't be ignored
        base.Update();

        //When Time.time passes timeIntervalTracker all objects within the list will be ticked for damageval
        if (Time.time > timeIntervalTracker)
        {
			
            // The post-decrement keeps the index on the element that shifts into the freed slot.
            for (int count = 0; count < defendList.Count; count++)
            {
                //Removes target from defendList if null
                if (defendList[count] == null)
                    defendList.Remove(defendList[count--]);
                else
                {
                    DamageCalculator dmgCalc = defendList[count].GetComponent<DamageCalculator>();
                    if (dmgCalc != null)
                    {
						//lowers move speed
						statMod.floatStatVal = -0.5f * defendList[count].combatData.moveSpeed;
                        // A fresh list each tick keeps earlier ticks' modifiers out of this one.
                        tempMod.statList = new List<PassiveAbility.StatModifier>();
                        tempMod.statList.Add(statMod);
                        dmgCalc.apply_stat_modifier(tempMod);

						Debug.Log("Dot applied: " + dot);
						// A negative dot, which comes from negative input, deals no damage.
						if (dot > 0)
						{
							dmgCalc.apply_damage(dot);
						}
						else if (dot == 0)
						{
							dmgCalc.apply_damage(1);
						}
                    }
                }
            }

            //Updates timeIntervalTracker for next cycle of damage
            timeIntervalTracker = Time.time + timeInterval;
        }
    }
}
