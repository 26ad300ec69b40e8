/*
 * Swaps the character's attack projectile on initialize and puts back the one saved at that moment
 * on deactivate, so the two calls must come in pairs.
 */
using UnityEngine;

public class SwapProjectile : BaseAbilityEffect {

    public GameObject specialProjectile;
    private GameObject prevProjectile;

    public override void initialize_effect()
    {
        prevProjectile = character.attackNode.projectile;
        character.attackNode.projectile = specialProjectile;
    }

    public override void deactivate_effect()
    {
        character.attackNode.projectile = prevProjectile;
    }
}
