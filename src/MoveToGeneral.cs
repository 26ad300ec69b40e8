using UnityEngine;

//This sequence runs when a unit is summoned and has no target. If no target is found then this goes to default node "MoveToGeneral"
//Run until a summoned unit is the appropriate distance away to the general
[System.Serializable]
public class MoveToGeneral : BehaviorNode {

    public override void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        base.install_node(inBaseCharacter);
    }

    public override void initialize_node()
    {
        base.initialize_node();
    }

    /// <summary>
    /// Uses the same turning as BasicAttack: the turnSpeed*deltaTime degrees for this frame,
    /// divided by the remaining angle and clamped to 1.
    /// </summary>
    private bool rotate_to_target(Vector3 generalPos)
    {
        float angleToGeneral = Mathf.Abs(Vector3.Angle(baseCharacter.transform.forward, generalPos - baseCharacter.transform.position));

        if ((angleToGeneral <= 1))
        {
            return true;
        }

        Vector3 directionToGeneral = generalPos - baseCharacter.transform.position;
        Quaternion rotation = Quaternion.LookRotation(directionToGeneral.normalized);

        float rotTurnSpd = baseCharacter.combatData.turnSpeed * Time.deltaTime; //turnSpeed is in degrees/second actually, so we need to adjust.

        float turnFraction = 1f;
        if (angleToGeneral != 0)
            turnFraction = 1f * rotTurnSpd / angleToGeneral;
        if (turnFraction > 1f)
            turnFraction = 1f;

        baseCharacter.transform.rotation = Quaternion.Slerp(baseCharacter.transform.rotation, rotation, turnFraction);
        return false;
    }
    
    //Rotate to general, then go towards general
    public override bool run_behavior_node()
    {
        // Facing within 1 degree: the node finishes when closer than range, otherwise it steps
        // forward.
        if (rotate_to_target(baseCharacter.generalUnit.transform.position))
        {
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("moveloop", WrapMode.Loop, .1f);
            float dis = GameData.get_actual_dis(baseCharacter.gameObject, baseCharacter.generalUnit.gameObject);

            if (dis < baseCharacter.combatData.range)
                return true;

            // Translate is in local space, so the unit moves along its current facing.
            baseCharacter.transform.Translate(Vector3.forward * baseCharacter.combatData.moveSpeed * Time.deltaTime);
        }
        else
        {
            // While still turning the unit also moves along its current facing, so its path
            // curves. This branch never returns true, so finishing needs the unit to face the
            // general.
            float dis = GameData.get_actual_dis(baseCharacter.gameObject, baseCharacter.generalUnit.gameObject);

            if (dis < baseCharacter.combatData.range)
                return false;
            baseCharacter.transform.Translate(Vector3.forward * baseCharacter.combatData.moveSpeed * Time.deltaTime);
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("moveloop", WrapMode.Loop, .1f);
        }
        
        return false;
    }

}
