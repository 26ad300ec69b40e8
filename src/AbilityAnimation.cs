/*
 * Plays a short ability banner: a portrait panel and a text panel slide in opposite directions
 * through three timed stages while the background, portrait and texts fade in and then out. Update
 * polls a flag in GameData.animationData each frame; when it is set, Update clears it, resets both
 * panels, loads the portrait and texts, and restarts the run_animation coroutine. Each stage moves
 * the panels between two stage transforms with a constant acceleration chosen so that the stage
 * ends on time. The panels and background are hidden again when the last stage finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AbilityAnimation : MonoBehaviour {
    /// <summary>
    /// Request filled in by other code through GameData.animationData; setting animationQueue to
    /// true asks Update to start one playback with these values.
    /// </summary>
    public struct AbilityAnimationData
    {
        public bool animationQueue;
        public Sprite unitPortrait;
        public string abilityName;
        public string unitName;
    }

    public GameObject spriteMover;
    public GameObject descriptionMover;
    public GameObject unitParticle;

    public Image characterPortrait;
    public Image backGround;

    /// <summary>
    /// The sprite panel travels stage1Pos to stage2Pos, then to stage3Pos, then to stage4Pos, one
    /// leg per stage. Each leg uses its own start velocity and duration.
    /// </summary>
    public Transform stage1Pos;
    public float initStage1Vel;
    public float stage1TimeDuration;

    public Transform stage2Pos;
    public float initStage2Vel;
    public float stage2TimeDuration;

    public Transform stage3Pos;
    public float initStage3Vel;
    public float stage3TimeDuration;

    public Transform stage4Pos;
    public float initStage4Vel;

    public GameObject specialParticleAnimation;

    public Text abilityText;
    public Text unitNameText;

    /// <summary>
    /// Start position of descriptionMover, captured on the first playback so that every later
    /// playback begins from the same spot. A zero vector means it has not been captured yet.
    /// </summary>
    Vector3 originalTextPos;

	// Update is called once per frame
	void Update ()
    {
	    // The flag is cleared at once, so each request starts exactly one playback.
	    if(GameData.animationData.animationQueue)
        {
            GameData.animationData.animationQueue = false;

            spriteMover.transform.position = stage1Pos.transform.position;

            if(originalTextPos.magnitude == 0.0f)
            {
                originalTextPos = descriptionMover.transform.position;
            }

            descriptionMover.transform.position = originalTextPos;

            characterPortrait.sprite = GameData.animationData.unitPortrait;
            // The portrait's texture is also put on the unit particle material, so the particles
            // show the same picture as the panel.
            unitParticle.GetComponent<ParticleSystemRenderer>().material.mainTexture = GameData.animationData.unitPortrait.texture;

            abilityText.text = GameData.animationData.abilityName;
            unitNameText.text = GameData.animationData.unitName;

            // Stopping any running playback first means a new request restarts the sequence
            // instead of leaving two coroutines moving the same panels.
            StopAllCoroutines();
            StartCoroutine(run_animation());
        }
    }

    /// <summary>
    /// Coroutine for the three stages. Stage 1 fades in while moving, stage 2 moves at full opacity
    /// with particles shown, and stage 3 fades out while moving. It then hides the panels and
    /// background.
    /// </summary>
    IEnumerator run_animation()
    {
        unitParticle.SetActive(false);
        specialParticleAnimation.SetActive(false);

        spriteMover.SetActive(true);
        descriptionMover.SetActive(true);
        backGround.gameObject.SetActive(true);

        Color colorModifier = backGround.color;
        Color portraitColor = characterPortrait.color;
        Color unitNameColor = unitNameText.color;
        Color unitAbilityNameColor = abilityText.color;

        // All four elements start fully transparent. Color is a struct, so each copy must be
        // assigned back to its .color before the change shows.
        float alphaMod = 0.0f;
        colorModifier.a = alphaMod;
        portraitColor.a = alphaMod;
        unitNameColor.a = alphaMod;
        unitAbilityNameColor.a = alphaMod;

        backGround.color = colorModifier;
        characterPortrait.color = portraitColor;
        unitNameText.color = unitNameColor;
        abilityText.color = unitAbilityNameColor;

        float distToTravel = (stage1Pos.position - stage2Pos.position).magnitude;
        Vector3 curMovDir = (stage2Pos.position - stage1Pos.position).normalized;

        float moveVel = initStage1Vel;
        float timeDuration = stage1TimeDuration;

        // Solves d = v0*T + 0.5*a*T^2 for a, so that a stage starting at speed v0 covers distance
        // d in time T. Example: d=10, v0=2, T=2 gives a=(10-4)/2=3, and 2*2+0.5*3*4=10.
        float acceleration = (distToTravel - (moveVel * timeDuration)) / (0.5f * timeDuration * timeDuration);

        while(timeDuration > 0.0f)
        {
            // Each frame moves by v*dt + 0.5*a*dt^2 and then adds a*dt to the speed. This is the
            // exact constant-acceleration step, so the distance covered does not depend on frame
            // rate.
            Vector3 finalMoveDir = (moveVel * Time.deltaTime + (0.5f * Time.deltaTime * Time.deltaTime * acceleration)) * curMovDir;
            spriteMover.transform.Translate(finalMoveDir);
            // The description panel receives the same step negated, so it moves the mirror-image
            // way.
            descriptionMover.transform.Translate(-finalMoveDir);

            distToTravel -= (finalMoveDir).magnitude;
            moveVel += acceleration * Time.deltaTime;

            // Alpha rises by dt/T each frame, reaching about 1 when stage 1's time runs out.
            // Example: T=0.5 at 60 fps adds about 0.033 per frame.
            alphaMod += (1.0f / stage1TimeDuration) * Time.deltaTime;
            colorModifier.a = alphaMod;


            colorModifier.a = alphaMod;
            portraitColor.a = alphaMod;
            unitNameColor.a = alphaMod;
            unitAbilityNameColor.a = alphaMod;

            backGround.color = colorModifier;
            characterPortrait.color = portraitColor;
            unitNameText.color = unitNameColor;
            abilityText.color = unitAbilityNameColor;

            timeDuration -= Time.deltaTime;

            yield return null;
        }

        // Stage 2 reuses the alpha left by stage 1 and does not change it.
        distToTravel = (stage2Pos.position - stage3Pos.position).magnitude;
        curMovDir = (stage3Pos.position - stage2Pos.position).normalized;

        moveVel = initStage2Vel;
        timeDuration = stage2TimeDuration;

        acceleration = (distToTravel - (moveVel * timeDuration)) / (0.5f * timeDuration * timeDuration);

        while (timeDuration > 0.0f)
        {
            Vector3 finalMoveDir = (moveVel * Time.deltaTime + (0.5f * Time.deltaTime * Time.deltaTime * acceleration)) * curMovDir;
            // The particle objects are turned on inside the loop, so they appear only once stage 2
            // has begun.
            specialParticleAnimation.SetActive(true);
            unitParticle.SetActive(true);

            spriteMover.transform.Translate(finalMoveDir);
            descriptionMover.transform.Translate(-finalMoveDir);

            distToTravel -= (finalMoveDir).magnitude;
            moveVel += acceleration * Time.deltaTime;


            timeDuration -= Time.deltaTime;

            yield return null;
        }

        distToTravel = (stage3Pos.position - stage4Pos.position).magnitude;
        curMovDir = (stage4Pos.position - stage3Pos.position).normalized;

        moveVel = initStage3Vel;
        timeDuration = stage3TimeDuration;

        acceleration = (distToTravel - (moveVel * timeDuration)) / (0.5f * timeDuration * timeDuration);

        while (timeDuration > 0.0f)
        {
            Vector3 finalMoveDir = (moveVel * Time.deltaTime + (0.5f * Time.deltaTime * Time.deltaTime * acceleration)) * curMovDir;
            spriteMover.transform.Translate(finalMoveDir);
            descriptionMover.transform.Translate(-finalMoveDir);

            distToTravel -= (finalMoveDir).magnitude;
            moveVel += acceleration * Time.deltaTime;

            // Mirrors the stage 1 fade, lowering alpha by dt/T3 per frame from its current value
            // toward zero.
            alphaMod -= (1.0f / stage3TimeDuration) * Time.deltaTime;
            colorModifier.a = alphaMod;

            colorModifier.a = alphaMod;
            portraitColor.a = alphaMod;
            unitNameColor.a = alphaMod;
            unitAbilityNameColor.a = alphaMod;

            backGround.color = colorModifier;
            characterPortrait.color = portraitColor;
            unitNameText.color = unitNameColor;
            abilityText.color = unitAbilityNameColor;

            timeDuration -= Time.deltaTime;

            yield return null;
        }

        // Hiding the panels and background ends the banner until the next request repositions and
        // reshows them.
        spriteMover.SetActive(false);
        descriptionMover.SetActive(false);
        backGround.gameObject.SetActive(false);
    }
}
