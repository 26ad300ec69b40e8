/*
 * Heals each given unit by healAmount percent of its max HP, capped at max HP. It spawns the
 * optional effect on each unit, then destroys the box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealBox : BaseBox
{
    // Healing value
    public float healAmount;

    // Healing Effect when healed
    public GameObject healEffect;

    private float healVal;

    public override void apply_box_effect(IList<CharacterBaseBehavior> unitApply)
    {
        for(int counter =0; counter <unitApply.Count; counter++)
        {
            // With maxHp 333 and healAmount 15 the heal is 49.95, truncated to 49.
            healVal = unitApply[counter].combatData.maxHp * healAmount / 100;
            unitApply[counter].combatData.hp += (int)healVal;
            if (unitApply[counter].combatData.hp > unitApply[counter].combatData.maxHp)
                unitApply[counter].combatData.hp = unitApply[counter].combatData.maxHp;
            if (healEffect!=null)
                Instantiate(healEffect, unitApply[counter].transform.position, Quaternion.identity);
        }

        // Destroyed after the loop, so one box heals every listed unit once.
        Destroy(this.gameObject);
    }
}
