/*
 * Marks a target and redirects living units owned by ownerRef that touch this area so that they
 * move to attack that target. Initialization shows an indicator on the target and must run before
 * any collision, because it also fetches the audio source. Each touching object is handled once.
 * The area sinks slowly and destroys itself after duration seconds, or as soon as a matching unit
 * touches it after the stored target has become null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetUnit : BaseHitEffect {
    public float effectRadius;
    public GameObject targetIndicator;
    public GameObject attackerIndicator;
    public float duration = 1.0f;
    private AudioSource myAudio;

    private List<GameObject> blastChecker = new List<GameObject>();

    public override void initialize_special_effect(HitEffectData hitEffect)
    {
        base.initialize_special_effect(hitEffect);
        // effectRadius multiplies the prefab's scale, so the collision area grows with it.
        this.transform.localScale = this.transform.localScale * (effectRadius);

        GameObject eObj = Instantiate(targetIndicator);
        eObj.GetComponent<TargetedIcon>().initialize_indicator(hitEffectStore.target.gameObject);
        myAudio = GetComponent<AudioSource>();
    }

    public override void OnCollisionEnter(Collision curCollision)
    {
        for (int contactPoint = 0; contactPoint < curCollision.contacts.Length; contactPoint++)
        {
            //Every object in range is checked once
            //AddRange within the blastChecker list that will be check each blast hit to insure it only hits once per effect
            if (!blastChecker.Contains(curCollision.contacts[contactPoint].otherCollider.gameObject))
            {
                blastChecker.Add(curCollision.contacts[contactPoint].otherCollider.gameObject);

                CharacterBaseBehavior target = curCollision.contacts[contactPoint].otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();
                if (target != null)
                {
                    // Only living units whose owner matches the stored ownerRef are redirected;
                    // other objects are still recorded in blastChecker and ignored afterwards.
                    if (target.combatData.hp > 0 && target.playerOwner == hitEffectStore.ownerRef)
                    {
                        if (hitEffectStore.target != null)
                        {
                            GameObject eObj = Instantiate(attackerIndicator);
                            eObj.GetComponent<TargetedIcon>().initialize_indicator(target.gameObject);
                            // Several units arriving together share one playback, because the
                            // sound restarts only when it is not already playing.
                            if (!myAudio.isPlaying)
                                myAudio.Play();
                            target.targetLockedOn = hitEffectStore.target;
                            target.modify_state(CharacterBaseBehavior.CharacterState.MOVE_TO_TARGET);
                        }
                        else
                        {
                            Destroy(this.gameObject);
                        }
                    }
                }
            }
        }
    }

    public override void Update()
    {
        // The area sinks along its local down axis at 0.1 units per second.
        this.transform.Translate(0.1f * Vector3.down * Time.deltaTime);

        // With the default duration of 1, the effect lasts about 60 frames at 60 fps.
        this.duration -= Time.deltaTime;
        if (this.duration <= 0)
            Destroy(this.gameObject);
    }
}
