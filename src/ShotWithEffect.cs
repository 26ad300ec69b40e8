using UnityEngine;

public class ShotWithEffect : BaseWarhead {
    //Reference needed to instantiate the ability that the unit literally things up when it collides with them
    public BaseAbilityEffect effectObject;

    public override void OnCollisionEnter(Collision curCollision)
    {
        // A blocked or off-target collision leaves the shot alive.
        bool validHit = true;

        //Makes sure that the game object this hits is the same as the target chosen
        if (target != null && curCollision.collider.gameObject == target.gameObject)
        {
            //Checks ability.ValidHit to see if the target has an ability that would change this projectiles behavior
            //such as an invulnerability skill

            if (target.unitAbility != null && target.runAbility)
            {
                // The target's ability can veto the hit only while runAbility is set.
                validHit = target.unitAbility.valid_hit(this);
            }

            //If this shot is able to hit the target it removes hp based on the weapons damage
            if (validHit)
            {
                // Every target is assumed to carry a DamageCalculator.
                target.GetComponent<DamageCalculator>().apply_damage(this);

                //Apply effect based on if its a ground pounder or not
                if (target.GetComponent<BaseGeneral>() == null)
                {
                    Debug.Log("No GeneralData Found");
                    //Instantiates the designated ability inside this weapon prefab
                    BaseAbilityEffect aEObj = Instantiate(effectObject, target.transform.position, target.transform.rotation);
                    // Here initialize_effect runs before install_effect, the opposite of the order
                    // AOEStun uses.
                    aEObj.initialize_effect();
                    aEObj.install_effect(target);

                    //This line sets the unit to hit as the parent of the prefab,
                    //So that it moves around the unit, according to its position value
                    aEObj.transform.SetParent(target.transform);
                }

                //This line allows the shot to modify the target's statistics by its getters and setters
                if (statModificationData.abilityID != null)
                {
                    // Only shots whose statModificationData has an abilityID apply a modifier.
                    target.GetComponent<DamageCalculator>().apply_stat_modifier(statModificationData);
                }

                //Destroys the missile that it has successfully hit the target
                Destroy(this.gameObject);
            }
        }
    }
}
