/*
 * Default effect hooks that BaseAbility drives: install stores the owning character for
 * subclasses, hit and run report success, and initialize and deactivate do nothing until
 * overridden.
 */
using UnityEngine;

public class BaseAbilityEffect: MonoBehaviour {

    public bool specialDefense;
    protected CharacterBaseBehavior character;

    public virtual bool hit_effect(BaseWarhead hitObj)
    {
        return true;
    }

    public virtual void install_effect(CharacterBaseBehavior baseCharacterBehavior)
    {
        character = baseCharacterBehavior;
    }

    public virtual bool run_effect()
    {
        return true;
    }

    //Called before actual ability activation
    public virtual void initialize_effect()
    {
    }

    public virtual void deactivate_effect()
    {
    }
}
