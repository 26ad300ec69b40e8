/*
 * Base timer for abilities that last abilityDuration seconds from initialize_ability; run_ability
 * reports true once that time has passed. Buff effects read abilityDuration and maxStackCount to
 * label their modifier bundles.
 */
using UnityEngine;

public class TimeBasedAbility : BaseAbility {

    public float abilityDuration; //use this when determining duration
    public int maxStackCount;
    private float abilityTimeTracker; //use this when running the behavior

    public override void initialize_ability()
    {
        base.initialize_ability();
        abilityTimeTracker = Time.time + abilityDuration;
    }

    public float get_remaining_ratio()
    {
        // Gives the fraction of the duration still left: 4 seconds left of 10 gives 0.4. Past the
        // end, or with a zero duration, it returns 0 without dividing.
        if (abilityTimeTracker > Time.time)
        {
            return (abilityTimeTracker - Time.time) / abilityDuration;
        }
        else
        {
            return 0;
        }
    }

    public override bool run_ability()
    {
        if(abilityTimeTracker < Time.time)
        {
            return true;
        }
        return false;
    }

    public override void deactivate_ability()
    {
        base.deactivate_ability();
    }
}
