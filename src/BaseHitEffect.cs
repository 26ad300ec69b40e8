/*
 * Base for hit effects: initialize_special_effect stores the target and owner data for subclasses,
 * and the collision and per-frame hooks do nothing until overridden.
 */
using UnityEngine;

public class BaseHitEffect : MonoBehaviour {
    public struct HitEffectData
    {
        public CharacterBaseBehavior target;
        public int targetRef;
        public CharacterBaseBehavior owner;
        public int ownerRef;
    }

    protected HitEffectData hitEffectStore;

    public virtual void initialize_special_effect(HitEffectData hitData)
    {
        hitEffectStore = hitData;
    }

    public virtual void OnCollisionEnter(Collision curCollision) { }

    public virtual void Update() { }
}
