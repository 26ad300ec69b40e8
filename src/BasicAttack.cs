using UnityEngine;

//On the set point this node hosts the projectile and shoots it at the enemy
/*
 * Behavior Sequence
_____________
1. Play Attack Start Animation.. Stay here while transition does not finish
2. Start Attack Loop (Should start repeating, each time this completes it can search for a new target if needed
3. Rotation loop is best used with FireRate and Reload Time. No rotation needed for set point but we may want to have it (missiles, 
    but this is only for secondary guns. Primary guns can never change target until out of bullet) Currently if target is lost, attack is finished, and goes back to other animations.
4. Play Attack End Animation.. Stay here till Animation is finished.
*/
[System.Serializable]
public class BasicAttack : BehaviorNode {

    public bool randomMuzzleFire;
    public GameObject muzzle; //The GameObject that holds the Muzzle position. In GameObject cannon the anchor at there is named Muzzle
    public System.Collections.Generic.List<GameObject> additionalMuzzle; //The GameObject that holds the Muzzle position. In GameObject cannon the anchor at there is named Muzzle
    public GameObject projectile; //The Prefab of the projectile that you will be instantiating.  

    public GameObject muzzleEffect; //New muzzle effect to be instantiated
    private GameObject chosenMuzzle;

    private CharacterBaseBehavior myTarget;
    [HideInInspector]
    public int bulletTracker = 0; //Track the number of bullets 



    private bool resetSequence;
    private bool aimSequenceInitialized; //Bool used for initializing aim sequence of this unit. All units with basic attacks must have these groups of animations 
    //AttackStart(aim), attackLoopStart(idle transition to attack when its playing), attackLoop(attack loop), attackEnd (Attack Reset to Idle)


    private float reloadTracker;



    /// <summary>
    /// Phase values: 0 aims, 1 fires, 2 plays the reset. initialize_node sets it back to 0.
    /// </summary>
    private int currentAttackPhase; //This is the starting phase, AimSequence Phase


    /// <summary>
    /// Assign a new target for this unit to attack or sooner follow
    /// </summary>
    /// <param name="newTargetAssignment"></param>
    public void assign_new_target(CharacterBaseBehavior newTargetAssignment)
    {
        myTarget = newTargetAssignment;
    }

    /// <summary>
    /// This is used when the reset sequence is over, transition ends been fulfilled
    /// </summary>
    /// <returns></returns>
    private bool reset_sequence()
    {
        // The call that starts the attackend clip always returns false. Only a later call, once
        // the animator is no longer in attackend, returns true.
        if (!resetSequence)//Attach reset sequence hasn't played yet
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("attackend", WrapMode.Once, .2f);
            resetSequence = true;
        }
        else if (resetSequence && !baseCharacter.GetComponent<CharacterAnimator>().compare_state("attackend"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This is used to aim sequence, when the transition to aim position is done and the actually aiming is started
    /// </summary>
    /// <returns></returns>
    private bool aim_sequence()
    { 
        // The first call only starts attackaim. While attackaim plays, the unit turns but is not
        // done. After that the aim is done once rotate_to_target reports facing within 1 degree;
        // until then aimloop plays.
        if (!aimSequenceInitialized) //While the aim sequence attackStart animation hasn't been played yet
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("attackaim", WrapMode.Once, .1f);
            aimSequenceInitialized = true; //Sets to timer set is done
            return false;
        }
        else if (aimSequenceInitialized && baseCharacter.GetComponent<CharacterAnimator>().compare_state("attackaim")) /*if the attack preloading has been check is finisher*/
        {
            rotate_to_target();
            return false;
        }
        //Rotation costumized to target
        else if (!rotate_to_target()) /*if the attack preloading has stopped checking*/
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("aimloop", WrapMode.Loop, .1f);
            return false;
        }
        return true;
    }

    public void reload_reset()
    {
        reloadTracker = 0;
    }

    /// <summary>
    /// This is where the firerate, projectile spawn, etc is also done. If body no longer shoots and the legs continue rotating, the general handles this
    /// </summary>
    private void fire_loop()
    {
        // Rotation runs before the reload check, so the unit keeps turning between shots. A shot
        // needs both the reload to be over and the unit to be facing within 1 degree.
        bool rotationCheck = rotate_to_target();
        //reloadTime functions like a fire rate. Once it is up then it will begin its firing sequence.
        if (reloadTracker < Time.time && rotationCheck)
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("attackfire", WrapMode.Once, .1f);

            // The counter stops at zero; nothing in this method stops firing when it reaches zero.
            if (bulletTracker > 0)
                bulletTracker--;
            GameObject bullet=null;

            // Must run before Instantiate, because this call is what sets chosenMuzzle.
            choose_muzzle();
           

            //Instantiates a projectile that flies somewhere towards the enemy
            try
            {
                // The catch logs which of projectile or chosenMuzzle was null, then logs the
                // exception itself.
                bullet = MonoBehaviour.Instantiate(projectile, chosenMuzzle.transform.position, chosenMuzzle.transform.rotation);
            }
            catch (System.Exception e)
            {
                if (projectile == null)
                {
                    Debug.LogError("No projectile in unit: " + baseCharacter.unitData.myData.unitName);

                }

                if (chosenMuzzle == null)
                {
                    Debug.LogError("Incorrect muzzle missing: " + baseCharacter.unitData.myData.unitName);
                }

                Debug.LogError(e);

            }


            BaseWarhead projectileScript = bullet.GetComponent<BaseWarhead>();

            if (baseCharacter.passiveAbility != null)
            {
                // Only the bullet from chosenMuzzle gets the stat modification data; the
                // additional muzzle bullets below are not given it.
                projectileScript.statModificationData = baseCharacter.passiveAbility.get_stat_mod_data();
            }


            projectileScript.initialize_projectile(myTarget, baseCharacter, 1f);


            // For linear projectiles the muzzle is pointed at the target collider's centre, and
            // the bullet is re-placed on it. The LookAt turn stays on the muzzle transform
            // afterwards.
            if (projectileScript.propulsionScript.isLinear)
            {
                chosenMuzzle.transform.LookAt(myTarget.GetComponent<Collider>().bounds.center);
                bullet.transform.position = chosenMuzzle.transform.position;
                bullet.transform.rotation = chosenMuzzle.transform.rotation;
            }

            if (muzzleEffect != null)
            {
                MonoBehaviour.Instantiate(muzzleEffect, chosenMuzzle.transform.position, chosenMuzzle.transform.rotation);
            }

            // Random mode fires one bullet from one muzzle per shot. Otherwise every shot fires
            // from the main muzzle plus each additional muzzle, e.g. 3 bullets with 2 additional
            // muzzles.
            if (!randomMuzzleFire)
            {
                for (int muzzleCtr = 0; muzzleCtr < additionalMuzzle.Count; muzzleCtr++)
                {
                    bullet = MonoBehaviour.Instantiate(projectile, additionalMuzzle[muzzleCtr].transform.position, additionalMuzzle[muzzleCtr].transform.rotation);

                    projectileScript = bullet.GetComponent<BaseWarhead>();
                    projectileScript.initialize_projectile(myTarget, baseCharacter, 1f);


                    if (projectileScript.propulsionScript.isLinear)
                    {
                        additionalMuzzle[muzzleCtr].transform.LookAt(myTarget.GetComponent<Collider>().bounds.center);
                        bullet.transform.position = additionalMuzzle[muzzleCtr].transform.position;
                        bullet.transform.rotation = additionalMuzzle[muzzleCtr].transform.rotation;
                    }

                    if (muzzleEffect != null)
                    {
                        MonoBehaviour.Instantiate(muzzleEffect, additionalMuzzle[muzzleCtr].transform.position, additionalMuzzle[muzzleCtr].transform.rotation);
                    }
                }
            }

            // The next shot is allowed once Time.time passes this, e.g. a shot at 10 s with
            // reloadTime 2 allows the next at 12 s. reload_reset sets it to 0, allowing an
            // immediate shot.
            reloadTracker = Time.time + baseCharacter.combatData.reloadTime;
        }
        else if (!baseCharacter.GetComponent<CharacterAnimator>().compare_state("attackfire"))
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("aimloop", WrapMode.Once, .1f);
        }
       
    }

    private void choose_muzzle()
    {
        if (randomMuzzleFire)
        {
            System.Random gen = new System.Random();
            
            // The upper bound of Next is exclusive, so there are Count+1 outcomes and the value
            // Count stands for the main muzzle. With 2 additional muzzles, 0 and 1 pick those and
            // 2 picks the main one, each with a 1 in 3 chance.
            int chooseMuzzle = gen.Next(0,additionalMuzzle.Count+1);

            if (chooseMuzzle==additionalMuzzle.Count)
            {
                chosenMuzzle = muzzle;
            }
            else
            {
                chosenMuzzle = additionalMuzzle[chooseMuzzle];
            }
        }
        else
        {
            chosenMuzzle = muzzle; 
        }
    
    }

    private bool rotate_to_target(Vector3 targetPos)
    {
        // Within 1 degree counts as facing; it returns true without turning.
        float angleToTarget = Mathf.Abs(Vector3.Angle(baseCharacter.transform.forward, targetPos - baseCharacter.transform.position));
        
        if ((angleToTarget <= 1))
        {
            return true;
        }
        
        Vector3 directionToTarget = targetPos - baseCharacter.transform.position;
        Quaternion rotation = Quaternion.LookRotation(directionToTarget.normalized);

        // Example: turnSpeed 90 and deltaTime 0.02 give 1.8 degrees this frame. With 18 degrees
        // left, turnFraction is 0.1, so the Slerp covers those 1.8 degrees.
        float rotTurnSpd = baseCharacter.combatData.turnSpeed * Time.deltaTime; //turnSpeed is in degrees/second actually, so we need to adjust.

        //This calculation has to return a value between 0 and 1, inclusive
        float turnFraction = 1f;
        if (angleToTarget != 0)
            turnFraction = 1f * rotTurnSpd / angleToTarget;
        // The fraction is clamped so the last frame lands on the target rotation instead of
        // passing it.
        if (turnFraction > 1f)
            turnFraction = 1f;

        baseCharacter.transform.rotation = Quaternion.Slerp(baseCharacter.transform.rotation, rotation, turnFraction);
        return false;
    }

    private bool rotate_to_target()
    {
        // myTarget must not be null here; run_behavior_node sends a null target to phase 2 before
        // any phase that rotates.
        return rotate_to_target(myTarget.transform.position);

    }

    public override void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        base.install_node(inBaseCharacter);
        if (baseCharacter.GetComponent<CharacterAnimator>() != null)
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("attackaim", WrapMode.Loop, .1f);
        }
        else
        {
            // Units without a CharacterAnimator fall back to the legacy Animation component.
            baseCharacter.GetComponent<Animation>().Play("attackaim");
        }


    }


    public override void initialize_node()
    {
        base.initialize_node();
        // The target is re-read from targetLockedOn on every initialize. assign_new_target
        // overrides it only until the next initialize.
        myTarget = baseCharacter.targetLockedOn;

        aimSequenceInitialized = false;
        resetSequence = false;

        currentAttackPhase = 0;


    }

    public override bool run_behavior_node()
    {
        //failsafe
        if ((myTarget != null))
        {
            // This is checked every tick before the phase switch, so a dead or invalid target
            // sends any phase straight to reset. The general unit is exempt from CheckValidTarget.
            if ((myTarget.combatData.hp <= 0 || (myTarget != baseCharacter.generalUnit && !CharacterBaseBehavior.CheckValidTarget(baseCharacter,myTarget))))
            {
                currentAttackPhase = 2;
            }
        }
        else
            currentAttackPhase = 2;


        ///Once this is called, the order of events is relative to the current attack Phase. 
        ///Attack Phases 
        ///AimSequence = Start aiming
        ///Fire Loop = Starts firing when the aimSequence is finished
        ///Resetsequence = Resets the seuqnece to its original state
        if (currentAttackPhase == 0)
        {
            if (aim_sequence())
            {
                currentAttackPhase++;
            }
        }
        else if (currentAttackPhase == 1)
        {
            if (myTarget.combatData.hp <= 0)
            {
                // Clearing the flag makes reset_sequence start the attackend clip again.
                resetSequence = false;
                currentAttackPhase++;
            }
            else
            {
                fire_loop();
            }

        }
        else if (reset_sequence())
        {
          
            // The node reports finished only after attackend has stopped playing.
            return true;
        }

        return false;
    }



}
