/*
 * Drives a clickable ability bubble that floats at the top-left of one unit and is drawn by a
 * separate UI camera. initialize_indicator must run first, because it caches the renderers, the UI
 * camera (the main camera's first child) and the starting scale that Update relies on. Each frame
 * Update follows the unit, shows the bubble once a player unit's ability is ready, and fades it
 * out when the ability runs; use_ability is the click handler. The indicator destroys itself when
 * the unit is gone or its hp reaches zero, and it reports tutorial progress in UserData through
 * GlobalSystemMessage.
 */
using UnityEngine;
using System.Collections;

public class AbilityIndicator : MonoBehaviour {

    private CharacterBaseBehavior unitTracker;
    public GameObject trackerObject;

    private Camera uiCam;

    private Vector3 originalScale;

    private SpriteRenderer bubbleRenderer;
    private SpriteRenderer veinRenderer;

    private Vector3 offsetVal;

    private CharacterController myUnitController;

    private bool disableProcessActive;

    public void initialize_indicator(CharacterBaseBehavior characterScript, Vector3 posOffset)
    {
        Debug.Log("track indicator");
        offsetVal = posOffset;

        bubbleRenderer = trackerObject.GetComponent<SpriteRenderer>();
        veinRenderer = trackerObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();

        uiCam = Camera.main.gameObject.transform.GetChild(0).GetComponent<Camera>();

        //face towards Camera
        transform.rotation = uiCam.transform.rotation;
        // Copying the UI camera's rotation and then turning 180 degrees about world up leaves the
        // sprite facing that camera.
        transform.Rotate(180 * Vector3.up, Space.World);

        unitTracker = characterScript;
        originalScale = trackerObject.transform.localScale;
    }

    public void update_tracker_pos()
    {
        if(Camera.main != null)
        {
            if(myUnitController == null)
            {
                // Fetched lazily and cached on the first position update.
                myUnitController = unitTracker.GetComponent<CharacterController>();
            }

            Vector3 newTrackerPos = myUnitController.bounds.center;
            // Half the controller height above its bounds centre puts the anchor at the top of the
            // unit. That point is mapped from the main camera's screen space into the UI camera's
            // world space.
            newTrackerPos.y += (myUnitController.height / 2);

            Vector3 uiPos = Camera.main.WorldToScreenPoint(newTrackerPos);
            Vector3 gamePos = uiCam.ScreenToWorldPoint(uiPos);
            transform.position = gamePos;
            transform.Translate(new Vector3(-1.0f, 1.0f, 0) + offsetVal);   //to shift it to the top left
        }
    }

    public void use_ability()
    {
        // Disabling the collider blocks a second click while the fade runs; Update re-enables it
        // the next time the ability is ready.
        GetComponent<Collider>().enabled = false;
        unitTracker.activate_ability();
        StartCoroutine("disable_button");

        // Sent at most once, and only after the ready prompt in Update has already been shown in
        // this battle.
        if (UserData.tutorialActive && UserData.unitAbilityTutorialPlayed && UserData.combatNameRef == "0_Tutorial Battle_2" && !UserData.unitAbilityTutorialEnd)
        {
            GlobalSystemMessage.add_message("COMBAT_TUTORIAL", "UNIT_ABILITY_USED");
            UserData.unitAbilityTutorialEnd = true;
        }
    }

    private Color modify_alpha(Color inputColor, float modVal)
    {
        // Alpha is clamped to 0..1: 0.3 with -0.5 gives 0, and adding 1 to any alpha gives full
        // opacity.
        inputColor.a += modVal;
        
        if (inputColor.a < 0.0f)
        {
            inputColor.a = 0.0f;
        }

        if (inputColor.a > 1.0f)
        {
            inputColor.a = 1.0f;
        }

        return inputColor;
    }

    private IEnumerator disable_button()
    {
        // The bubble pops to 130% size and loses 2 alpha per second for 0.5 seconds, so a fully
        // opaque bubble reaches zero as the loop ends. disableProcessActive keeps Update from
        // starting a second fade in the meantime.
        trackerObject.transform.localScale = originalScale * 1.3f;

        disableProcessActive = true;
        float timeTracker = 0.5f;
        while(timeTracker > 0.0f)
        {
            timeTracker -= Time.deltaTime;
            
            bubbleRenderer.color = modify_alpha(bubbleRenderer.color, (-2.0f * Time.deltaTime));
            veinRenderer.color = modify_alpha(veinRenderer.color, (-2.0f * Time.deltaTime));

            yield return null;
        }
        trackerObject.SetActive(false);
        disableProcessActive = false;
    }

    // Update is called once per frame
    void Update ()
    {
        if(unitTracker == null || unitTracker.gameObject == null)
        {            
            Destroy(gameObject);
            return;
        }

        //do not display when target is not on-screen
        if(unitTracker.gameObject.activeInHierarchy)
        {
            update_tracker_pos();

            //if hp depleted destroy self
            if(unitTracker.combatData.hp <= 0)
            {
                StopAllCoroutines();
                Destroy(this.gameObject);
            }

            // Requiring the tracker to be inactive means this reset happens once per ready period;
            // it restores the alpha and the scale enlarged by the last fade.
            if(unitTracker.abilityUseReady && unitTracker.isPlayerUnit && trackerObject.activeInHierarchy == false)
            {
                bubbleRenderer.color = modify_alpha(bubbleRenderer.color, 1);
                veinRenderer.color = modify_alpha(veinRenderer.color, 1);

                GetComponent<Collider>().enabled = true;
                trackerObject.SetActive(true);
                trackerObject.transform.localScale = originalScale;

                if(UserData.tutorialActive && !UserData.unitAbilityTutorialPlayed && UserData.combatNameRef == "0_Tutorial Battle_2")
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        // Use a BinaryWriter to write the message to the memory stream
                        using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(ms))
                        {
                            // The payload is the tag as a length-prefixed string, followed by the
                            // bubble's x, y and z as doubles, in that order.
                            writer.Write("UNIT_ABILITY_TUTORIAL");
                            writer.Write((double)trackerObject.transform.position.x);
                            writer.Write((double)trackerObject.transform.position.y);
                            writer.Write((double)trackerObject.transform.position.z);
                        }

                        GlobalSystemMessage.add_message("COMBAT_TUTORIAL", ms.ToArray());
                    }
                    UserData.unitAbilityTutorialPlayed = true;
                }
            }

            // Also fades the bubble when the ability starts without a click.
            if (unitTracker.runAbility && !disableProcessActive)
            {
                StartCoroutine("disable_button");
            }
        }
	}
}
