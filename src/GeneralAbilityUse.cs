/*
 * Turns a drag on an ability button into an aimed use of one of the player's general's abilities.
 * initialize_button must run first, because it caches the general, the player logic and the
 * cooldown tracker that the drag handlers and Update use. A drag starts aiming only if the ability
 * is ready, and while dragging the pointer is raycast onto the Ground layer to move the aim. On
 * release, the ability fires at the hit point if the player's resource covers the ability's cd
 * value, which is then passed to modify_resource; otherwise the use is cancelled. Update fills the
 * cooldown bar from resource divided by that cd value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GeneralAbilityUse : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    /// <summary>
    /// Index of the general's ability this button controls; it is passed to every call on the
    /// general.
    /// </summary>
    public int abilityRef;  
    private BaseGeneral generalAcc;
    /// <summary>
    /// True only between a begin-drag that found the ability ready and the matching end-drag; it
    /// gates both aiming and firing.
    /// </summary>
    private bool validAbilityUse;
    private AbilityCoolDownTracker cdTracker;
    private PlayerLogic playerLogic;
    public Image abilitySprite;
    public Color lockedColor;
    /// <summary>
    /// Scale captured at initialization; a valid drag enlarges the button to 1.1 times this, and
    /// release restores it.
    /// </summary>
    private Vector3 originalSize;
    private bool buttonInitialized;
    /// <summary>
    /// Makes the ready pop play once each time the ratio reaches 1; it is cleared when the ratio
    /// drops below 1.
    /// </summary>
    private bool expanded;

    /// <summary>
    /// Must run before any drag, because the drag handlers use these cached references;
    /// buttonInitialized gates only Update.
    /// </summary>
    public void initialize_button(PlayerLogic inputLogic)
    {
        enabled = true;
        validAbilityUse = false;
        buttonInitialized = true;
        generalAcc = inputLogic.generalUnit;
        playerLogic = inputLogic;
        cdTracker = GetComponent<AbilityCoolDownTracker>();
        abilitySprite.sprite = generalAcc.get_ability_sprite(abilityRef);
        cdTracker.initialize_ability_display(generalAcc.get_use_ctr(abilityRef), generalAcc.get_ability_cd(abilityRef), abilitySprite.sprite);
        originalSize = transform.localScale;
    }

    /// <summary>
    /// For slots with no ability: disables the component so Update stops, clears the sprite and
    /// tints it with lockedColor.
    /// </summary>
    public void initialize_empty_button()
    {
        enabled = false;
        abilitySprite.sprite = null;
        abilitySprite.color = lockedColor;
        GetComponent<AbilityCoolDownTracker>().disable_button();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // This flag is set on every begin-drag, whether or not the ability is ready, and cleared
        // on every end-drag.
        playerLogic.playerDropProcessActive = true;
        if (generalAcc.ability_use_ready(abilityRef))
        {
            generalAcc.activate_aim_circle(abilityRef);
            validAbilityUse = true;
            gameObject.transform.localScale = originalSize*1.1f;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (validAbilityUse)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // The mask limits the ray, which reaches up to 1000 units, to the Ground layer.
            int layerMask = 1 << LayerMask.NameToLayer("Ground");
            if (Physics.Raycast(ray, out hit, 1000f, layerMask))
            {
                generalAcc.aim_target(hit.point, abilityRef);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        playerLogic.playerDropProcessActive = false;
        if (validAbilityUse)
        {
            // The tutorial path applies only in that named battle, while the tutorial runs and
            // after the lieutenant tutorial has played. Once lieutenantTutorialEnd is set, every
            // further use in that battle is cancelled.
            if (UserData.combatNameRef == "0_Tutorial Battle_1" && UserData.tutorialActive && UserData.lieutenantTutorialPlayed)
            {
                if (!UserData.lieutenantTutorialEnd)
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    int layerMask = 1 << LayerMask.NameToLayer("Ground");
                    if(Physics.Raycast(ray, out hit, 1000f, layerMask))
                    {
                        if (playerLogic.ResourceAcc >= generalAcc.get_ability_cd(abilityRef))
                        {
                            // The release must land within 10 units of a fixed point. For example,
                            // a hit at (3.616, 0, -28) is 6.842 away and fires.
                            if ((hit.point - new Vector3(3.616f,0f,-34.842f)).magnitude < 10)
                            {
                                // The int cast drops any fraction of the cd value, so 3.7 is
                                // passed as 3.
                                playerLogic.modify_resource((int)generalAcc.get_ability_cd(abilityRef));
                                generalAcc.end_aim_target(hit.point, abilityRef);
                                GlobalSystemMessage.add_message("COMBAT_TUTORIAL", "LIEUTENANT_ABILITY_USED");
                                UserData.lieutenantTutorialEnd = true;
                            }
                            else
                            {
                                generalAcc.cancel_ability_use(abilityRef);
                            }
                        }
                        else
                        {
                            generalAcc.cancel_ability_use(abilityRef);
                        }
                    }
                    else
                    {
                        generalAcc.cancel_ability_use(abilityRef);
                    }
                }
                else
                {
                    generalAcc.cancel_ability_use(abilityRef);
                }
            }
            else
            {
                // On the normal path the resource check comes before the raycast; a short resource
                // or a missed ground hit both cancel the aim.
                if (playerLogic.ResourceAcc >= generalAcc.get_ability_cd(abilityRef))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    int layerMask = 1 << LayerMask.NameToLayer("Ground");
                    if (Physics.Raycast(ray, out hit, 1000f, layerMask))
                    {
                        playerLogic.modify_resource((int)generalAcc.get_ability_cd(abilityRef));
                        generalAcc.end_aim_target(hit.point, abilityRef);
                    }
                    else
                    {
                        generalAcc.cancel_ability_use(abilityRef);
                    }
                }
                else
                {
                    generalAcc.cancel_ability_use(abilityRef);
                }
            }
            // Runs for every outcome of a valid drag, so any enlargement from begin-drag is
            // undone.
            gameObject.transform.localScale = originalSize;
            validAbilityUse = false;
        }
    }

    void Update()
    {
        if (buttonInitialized)
        {
            // Resource divided by the ability's cd value; for example, 4 resource against a cd of
            // 8 gives 0.5.
            float curRatio = playerLogic.ResourceAcc / generalAcc.get_ability_cd(abilityRef);
            cdTracker.update_CD_bar(curRatio, generalAcc.get_use_ctr(abilityRef));
            // Pops once when the ratio reaches 1. The flag stays set while the ratio is 1 or more,
            // so a full button does not pop again.
            if (curRatio >= 1 && !expanded)
            {
                cdTracker.popper.start_pop(gameObject, gameObject.transform.localScale, 1.1f, 0.5f);
                expanded = true;
            }
            else if (curRatio < 1)
            {
                expanded = false;
            }
        }
    }
}
