/*
 * Refreshes the battle HUD from the player logic every frame: the resource count with a pop when
 * it rises, the remaining deck count, the general's level, a resource bar and a deck bar.
 * detailedText chooses between a resource-and-reserves layout and an enemies-remaining label.
 */
using UnityEngine;
using TMPro;

public class PlayerInfoDisplay : MonoBehaviour {

    public BasePlayerLogic playerLogic;

    public TextMeshProUGUI resourceDisplay;
    public CustomBarModifier resourceBarDisplay;

    public TextMeshProUGUI deckSizeDisplay;
    public TextMeshProUGUI generalNameDisplay;

    public CustomBarModifier barTransform;

    public ObjectScalePopper popper;
    public GameObject rpGear;

    public bool detailedText;
    private int currentResource;
    /// <summary>
    /// One above the resource count shown last frame; reaching it triggers the pop.
    /// </summary>
    private int nextResource;
    private bool popping;

    void Update()
    {
        if (detailedText)
        {
            currentResource = (int)playerLogic.ResourceAcc;

            // Pops whenever the whole resource count grows. For example, showing 3 sets the
            // threshold to 4, so going from 3.9 to 4.0 pops. Because nextResource starts at 0, it
            // also pops on the first frame if resource is 0 or more.
            if (currentResource >= nextResource)
            {
                popper.start_pop(rpGear, rpGear.transform.localScale, 1.2f, 0.3f);
                popper.start_pop(resourceDisplay.gameObject, resourceDisplay.gameObject.transform.localScale, 1.2f, 0.3f);
            }
            nextResource = currentResource + 1;
            resourceDisplay.text = currentResource.ToString();
            deckSizeDisplay.text = playerLogic.CurDeckHand.ToString() + " Reserves Remain";
        }
        else
        {
            deckSizeDisplay.text = playerLogic.CurDeckHand.ToString() + " Enemies Remain";
        }

        generalNameDisplay.text = "Lv. " + playerLogic.generalUnit.myLevel.ToString();

        if (resourceBarDisplay != null)
        {
            // The bar is full at 10 resource; 6.5 gives 0.65, and values over 10 are clamped to 1
            // inside update_bar.
            float curResourceRatio = 1.0f * playerLogic.ResourceAcc / 10;
            resourceBarDisplay.update_bar(curResourceRatio);
        }

        if (barTransform != null)
        {
            // The float casts avoid integer division, so 3 of 12 gives 0.25.
            float ratio = (float)playerLogic.CurDeckHand / (float)playerLogic.DeckMax;
            barTransform.update_bar(ratio);
        }
    }
}
