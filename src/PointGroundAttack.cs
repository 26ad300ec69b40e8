using UnityEngine;

//A general's ground attack (AimActivationAbility): once the player lets go of the aim circle,
//a blast of blastRadius hits the enemy units at that point, with the general's damage (times the blast's multiplier).
public class PointGroundAttack : BaseAbilityEffect
{
    public float blastRadius; //also the size of the aim circle
    public GameObject blastPrefab; //hit effect with an AOEBlast (or AOEStun, AbilityDot, ...), of radius 1

    public void custom_initialization(Vector3 targetPosition)
    {
        int targetUnitType = (int)CombatGameGlobals.UnitType.ENEMY;
        if (character.playerOwner == (int)CombatGameGlobals.UnitType.ENEMY)
        {
            targetUnitType = (int)CombatGameGlobals.UnitType.ALLY;
        }

        GameObject blast = Instantiate(blastPrefab, targetPosition, Quaternion.identity);
        if (CombatBaseScript.combatObj != null)
        {
            blast.transform.SetParent(CombatBaseScript.combatObj.transform.parent);
        }
        blast.GetComponent<AOEBlast>().initialize_blast(blastRadius, character.combatData.damage, targetUnitType);
    }
}
