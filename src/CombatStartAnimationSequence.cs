/*
 * Plays the two-part intro shown before a battle and reports progress through two public flags.
 * Start fills both portraits and launches part one: the borders slide in, then the generals, then
 * the logo, the versus mark and the start text, after which loadingSequence1Ended is set. The
 * caller then calls start_loading_sequence2, which removes the pieces in roughly reverse order and
 * sets loadingSequence2Ended. Every wait counts down Time.deltaTime frame by frame, so the intro
 * runs on scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatStartAnimationSequence : MonoBehaviour {
    public AdvTransformModifier topBorderTransform, bottomBorderTransform
                              , playerGeneralTransform, enemyGeneralTransform;

    public TargetScaleModifier logoScaleMod;
    public ImageAlphaModifier logoAlphaMod;

    public TargetScaleModifier vsScaleMod;
    public ImageAlphaModifier vsAlphaMod;

    public TargetScaleModifier battleScaleMod;
    public TextAlphaModifier battleAlphaMod;

    public GeneralDictionary generalDictionary;

    public Image playerPortrait, enemyPortrait;

    /// <summary>
    /// Set by CombatInitializer.load_ai_data. Start uses it to look up the enemy portrait.
    /// </summary>
    [HideInInspector]
    public string enemyGeneralID;

    public GameObject vsParticleEffect;

    /// <summary>
    /// Polled by CombatInitializer.Update, first to allow the tap that starts part two and then to
    /// hand over to combat.
    /// </summary>
    [HideInInspector]
    public bool loadingSequence1Ended,
                loadingSequence2Ended;


    public AudioSource windowSlideInSound, characterSlideInSound
                     , logoImpactSound, vsImpactSound, pressToStartImpactSound;

    



    public TargetScaleModifier battleStartZoomOut;
    public TextAlphaModifier battleStartFadeOut;

    public TargetScaleModifier vsZoomOut;
    public ImageAlphaModifier vsFadeOut;

    public TargetScaleModifier logoZoomOut;
    public ImageAlphaModifier logoFadeOut;

    public AdvTransformModifier playerCharacterZoomOut, enemyCharacterZoomout, bottomBorderZoomOut, topBorderZoomOut;

    

    public ImageAlphaModifier backgroundFadeOut;


    public AudioSource characterSlideOutSound, pressStartFadeOutSound, vsFadeOutSound, logoFadeOutSound;
















    // Use this for initialization
    void Start () {
        // A failed player portrait lookup is caught and logged, together with a check of which
        // step failed: no general list, a bad deck index or ID, or an unknown general. The intro
        // still runs after the failure.
        try{
            playerPortrait.sprite = generalDictionary.get_general_data(UserData.generals[UserData.mainDeckNum].generalID).GeneralFullBodySprite;
            
        }
        catch(System.Exception e){
            Debug.Log(e.StackTrace);
            
            if (UserData.generals == null){
                Debug.LogError("Player data not assigned!");
            }
            else if (UserData.mainDeckNum >= UserData.generals.Count || UserData.generals[UserData.mainDeckNum].generalID == null){
                Debug.LogError("GeneralID is null");

            }
            else if (generalDictionary.get_general_data(UserData.generals[UserData.mainDeckNum].generalID) == null){
                Debug.LogError("Failed to get general data");
            }
        }
        
        enemyPortrait.sprite = generalDictionary.get_general_data(enemyGeneralID).GeneralFullBodySprite;

        StartCoroutine(battle_start_animation_effect());
    }












    /// <summary>
    /// Each stage starts its effects and its sound, then waits. The border and general stages wait
    /// only on the top border's and the player general's durations, so their partners are not
    /// waited on separately. The logo and versus stages wait 0.15 s each and the start text waits
    /// 0.25 s.
    /// </summary>
    IEnumerator battle_start_animation_effect(){
        float timeDuration = topBorderTransform.timeDuration;


        topBorderTransform.start_movement_animation();
        bottomBorderTransform.start_movement_animation();
        windowSlideInSound.Play();

        // Because the countdown runs by frame delta, a stage may end up to one frame late.
        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }

        timeDuration = playerGeneralTransform.timeDuration;
        playerGeneralTransform.start_movement_animation();
        enemyGeneralTransform.start_movement_animation();
        characterSlideInSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }






        timeDuration = 0.15f;
        logoScaleMod.start_scale_animation();
        logoAlphaMod.start_alpha_mod_effect();
        logoImpactSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        timeDuration = 0.15f;
        vsAlphaMod.start_alpha_mod_effect();
        vsScaleMod.start_scale_animation();
        vsImpactSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        battleAlphaMod.start_alpha_mod_process();
        battleScaleMod.start_scale_animation();
        pressToStartImpactSound.Play();
        timeDuration = 0.25f;

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        // Set only after the last wait has finished.
        loadingSequence1Ended = true;
    }






    /// <summary>
    /// CombatInitializer calls this once, guarded by its own flag. A second call would start a
    /// second coroutine running alongside the first.
    /// </summary>
    public void start_loading_sequence2(){
        StartCoroutine(run_loading_sequence2());
    }








    /// <summary>
    /// Reverses part one. The start text, versus mark and logo take 0.15 s each, then both generals
    /// move for the player zoom-out's duration. A 0.25 s background fade follows before the end
    /// flag is set.
    /// </summary>
    public IEnumerator run_loading_sequence2(){
        vsParticleEffect.SetActive(true);
        float timeDuration = 0.15f;

        battleStartZoomOut.start_scale_animation();
        battleStartFadeOut.start_alpha_mod_process();
        pressStartFadeOutSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        timeDuration = 0.15f;

        vsZoomOut.start_scale_animation();
        vsFadeOut.start_alpha_mod_effect();
        vsFadeOutSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }






        timeDuration = 0.15f;

        logoZoomOut.start_scale_animation();
        logoFadeOut.start_alpha_mod_effect();
        logoFadeOutSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        timeDuration = playerCharacterZoomOut.timeDuration;
        playerCharacterZoomOut.start_movement_animation();
        enemyCharacterZoomout.start_movement_animation();
        characterSlideOutSound.Play();

        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }



        timeDuration = 0.25f;

        backgroundFadeOut.start_alpha_mod_effect();


        while (timeDuration > 0){
            timeDuration -= Time.deltaTime;
            yield return null;
        }






        loadingSequence2Ended = true;
    }


    public Combat1Tutorial combat1Tutorial;
}
