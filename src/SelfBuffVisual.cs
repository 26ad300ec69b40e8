/*
 * Visual side of a self buff. An optional looping effect is created once at install as a hidden
 * child of the character, shown on initialize_effect and hidden on deactivate_effect. Each prefab
 * in instantEffect is spawned once per initialize at the character's position with no rotation and
 * is not parented.
 */
using UnityEngine;

public class SelfBuffVisual : BaseAbilityEffect {

    public GameObject powerUpEffect;
    public GameObject[] instantEffect;

    public override void install_effect(CharacterBaseBehavior baseCharacterBehavior)
    {
        base.install_effect(baseCharacterBehavior);

        if(powerUpEffect != null)
        {
            powerUpEffect = Instantiate(powerUpEffect, character.transform.position, powerUpEffect.transform.rotation);
            powerUpEffect.transform.parent = character.transform;
            powerUpEffect.SetActive(false);
        }
      
    }

    public override void initialize_effect()
    {
        base.initialize_effect();

        if (powerUpEffect != null)
        {
            powerUpEffect.SetActive(true);
        }

        for(int ind = 0; ind < instantEffect.Length; ++ind)
        {
            Instantiate(instantEffect[ind], character.transform.position, Quaternion.identity);
        }
    }

    public override void deactivate_effect()
    {
        if (powerUpEffect != null)
        {
            powerUpEffect.SetActive(false);
        }
    }
}
