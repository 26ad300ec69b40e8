/*
 * Shows the tank-picking screen for one scouting slot. initialize_screen stores the slot's
 * handler, activates the screen, has the tank page build cards that CardInitCB sets up, and slides
 * the slider in. deactivate_screen returns a slot left CONFIRMED to AVAILABLE with an empty card,
 * slides out, clears the cards, then hides the screen once the slide-out ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoutingTankSelection : MonoBehaviour
{
    public GameObject grid;
    public GameObject smallCardPrefab;
    public ScoutingUnitHandler scoutingUnitHandlerRef;
    public TransformSlider unitSlider;
    public bool initialized = false;
    public TankPageDisplay tankListDisplay;

    List<GameObject> smallCards = new List<GameObject>();

    public void initialize_screen(ScoutingUnitHandler scoutSlot)
    {
        // Makes repeat calls do nothing until deactivate_screen clears the flag, so cards are not
        // built twice.
        if (!initialized)
        {
            initialized = true;
            scoutingUnitHandlerRef = scoutSlot;
            gameObject.SetActive(true);

            //Create the background for the cards
            tankListDisplay.initialize_tank_page(CardInitCB);

            //Start the visual things
            unitSlider.slide_in();
        }
    }

    public void deactivate_screen()
    {
        //Check to see if the player never finalized their deployment
        if(scoutingUnitHandlerRef.get_state() == (int)GameData.ScoutingState.CONFIRMED)
        {
            //Return the state back to available
            scoutingUnitHandlerRef.update_state((int)GameData.ScoutingState.AVAILABLE);
            // Default save data resets the card, so it no longer shows the tank chosen before
            // confirming.
            scoutingUnitHandlerRef.initialize_unit_card(scoutingUnitHandlerRef.scoutingSystemRef, scoutingUnitHandlerRef.scoutSlot, default(UserData.TankSaveData));

            if (scoutingUnitHandlerRef.deployWindow.activeSelf)
            {
                scoutingUnitHandlerRef.deployWindow.GetComponent<TargetScaleModifier>().toggle_popup();
            }
        }
        //Slide out the cards
        unitSlider.slide_out();
        //Destroy the cards on the screen
        tankListDisplay.clear_windows();
        StartCoroutine(unit_slide_check());
        initialized = false;
    }

    private IEnumerator unit_slide_check()
    {
        // Checks once per frame until the slider stops reporting a slide-out, then hides the
        // screen.
        while (unitSlider.slideOut)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }

    public void CardInitCB(GameObject card)
    {
        card.GetComponent<SmallCardButtonBehavior>().initialize_button_behavior(2);
        // Links each card back to this selection screen.
        card.AddComponent<ScoutingCardAction>().scoutTankSelectionRef = this;
    }
}
