/*
 * Shows the general's HP on a bar. After initialized_script stores the unit, Update divides hp by
 * maxHp each frame, clamps the result to the range 0 to 1 and passes it to the bar.
 * combat_red_flicker plays the fade-in effect and waits its duration, then plays the fade-out
 * effect and waits again; combatFlickerActive is true for the whole sequence.
 */
using UnityEngine;
using System.Collections;

public class GeneralStatusWindow : MonoBehaviour {

    private CharacterBaseBehavior generalAcc;
    private bool initialized;
    public CustomBarModifier hpBar;
    private int previousGeneralHP;

    public ImageAlphaModifier fadeInEffect;
    public ImageAlphaModifier fadeOutEffect;

    private bool combatFlickerActive;

    public void initialized_script(CharacterBaseBehavior generalUnit)
    {
        generalAcc = generalUnit;
        previousGeneralHP = generalAcc.combatData.maxHp;
        initialized = true;
    }

    void Update()
    {
        if (initialized)
        {
            // Multiplying by 1.0f forces float division, so 45 of 60 hp gives 0.75 instead of 0.
            float hpRatio = 1.0f * generalAcc.combatData.hp / generalAcc.combatData.maxHp;
            if (hpRatio < 0)
            {
                hpRatio = 0;
            }
            if (hpRatio > 1)
            {
                hpRatio = 1;
            }
            hpBar.update_bar(hpRatio);
        }
    }

    IEnumerator combat_red_flicker()
    {
        combatFlickerActive = true;
        float curTimer = 0;

        fadeInEffect.start_alpha_mod_effect();
        // The wait runs in scaled time, so a time scale of 0 holds the flicker at this step.
        while (curTimer < fadeInEffect.alphaModDuration)
        {
            curTimer += Time.deltaTime;
            yield return null;
        }
        fadeOutEffect.start_alpha_mod_effect();
        curTimer = 0;
        while (curTimer < fadeOutEffect.alphaModDuration)
        {
            curTimer += Time.deltaTime;
            yield return null;
        }
        combatFlickerActive = false;
    }
}
