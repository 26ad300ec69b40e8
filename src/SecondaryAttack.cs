using UnityEngine;

[System.Serializable]
public class SecondaryAttack : BehaviorNode
{
    public GameObject[] muzzle; //The GameObject that holds the Muzzle position. In GameObject cannon the anchor at there is named Muzzle
    public GameObject projectile; //The Prefab of the projectile that you will be instantiating.   

    private float fireTraker;

    public GameObject turret;
    public GameObject muzzleEffect; //New muzzle effect to be instantiated

    public CharacterBaseBehavior myTarget;

    private bool resetSequence;
    private bool fireStatePlayed;
    private float reloadTracker;
    private bool aimSequenceInitialized; //Bool used for initializing aim sequence of this unit. All units with basic attacks must have these groups of animations 
    //AttackStart(aim), attackLoopStart(idle transition to attack when its playing), attackLoop(attack loop), attackEnd (Attack Reset to Idle)

    int unitCtr;
    int curStateCtr;
    public float rangeModifier = 1f;
    public float damageModifier = 1f;
    public float turnSpeedMultiplier = 1f; //Used for sharing units turn speed modifiers to respond to faster face to attackings

	/// <summary>
    /// Rotates the turret towards the target. Returns true once the turret faces the target within 10 degrees.
    /// </summary>
    private bool rotate_to_target()
    {
        if (myTarget != null)
        {
            //set new target
            Vector3 originPos = turret.transform.position;
            // The origin is lifted to the target's height and forward is flattened, so only
            // horizontal aim counts and height differences are ignored.
            originPos.y = myTarget.transform.position.y;
            Vector3 forwardVector = turret.transform.forward;
            forwardVector.y = 0;


            // The turret accepts 10 degrees, much looser than the 1 degree used for the body.
            if (Mathf.Abs(Vector3.Angle(forwardVector, (myTarget.transform.position - originPos).normalized)) <= 10)
            {
                return true;
            }

            //Direction to the Target
            Vector3 directionToTarget = myTarget.transform.position - originPos;
            Quaternion rotation = Quaternion.LookRotation(directionToTarget.normalized);

            // The Slerp factor is the turn speed, scaled by turnSpeedMultiplier and converted to
            // radians, times deltaTime: a share of the remaining turn per frame.
            turret.transform.rotation = Quaternion.Slerp(turret.transform.rotation, rotation, (baseCharacter.combatData.turnSpeed * turnSpeedMultiplier * Mathf.PI / 180) * Time.deltaTime);

        }
        return false;
    }

    public override void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        base.install_node(inBaseCharacter);
        //when installed, the animator's attack start is already called and playing
    }


    public override void initialize_node()
    {
        base.initialize_node();
    }

    /// <summary>
    /// This is used for the aim sequence for when the reloadtracker is finished, the attack will commence
    /// </summary>
    /// <returns></returns>
    private bool aim_sequence()
    {
        // Without an Animation component the aim is complete at once and firing starts on the next
        // tick.
        if (turret.GetComponent<Animation>() == null)
            return true;
        if (!aimSequenceInitialized) //While the aim sequence attackStart animation hasn't been played yet
        {
            if (turret.GetComponent<Animation>() != null)
            {
                // attackaim is optional. Without it, the next call finds it not playing and goes
                // straight to rotating.
                if (turret.GetComponent<Animation>()["attackaim"] != null)
                {
                    turret.GetComponent<Animation>().CrossFade("attackaim",0.1f); //This will be played when the attack preloading has not been checked yet
                }
            }
            aimSequenceInitialized = true; //Sets to timer set is done
            return false; //Attack loop going
        }
        else if (aimSequenceInitialized && turret.GetComponent<Animation>().IsPlaying("attackaim")) /*if the attack preloading has been check is finisher*/
        {
            rotate_to_target();
            //Rotation costumized to target
            return false;
        }
        else if (!rotate_to_target()) /*if the attack preloading has stopped checking*/
        {
            // idle starts only when no clip is playing, so it does not cut into another clip.
            if (turret.GetComponent<Animation>() != null && !turret.GetComponent<Animation>().isPlaying)
            {
                turret.GetComponent<Animation>().CrossFade("idle",0.1f);
            }
            


            return false; //throw false
        }


        return true;
    }

    /// <summary>
    /// This is where the firerate, projectile spawn, etc is also done. If body no longer shoots and the legs continue rotating, the general handles this
    /// </summary>
    private void fire_loop()
    {
        bool rotationCheck = rotate_to_target();
        //reloadTime functions like a fire rate. Once it is up then it will begin its firing sequence.
        if ((reloadTracker < Time.time && rotationCheck))
        {
            if (turret.GetComponent<Animation>() != null)
            {
                turret.GetComponent<Animation>().CrossFade("attackfire",0.1f);

            }

            //Instantiates a projectile that flies somewhere towards the enemy
            for (int muzzleCtr = 0; muzzleCtr < muzzle.Length; muzzleCtr++)
            {
                GameObject torpedo = MonoBehaviour.Instantiate(projectile, muzzle[muzzleCtr].transform.position, muzzle[muzzleCtr].transform.rotation);
                
                
                BaseWarhead projectileScript = torpedo.GetComponent<BaseWarhead>();
                projectileScript.initialize_projectile(myTarget, baseCharacter, damageModifier);


                if (projectileScript.propulsionScript.isLinear)
                {
                    muzzle[muzzleCtr].transform.LookAt(myTarget.GetComponent<Collider>().bounds.center);
                    torpedo.transform.position = muzzle[muzzleCtr].transform.position;
                    torpedo.transform.rotation = muzzle[muzzleCtr].transform.rotation;
                }

                if (muzzleEffect != null)
                {
                    GameObject muzzFX = MonoBehaviour.Instantiate(muzzleEffect, muzzle[muzzleCtr].transform.position, muzzle[muzzleCtr].transform.rotation);
                    // Parented to the muzzle so the effect follows the turret as it turns.
                    muzzFX.transform.SetParent(muzzle[muzzleCtr].transform);
                }
               
            }

            reloadTracker = Time.time + baseCharacter.combatData.reloadTime;
        }
        else if (turret.GetComponent<Animation>() != null && !turret.GetComponent<Animation>().IsPlaying("attackfire"))
        {
            turret.GetComponent<Animation>().Play("aimloop");
        }
    }

    //Searches for a new valid target when the current one is lost or dead.
    private void find_target()
    {
        if (myTarget == null || myTarget.combatData.hp <= 0)
        {
            //Search for units within THIS UNIT's Range
            unitCtr = UnityEngine.Random.Range(0, baseCharacter.targetQueue.Count);

            //If the index item is not null, and its still alive
            //If within the range of this unit, take it as the target
            if (baseCharacter.targetQueue.Count > 0 && baseCharacter.targetQueue.Count > unitCtr && baseCharacter.targetQueue[unitCtr] != null && baseCharacter.targetQueue[unitCtr].combatData.hp > 0 &&  GameData.get_actual_dis(baseCharacter.gameObject,baseCharacter.targetQueue[unitCtr].gameObject) <= baseCharacter.combatData.range*rangeModifier)
            {
                myTarget = baseCharacter.targetQueue[unitCtr];
                // A new target restarts the aim sequence.
                curStateCtr = 0;
            }
               //If the index exceeds the list, pick again
            else if (baseCharacter.targetQueue.Count <= unitCtr)
            {
                unitCtr = UnityEngine.Random.Range(0, baseCharacter.targetQueue.Count);
            }

            //If lost, replace
            else if (baseCharacter.targetQueue[unitCtr] == null || baseCharacter.targetQueue[unitCtr].combatData.hp <= 0)
            {
                // This removes the entry from baseCharacter's shared targetQueue, which other
                // nodes read too.
                baseCharacter.targetQueue.RemoveAt(unitCtr);
                unitCtr = UnityEngine.Random.Range(0, baseCharacter.targetQueue.Count);
            }
        }
    }


    /// <summary>
    /// Main attack loop. Runs when target is found. Else go back to aim until target is found
    /// </summary>
    /// <returns></returns>
    public override bool run_behavior_node()
    {
        find_target();



        if (myTarget != null)
        {
            if(myTarget.combatData.hp <= 0)
                myTarget = null;
        }



        if (myTarget != null)
        {
            //Checks if target leaves
            if (GameData.get_actual_dis(baseCharacter.gameObject, myTarget.gameObject) > baseCharacter.combatData.range * rangeModifier)
            {
                myTarget = null;
            }
            if (curStateCtr == 0)
            {
                if (aim_sequence())
                {
                    curStateCtr++;
                }
            }
            else
            {
                fire_loop();
            }
        }
        else if (this.turret.GetComponent<Animation>() != null && !this.turret.GetComponent<Animation>().isPlaying)
        {
            turret.GetComponent<Animation>().CrossFade("idle", 0.2f);
        }
        // This node never reports finished.
        return false;
    }






}
