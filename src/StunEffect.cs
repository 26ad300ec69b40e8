/*
 * Freezes a character by clearing its updateReady flag for duration seconds, then sets the flag
 * again and destroys this effect's GameObject. Only the first initialize_effect call arms the
 * stun; later calls leave the timer unchanged, and the timer starts at the next Update.
 */
using UnityEngine;
public class StunEffect : BaseAbilityEffect 
{
    public float duration;
    private float durationTracker;

    private bool targetFound;
    private bool initialized;

    public override void initialize_effect()
    {
        if(!initialized)
        {
            targetFound = true;
            initialized = true;
        }
    }

    private void Update()
    {
        if(targetFound)
        {
            character.updateReady = false;
            durationTracker = Time.time + duration;
            targetFound = false;
        }

        //remove stun status
        if(Time.time > durationTracker)
        {
            character.updateReady = true;
            Destroy(this.gameObject);
        }
    }
}
