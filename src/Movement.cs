using UnityEngine;

/// <summary>
/// ONLY USED FOR UNITS THAT JUST CANNOT ATTACK AND SIMPLY MOVES FORWARD
/// </summary>
[System.Serializable]
public class Movement : BehaviorNode
{

    private CharacterBaseBehavior target;

    private Quaternion spawnPtDirection; //spawnpoint direction which is conveniently.. the base direction of the faction's base or unit's starting rotation

    public override void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        base.install_node(inBaseCharacter);
        // The rotation at install time becomes the fixed travel heading.
        spawnPtDirection = charController.transform.rotation;
    }

    public override bool run_behavior_node()
    {
        // Unity's Quaternion equality allows a small tolerance; RotateTowards below reaches the
        // heading once the remaining angle fits in one step.
        if (baseCharacter.transform.rotation == spawnPtDirection)
        {
            // Example: moveSpeed 3 with initMoveSpeed 6 gives 0.5, and a moveAnimationSpdMod of 2
            // brings it to 1.0. A mod of 0 is ignored.
            float animationMod = baseCharacter.combatData.moveSpeed / baseCharacter.combatData.initMoveSpeed;

            if (baseCharacter.combatData.moveAnimationSpdMod != 0)
            {
                animationMod *= baseCharacter.combatData.moveAnimationSpdMod;
            }


            //Add the animator if the unit is missing it
            if (baseCharacter.GetComponent<CharacterAnimator>() == null)
            {
                baseCharacter.gameObject.AddComponent<CharacterAnimator>().InitVariable();
            }

            baseCharacter.GetComponent<CharacterAnimator>().change_move_speed(animationMod);

            // Snaps onto the heading exactly, since the equality check above allows a small
            // tolerance.
            baseCharacter.transform.rotation = spawnPtDirection;
            baseCharacter.transform.Translate(Vector3.forward * baseCharacter.combatData.moveSpeed * Time.deltaTime);
            baseCharacter.GetComponent<CharacterAnimator>().play_animation_clip("moveloop", WrapMode.Loop, .1f);
        }
        else
            baseCharacter.transform.rotation = Quaternion.RotateTowards(charController.transform.rotation, spawnPtDirection, baseCharacter.combatData.turnSpeed * Time.deltaTime);
        
        // This node never reports finished.
        return false;
    }
    
}
