/*
 * A mine built on the base unit. It replaces set-up and the per-tick update: it keeps only the
 * target scan, which uses blastRadius as its range, and waits. When any target is queued, or its
 * own hp drops below 0, it spawns an AOEBlast against the opposing side and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class MinePlacement : CharacterBaseBehavior 
{
	public BaseUnitStat unitStat;
	public int level;
    public float blastRadius;
    public GameObject rangeIndicator;

    public GameObject hitEffect;

    public override void initialize_unit(CombatBaseScript blackBoardRef, System.Collections.Generic.IList<CharacterBaseBehavior> targetList, BasePlayerLogic playerLogicIn, BasePlayerLogic enemyPlayerIn)
    {
        // The mine starts at 0 hp. Because every damage overload deals at least 1, any hit takes
        // hp below 0 and detonates the mine on its next update.
        combatData.hp = 0;
        if (level > 50)
        {
            level = 50;
        }
        combatData.damage = unitStat.get_scale_stat (level).damage;
        // Range is set to the blast radius, so CheckValidTarget queues anything that comes within
        // the radius (and within the arc, if one is set).
        combatData.range = blastRadius;
        // The indicator's scale is multiplied, so calling initialize_unit again would grow it
        // further.
        rangeIndicator.transform.localScale *= blastRadius;
        targetListHolder = targetList;
        
        if (GetComponent<BoxCollider> () != null) 
		{
			Destroy (gameObject.GetComponent<BoxCollider> ());
		}

		if (gameObject.GetComponent<CharacterController>() == null) 
		{
			gameObject.AddComponent<CharacterController> ();
		}

		if (gameObject.GetComponent<DamageCalculator>() == null) 
		{
			gameObject.AddComponent<DamageCalculator> ();
        }
        // The base initialize_unit is not called, so there is no cost charge, no behavior nodes
        // and no stat tracker. targetQueue still has to exist before the scan starts.
        targetQueue = new System.Collections.Generic.List<CharacterBaseBehavior>();
        StartCoroutine(target_list_update());
    }
    
    /// <summary>
    /// Runs every tick. It detonates as soon as the scan queues one valid target or the mine is
    /// damaged.
    /// </summary>
    public override void update_unit()
    {        
        if (targetQueue.Count > 0 || combatData.hp<0)
        {
            GameObject effect = Instantiate(hitEffect, transform.position, transform.rotation);
            if (this.playerOwner == (int)CombatGameGlobals.UnitType.ALLY)
            {
                // The blast radius is 1.3 times the trigger radius, so a radius of 4 hits out to
                // 5.2. It targets the side opposite the mine's owner.
                effect.GetComponent<AOEBlast>().initialize_blast(blastRadius * 1.3f, combatData.damage, (int)CombatGameGlobals.UnitType.ENEMY);
            }
            else
            {
                effect.GetComponent<AOEBlast>().initialize_blast(blastRadius * 1.3f, combatData.damage, (int)CombatGameGlobals.UnitType.ALLY);
            }
            Destroy(this.gameObject);
        }
    }
}
