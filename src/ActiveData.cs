using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// A unit that stays in place. Its hp and damage come from its BaseUnitStat scaled by level, and it
/// runs its turret behavior nodes each frame while alive.
/// </summary>
public class StationaryTurret : CharacterBaseBehavior
{
    public string unitName;                            // unit name that refers to its unitstat record/data
    public BaseUnitStat unitStat;                      // unit stat object
    public int level;

    public float armor;                                 // armor value
    public float fireDelay;                             // delay before each attack can execute
    public int evasion;                                 // evasion chance ( subtract from enemy accuracy to determine evasion chance )
    public int accuracy;                                // accuracy chance ( subtract enemy's evasion to determine accuracy chance )
    public float atkRange;                             // attack range
    public float turnSpeed;				// turn / aim speed of turret
    public float blastRadius;				// explosion radius for any attacks this unit does
    public Animation customAnimation;			// custom animation
    public List<BaseAbility> passiveAbilities;



    // userUnit function parameters need to be filled in by child classes
    public override void initialize_unit(CombatBaseScript blackBoardRef, IList<CharacterBaseBehavior> targetList, BasePlayerLogic playerLogicIn, BasePlayerLogic enemyPlayerIn)
    {
        // check for unitstat nullity
        if (unitStat == null)
        {
            // Falls back to a BaseUnitStat on the same GameObject. initialize_unit needs one from
            // either source.
            unitStat = GetComponent<BaseUnitStat>();
        }
        

        // apply unit stat's scale stats
        myLevel = level;
        // Levels up to 50 read the scale table directly. Above 50, stats grow linearly by the step
        // between level 49 and level 50.
        if (level <= 50)
        {
            BaseUnitStat.UnitStats tempStat = unitStat.get_scale_stat(level);
            combatData.hp = tempStat.hp;
            combatData.maxHp = tempStat.hp;
            combatData.damage = tempStat.damage;
        }
        else
        {
            BaseUnitStat.UnitStats level50Stat = unitStat.get_scale_stat(50);
            BaseUnitStat.UnitStats level49Stat = unitStat.get_scale_stat(49);
            int curLevelDifference = level - 50;
            // Example: at level 53, with level-50 hp 1000 and level-49 hp 980, hp is 1000 + 20 * 3
            // = 1060. Damage follows the same rule.
            combatData.hp = level50Stat.hp + ((level50Stat.hp-level49Stat.hp) * curLevelDifference);
            combatData.maxHp = combatData.hp;
            combatData.damage = level50Stat.damage + ((level50Stat.damage-level49Stat.damage) * curLevelDifference);
        }

        // misc attribute initialize
        combatData.armorAddPer = armor;
        combatData.accuracy = accuracy;
        combatData.evasion = evasion;
        combatData.reloadTime = fireDelay;
        combatData.turnSpeed = turnSpeed;
        // The stored range is half of atkRange, so an atkRange of 10 gives a range of 5.
        combatData.range = atkRange/2;
        combatData.blastRadius = blastRadius;

        // install passive abilities
	if( passiveAbilities!=null )
	{
	        for( int ctr = 0; ctr<passiveAbilities.Count; ctr++ )
		{
			// Each passive prefab is copied and parented to this turret before install_ability
			// receives it.
			GameObject tempObj = Instantiate( passiveAbilities[ctr].gameObject );
			tempObj.transform.SetParent( transform );
			tempObj.transform.position = new Vector3( 0,0,0 );
			tempObj.GetComponent<BaseAbility>().install_ability( this );
		}
	}

        // install catpult behaviors 
        for (int turretCtr = 0; turretCtr < turrets.Count; turretCtr++)
        {
            turrets[turretCtr].install_node(this);
        }


        // other data
        targetListHolder = targetList;
        targetQueue = new List<CharacterBaseBehavior>();
        StartCoroutine( target_list_update() );

        statModifiedTracker = new StatModifierTracker( this ); 
        StartCoroutine( statModifiedTracker.update_stat_modifier() );
    }


    /// <summary>
    /// The hp check comes before the unitDead check, so the death branch runs once. After that, hp
    /// &lt;= 0 and unitDead lead to the sinking branch.
    /// </summary>
    public override void update_unit()
    {
        // behavior process
        if (combatData.hp <= 0 && !unitDead)
        {
            // initiate explode death effect
            if (deathExplosion != null)
            {
                GameObject deathMarker = Instantiate(deathExplosion, transform.position, Quaternion.identity);
                deathMarker.transform.SetParent(CombatBaseScript.combatObj.transform);
            }

            unitDead = true;
            if( GetComponent<Animation>() != null )
            {
                GetComponent<Animation>().Play("death");
            }
        }
        else if (combatData.hp > 0)
        {
            for( int turretCtr = 0; turretCtr < turrets.Count; turretCtr++ )
            {
                turrets[turretCtr].run_behavior_node();
            }

            // play idle if not playing no other animation
            if( GetComponent<Animation>() != null && !GetComponent<Animation>().isPlaying )
            {
                GetComponent<Animation>().Play("idle");
                
            }
        }
		else if( unitDead )
		{
		    // The body sinks at 5 units per second once the death clip has finished, or right away
		    // if there is no Animation. It is destroyed below y = -5.
		    if( GetComponent<Animation>() != null && !GetComponent<Animation>().IsPlaying("death") )
		    {
		        transform.Translate( Vector3.down * 5 * Time.deltaTime );
		    }
		    else if( GetComponent<Animation>()==null )
		    {
			transform.Translate( Vector3.down * 5 * Time.deltaTime );
		    }

		    if( transform.position.y < -5 )
		    {
			Destroy( gameObject );
		    }
		}
    }
    
    /// <summary>
    /// This override does nothing, so frame logic runs only when update_unit is called from
    /// CombatBaseScript.
    /// </summary>
    public override void Update()
    {
    }

}
/// <summary>
/// Holds a reference to a unit and has no logic of its own.
/// </summary>
public class TurretObjReference : MonoBehaviour
{
    public CharacterBaseBehavior turretObjReference;
}
