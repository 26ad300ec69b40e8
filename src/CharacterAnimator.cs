/*
 * Gives one set of calls for speed, state checks and clip playback over whichever of an Animator
 * or legacy Animation component sits on this object. Each method uses the Animator when one is
 * present and falls back to the Animation otherwise.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour {
    //Grab our animator reference
    public Animator animatorRef;
    public Animation animationRef;

    public void InitVariable()
    {
        animatorRef = gameObject.GetComponent<Animator>();
        animationRef = gameObject.GetComponent<Animation>();
    }

    /// <summary>
    /// Start throws if the object has neither component, so a missing animation setup fails at
    /// startup instead of at first use.
    /// </summary>
    void Start ()
    {
        animatorRef = gameObject.GetComponent<Animator>();
        animationRef = gameObject.GetComponent<Animation>();

        if (animatorRef == null)
        {
            if(animationRef == null)
            {
                throw new System.ArgumentNullException("Animation component for " + gameObject.name + " cannot be null");
            }
        }
	}

    public void change_move_speed(float speed)
    {
        // Looks both components up again if neither is set yet, such as when this is called before
        // Start or InitVariable.
        if(animatorRef == null && animationRef == null)
        {
            animatorRef = gameObject.GetComponent<Animator>();
            animationRef = gameObject.GetComponent<Animation>();
        }

        if(animatorRef != null)
        {
            animatorRef.SetFloat("animationSpeed", speed);
        }
        else if(animationRef != null)
        {
            // The legacy path only adjusts a clip named "moveloop" and logs if that clip is
            // absent.
            if (animationRef["moveloop"] == null)
            {
                Debug.Log("Moveloop animation clip does not exist!");
            }
            else
            {
                animationRef["moveloop"].speed = speed;
            }
        }
        else
        {
            Debug.LogError(gameObject.name + ": Both animation and animator is null!");
        }
    }

    public bool compare_state(string clip)
    {
        if(animatorRef != null)
        {
            Debug.Log(animatorRef.GetCurrentAnimatorStateInfo(0).IsName(clip));
            return animatorRef.GetCurrentAnimatorStateInfo(0).IsName(clip);
        }
        else
        {
            return animationRef.IsPlaying(clip);
        }
    }

    public bool is_playing()
    {
        if (animatorRef != null)
        {
            // For the Animator, layer 0 counts as finished only once normalizedTime is past 1 and
            // no transition is running. A looping state's normalizedTime keeps growing past 1, so
            // it reports not playing after its first cycle.
            return !(animatorRef.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !animatorRef.IsInTransition(0));
        }
        else
        {
            return animationRef.isPlaying;
        }
    }

    public void play_animation_clip(string clipName, WrapMode wrapMode, float crossFadeTime)
    {
        if(animatorRef != null)
        {
            // The Animator path ignores wrapMode and crossFadeTime; only the legacy path uses
            // them.
            animatorRef.Play(clipName);
        }
        else if(animationRef != null)
        {
            animationRef[clipName].wrapMode = wrapMode;
            animationRef.CrossFade(clipName, crossFadeTime);
        }
    }
}
