using UnityEngine;

//Turns the buff of the ability's other effects (AbilityEffectAttackBuff, AbilityEffectDefenseBuff, AbilityEffectMobilityBuff)
//into an aura: instead of the caster alone, every unit of the caster's side inside buffRadius gets it for the ability's
//duration (an AOEStatModifier that follows the caster).
public class AOEBuffAbilityEffect : BaseAbilityEffect
{
    public GameObject aoeModifierPrefab; //object with AOEStatModifier (and its SphereCollider, Rigidbody), of radius 1
    public float buffRadius = 1f;

    public void add_new_modifier(PassiveAbility.StatModData statData)
    {
        GameObject aoeObj = Instantiate(aoeModifierPrefab, character.transform.position, Quaternion.identity);
        aoeObj.transform.localScale = aoeObj.transform.localScale * buffRadius;
        aoeObj.transform.SetParent(character.transform);

        aoeObj.GetComponent<AOEStatModifier>().initialize_modifier_field(statData, character.playerOwner);
    }
}
