using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VariableAttackBehavior : MonoBehaviour 
{
    [System.Serializable]
    public struct AttackVariable
    {
        public string attackID;
        public GameObject projectile; //Bullet
        public GameObject muzzle;
        public GameObject muzzleEffect;
        public UnitData.AttackInfo attackInfo;
        public List<AttackAnimationData> attackAnimationData; //Animation play order
    }
    

    [System.Serializable]
    public struct AttackAnimationData
    {
        public AnimationClip animationList;
        public bool attackFrame;
    }


    public List<AttackVariable> attackList;
    private CharacterBaseBehavior characterRef;
    private Queue<AttackVariable> validAtkList; //Valid attacks enqueued
    private AttackVariable curAttack; //Current attack used
    private int currentAtkPhase; //The current attack phase this unit is in, each moving onto a new animationData, etc
    private float attackRestTime;
    private bool attackValid = true;

    /// <summary>
    /// Coroutine for attacking
    /// </summary>
    /// <param name="animationData"></param>
    /// <returns></returns>
    private IEnumerator run_attack_sequence(AttackAnimationData animationData)
    {
        // Each step's clip plays with WrapMode.Loop; the step ends when is_playing turns false.
        GetComponent<CharacterAnimator>().play_animation_clip(animationData.animationList.name, WrapMode.Loop, .1f);

        if (animationData.attackFrame)
        {
            // On an attack frame the projectile spawns at the start of the step, not at the end of
            // the clip.
            GameObject bullet = MonoBehaviour.Instantiate(curAttack.projectile, curAttack.muzzle.transform.position, curAttack.muzzle.transform.rotation);
            BaseWarhead projectileScript = bullet.GetComponent<BaseWarhead>();

            projectileScript.initialize_projectile(characterRef.targetLockedOn, characterRef, 1f);


            if (projectileScript.propulsionScript.isLinear)
            {
                curAttack.muzzle.transform.LookAt(characterRef.targetLockedOn.GetComponent<Collider>().bounds.center);
                bullet.transform.position = curAttack.muzzle.transform.position;
                bullet.transform.rotation = curAttack.muzzle.transform.rotation;
            }

            if (curAttack.muzzleEffect != null)
            {
                GameObject muzzFX = MonoBehaviour.Instantiate(curAttack.muzzleEffect, curAttack.muzzle.transform.position, curAttack.muzzle.transform.rotation);
                // The effect is parented to the combat object, not the muzzle, so it stays where
                // it was fired.
                muzzFX.transform.SetParent(CombatBaseScript.combatObj.transform);
            }
            
        }


        while (GetComponent<CharacterAnimator>().is_playing())
        {
            yield return null;
        }
        
        currentAtkPhase++;

        //If there is another animationData in the phase, do this
        if (curAttack.attackAnimationData.Count > currentAtkPhase)
        {
            // Each step starts a new coroutine. abort_variable_attack_system's StopAllCoroutines
            // ends whichever step is current.
            StartCoroutine(run_attack_sequence(curAttack.attackAnimationData[currentAtkPhase]));
        }
        else //End sequence
        {
            // variableAtkActive is cleared only when no queued attacks remain; otherwise it stays
            // true.
            if (validAtkList.Count == 0)
            {
                characterRef.variableAtkActive = false; //When Attack is over, externally trigger another Attack
            }
                
            // attackValid stays false; run_variable_attack_system counts this rest down in seconds
            // before the next attack.
            attackRestTime = curAttack.attackInfo.reloadSpd;
        }
    }

    /// <summary>
    /// Populate lists. this is only done once during initial setup and run-time to refresh
    /// </summary>
    public void initialize_variable_attack_system(List<UnitData.AttackInfo> attackDataList)
    {
        characterRef = GetComponent<CharacterBaseBehavior>(); 



        if (attackDataList == null || attackDataList.Count == 0) //If this unit has no data, then disable it since no attack system available
        {
            characterRef.variableAtkSystem = false;
        }
        else
        {
            int ctr = 0;
            while (ctr < attackDataList.Count)
            {
                // Entries with no matching attackID are ignored. For a match, the struct is
                // copied, changed and written back, because the List indexer returns a copy.
                int indexID = attackList.FindIndex(x => x.attackID == attackDataList[ctr].attackID);

                if (indexID >= 0)
                {
                    AttackVariable tempStruct = attackList[indexID];
                    tempStruct.attackInfo = attackDataList[ctr];
                    attackList[indexID] = tempStruct;
                }
                ctr++;
            }
           

            // Every initialize empties the queue.
            validAtkList = new Queue<AttackVariable>();
            characterRef.variableAtkSystem = true;
        }
    }


    /// <summary>
    /// This can be used to check the validity of current attack. Hp of attack, and etc
    /// </summary>
    private void get_valid_attack()
    {
        //Keep on populating attacks, so that there is always an attack ready no matter what.
        if (characterRef.targetLockedOn != null)
        {
            // At most 3 attacks are queued, with one random pick per call. Picks are with
            // replacement, so the same attack can queue more than once.
            if (validAtkList.Count < 3)
            {
                int randIndex = Random.Range(0,attackList.Count);

                if (check_attack_validity(attackList[randIndex]))
                    validAtkList.Enqueue(attackList[randIndex]);
            }
        }
    }

    /// <summary>
    /// Checks whether an attack can be used. Every attack is currently valid.
    /// </summary>
    /// <param name="curAttack"></param>
    /// <returns></returns>
    private bool check_attack_validity(AttackVariable curAttack)
    {
        return true;
    }

    /// <summary>
    /// Only call after all individual attack readiness have checked their state, and we will start firing starting from closes to farthest
    /// </summary>
    private void start_attack_trigger()
    {
        // The queue must be non-empty (the caller checks this), and the attack needs at least one
        // animation step.
        curAttack = validAtkList.Dequeue();
        currentAtkPhase = 0;
        attackValid = false;
        characterRef.variableAtkActive = true;
        StartCoroutine(run_attack_sequence(curAttack.attackAnimationData[currentAtkPhase]));
    }

    /// <summary>
    /// Stops the running attack and clears the queued attacks
    /// </summary>
    public void abort_variable_attack_system()
    {
        StopAllCoroutines();
        validAtkList = new Queue<AttackVariable>(); //Whatever attack queued will be cleared the instant this is called
        characterRef.variableAtkActive = false;
        // Resetting attackValid lets the next tick start a new attack at once, with no rest.
        attackValid = true;
    }


    /// <summary>
    /// Non blocking loop run
    /// </summary>
    public void run_variable_attack_system()
    {
        //populate the attack list
        get_valid_attack();

       
        // Losing the target aborts only while an attack is running.
        if (characterRef.targetLockedOn == null && characterRef.variableAtkActive)
        {
            abort_variable_attack_system();
        }
        //Check if attack is valid
        else if (characterRef.targetLockedOn != null && attackValid)
        {
            if (validAtkList.Count > 0)
            {
                start_attack_trigger();
            }
        }
        else if (!attackValid && attackRestTime > 0)
        {
            attackRestTime -= Time.deltaTime;
            if (attackRestTime <= 0)
            {
                attackValid = true;
            }
            GetComponent<CharacterAnimator>().play_animation_clip("idle", WrapMode.Loop, .1f);
        }
    }
}
