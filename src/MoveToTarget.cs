/*
 * Drives a unit toward its locked-on target each frame. It first turns in place until it faces the
 * target within one degree, then walks forward, and it reports completion once inside combat range
 * or when the target is gone.
 */
using UnityEngine;


[System.Serializable]
public class MoveToTarget : BehaviorNode {

    private bool rotate_to_target()
    {
        if (Mathf.Abs(Vector3.Angle(baseCharacter.transform.forward, baseCharacter.targetLockedOn.transform.position - baseCharacter.transform.position)) <= 1)
        {
            return true;
        }

        //Direction to the Target
        Vector3 directionToTarget = baseCharacter.targetLockedOn.transform.position - baseCharacter.transform.position;
        Quaternion rotation = Quaternion.LookRotation(directionToTarget.normalized);

        // The blend fraction is turnSpeed converted to radians times frame time; for example, 90
        // at 0.02 s gives about 0.031 of the remaining arc per frame.
        baseCharacter.transform.rotation = Quaternion.Slerp(baseCharacter.transform.rotation, rotation, (baseCharacter.combatData.turnSpeed * Mathf.PI/180) * Time.deltaTime);
        return false;
    }

    //Move forward towards target
    public override bool run_behavior_node()
    {
        baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("moveloop", WrapMode.Loop, .1f);

        // This check comes before rotating, because rotate_to_target reads the target's transform.
        if (baseCharacter.targetLockedOn == null)
        {
            return true;
        }
        
        // The unit moves only while facing the target, so it never translates during a turn.
        if (rotate_to_target())
        {
            //Direction to the Target
            Vector3 moveToTarget = baseCharacter.targetLockedOn.transform.position - baseCharacter.transform.position;
            float distance = moveToTarget.magnitude;


            if (distance < baseCharacter.combatData.range)
                return true;

            baseCharacter.transform.Translate(Vector3.forward * Time.deltaTime * baseCharacter.combatData.moveSpeed);
        }


        return false;
    }
}
