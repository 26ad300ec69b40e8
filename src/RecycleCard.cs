/*
 * A selectable card in the sell screen. Each press flips its selected flag and indicator, and adds
 * its entry to the owning RecycleWindow's sale totals or removes it from them.
 */
using UnityEngine;
using TMPro;

public class RecycleCard : MonoBehaviour
{
    private CardManageWindow.CardStorageEntry cardData;
    private RecycleWindow parentWindow;

    [HideInInspector]
    public bool cardSelected;
    public GameObject selectedIndicator;

    public void initialize_recycle_card(CardManageWindow.CardStorageEntry cardInput, RecycleWindow recycleInputWindow)
    {
        cardData = cardInput;
        parentWindow = recycleInputWindow;
    }

    public void select_card()
    {
        // Needs initialize_recycle_card to have run first, so that parentWindow is set.
        cardSelected = !cardSelected;
        selectedIndicator.SetActive(cardSelected);
        if (cardSelected)
        {
            parentWindow.add_unit_to_sell(cardData);
        }
        else
        {
            parentWindow.remove_unit_to_sell(cardData);
        }
    }
}
