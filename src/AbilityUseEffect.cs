/*
 * Spawns the effect prefab at the character's position and rotation, then shifts it by the offset
 * along the new object's own axes.
 */
using UnityEngine;
public class AbilityUseEffect : BaseAbilityEffect 
{
    public GameObject abilityInitialzeEffect;
    public Vector3 abilityEffectPosOffset;

    public override void initialize_effect()
    {
        GameObject effectObj = Instantiate(abilityInitialzeEffect, character.transform.position, character.transform.rotation);
        effectObj.transform.Translate(abilityEffectPosOffset);
    }
}
