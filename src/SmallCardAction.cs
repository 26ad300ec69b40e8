using UnityEngine;

//What a small card does when pressed (SmallCardButtonBehavior, button type 0).
//In the collection it opens the card's popup; on the upgrade screen it selects or deselects the card as upgrade fodder.
public class SmallCardAction : SmallCardButtonFunction
{
    [HideInInspector]
    public CollectionScreenInitialize collectionHandler;
    [HideInInspector]
    public UpgradeScreen upgradeHandler;

    //Selected as fodder on the upgrade screen
    [HideInInspector]
    public bool active;

    public override void run_button_actions()
    {
        SmallCardDisplay display = GetComponent<SmallCardDisplay>();

        if (collectionHandler != null)
        {
            collectionHandler.show_popup(display.deckCtr, display.cardCtr);
        }
        else if (upgradeHandler != null)
        {
            if (!active)
            {
                if (upgradeHandler.add_cards_to_upgrade(display.cardCtr))
                {
                    active = true;
                    display.selectedIcon.SetActive(true);
                }
            }
            else
            {
                if (upgradeHandler.remove_cards_from_upgrade(display.cardCtr))
                {
                    active = false;
                    display.selectedIcon.SetActive(false);
                }
            }
        }
    }
}
