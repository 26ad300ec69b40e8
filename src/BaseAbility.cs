using System.Collections.Generic;
using UnityEngine;

public class BaseAbility : MonoBehaviour
{
    [HideInInspector]
    public float aimRadius;

    [HideInInspector]
    public CharacterBaseBehavior baseChar;

    [HideInInspector]
    public GameObject abilityIndicator;

    [HideInInspector]
    public GameObject unitIndicator;

    public string abilityName;
    public string[] abilityDesList;
    public string abilityID;
    public Sprite buffIconDisplay;

    [TextArea(1, 5)]
    public string abilityDescription;

    public float abilityCD;

    public float initialCD;
    public bool instantCD;
    public Vector3 abilityIndicatorOffSet = Vector3.zero;

    [HideInInspector]
    public bool showIndicator = true;

    private BaseAbilityEffect[] abilityEffects;
    
    private bool usingAbility;
    
    // Use limit counters
    public int abilityUseLimit; // -1 means no limit
    private int abilityUseCtr;

    public int AbilityUseCtr
    {
        get { return abilityUseCtr; }
    }
    
    
    protected float timeTracker;
    private List<BaseAbilityEffect> specialDefenseList = new List<BaseAbilityEffect>();

    /// <summary>
    /// Every special-defense effect's hit_effect runs, even after one has returned false. The hit
    /// counts as valid only if all of them return true.
    /// </summary>
    public virtual bool valid_hit(BaseWarhead warhead)
    {
        bool valid = true;

        for(int counter = 0; counter < specialDefenseList.Count; counter++)
        {
            bool hitness = specialDefenseList[counter].hit_effect(warhead);

            if(valid == true)
            {
                valid = hitness;
            }
        }

        return valid;
        
    }
    
    //Declare main abilty effects
    public virtual void install_ability(CharacterBaseBehavior baseCharIn)
    {
        // The counter restarts at the limit on every install. With a limit of -1 it goes negative
        // as the ability is used, but the checks test abilityUseLimit first.
        abilityUseCtr = abilityUseLimit;
        //Set reference to main char
        baseChar = baseCharIn;

        // The first use waits for initialCD rather than abilityCD.
        timeTracker = initialCD;

        //Get list of Abilities
        abilityEffects = GetComponents<BaseAbilityEffect>();
        Debug.Log(gameObject.name);
        //Declare Abilities to main Char
        for (int a = 0; a < abilityEffects.Length; a++)
        {
            abilityEffects[a].install_effect(baseChar);
            Debug.Log("Installed ability " + abilityEffects[a].name);
            // Only effects flagged specialDefense take part in valid_hit.
            if(abilityEffects[a].specialDefense == true)
            {
                specialDefenseList.Add(abilityEffects[a]);
            }
        }

        //Instantiate the ability indicator and destroy after ability end
        
        if(showIndicator == true && baseChar.testActive == false)
        {
            //Instantiate the ability indicator and destroy after ability end
            abilityIndicator = Instantiate(abilityIndicator);
            abilityIndicator.transform.SetParent(baseChar.transform.parent);
            abilityIndicator.GetComponent<AbilityIndicator>().initialize_indicator(baseChar,abilityIndicatorOffSet);

            //Instantiate the unit indicator and destory when recalled

            baseChar.abilityReadyIndicator = Instantiate(unitIndicator);
            baseChar.abilityReadyIndicator.transform.position = baseChar.transform.position;
            baseChar.abilityReadyIndicator.transform.parent = baseChar.transform;
            baseChar.abilityReadyIndicator.SetActive(false);
        }
        else if (baseChar.testActive == true && abilityIndicator == null)
        {
            throw new System.Exception("Ability indicator not set!");
        }
    }

    // initialize the ability
    public virtual void initialize_ability()
    {
        for (int a = 0; a < abilityEffects.Length; a++)
        {
            abilityEffects[a].initialize_effect();
        }

        usingAbility = true;

        // The cooldown restarts when the ability is used. For abilities without instantCD,
        // deactivate_ability restarts it again at the end.
        timeTracker = abilityCD;

        abilityUseCtr -= 1;
    }

    public float TimeTracker
    {
        get
        {
            return timeTracker;
        }
    }

    // Returns the ratio value (1 means fully charged, 0 means empty)
    public float get_cooldown_ratio()
    {
        // With abilityCD 10 and timeTracker 4, the ratio is 0.6.
        return 1 - (timeTracker / abilityCD);
    }

    // Update the timetracker delayed by the firedelay
    public virtual bool update_ability()
    {
        // This is true when instantCD is set or the ability is not in use. With instantCD the
        // cooldown keeps ticking while the ability runs.
        if (instantCD || (!instantCD && usingAbility == false))
        {
            if (timeTracker <= 0)
            {
                // The ability is ready only when the timer has run out and uses remain.
                if ((abilityUseLimit == -1 || abilityUseCtr > 0))
                {
                    return true;
                }
            }

            // Once the uses are spent, the timer stops ticking and the ability stays unavailable.
            if ((abilityUseLimit == -1 || abilityUseCtr > 0))
            {
                timeTracker -= Time.deltaTime;
                return false;
            }
        }
        return false;
    }

    // Main body to run the ability. Returns true if all abilities ran properly, otherwise returns false
    public virtual bool run_ability()
    {
        // All effects run even after one fails. The result is false if any of them returned false.
        bool success = true;

        for (int a = 0; a < abilityEffects.Length; a++)
        {
            bool attempt = abilityEffects[a].run_effect();

            if(success == true)
            {
                success = attempt;
            }
        }

        return success;
    }

    // Deactivate and reactivate the ability
    // used at end of ability
    public virtual void deactivate_ability()
    {
        for (int a = 0; a < abilityEffects.Length; a++)
        {
            abilityEffects[a].deactivate_effect();
        }

        // Without instantCD, the cooldown counts from the end of the ability rather than its
        // start.
        if(!instantCD)
        {
            timeTracker = abilityCD;
        }

        usingAbility = false;
    }

    // Preactivate the ability before actually using it
    public virtual void activate_preinit_phase(PreactivationData customData)
    {

    }

    public virtual void preinit_phase(PreactivationData customData)
    {

    }

    public virtual void end_preinit_phase(PreactivationData customData)
    {

    }

    // Holds preactivation data
    public struct PreactivationData
    {
        public Vector3 position;
    }
}
