/*
 * Fills one deck-preview panel from playerDeckSelection. It shows the general's portraits and
 * name, then one small card per unit copy across the display slots. window_switch flips the panel
 * between its selected and deselected looks. window_selected asks the owning
 * CharacterSelectionWindow to make this panel the chosen one. confirm_deck_select hands the deck
 * to UserData. initialize_character_window has to run before the panel shows any deck content;
 * CharacterSelectionWindow calls it on Start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CharacterInfoWindow : MonoBehaviour {

    public DeckData playerDeckSelection;

    public GameObject windowSelectState;
    public GameObject windowDeselectState;

    /// <summary>
    /// Index passed to selectionWindow.window_activation, so it must match this panel's position in
    /// that window's windowCollections array.
    /// </summary>
    public int windowReference;

    public CharacterSelectionWindow selectionWindow;

    public GameObject cardPrefab;

    public Image generalPortrait;
    public Image generalPortraitDeselect;
    public TextMeshProUGUI generalNameDisplay;

    public GameObject[] unitCardDisplay;
    public TextMeshProUGUI[] unitNameDisplay;

    public TextMeshProUGUI descriptionRef;
    public string[] unitDescriptions;

    /// <summary>
    /// The three description handlers read entries 0, 1 and 2, so unitDescriptions needs at least
    /// three strings.
    /// </summary>
    public void activate_description1()
    {
        descriptionRef.text = unitDescriptions[0];
    }

    public void activate_description2()
    {
        descriptionRef.text = unitDescriptions[1];
    }

    public void activate_descriptions3()
    {
        descriptionRef.text = unitDescriptions[2];
    }

    public void initialize_character_window()
    {
        //Turn on the portraits and name
        generalPortrait.sprite = GeneralDictionary.genDictAcc.get_general_data(playerDeckSelection.modifiedDeckData.genName).GeneralFullBodySprite;
        // Both portrait images get the same sprite, so the general shows in either window state.
        generalPortraitDeselect.sprite = GeneralDictionary.genDictAcc.get_general_data(playerDeckSelection.modifiedDeckData.genName).GeneralFullBodySprite;
        generalNameDisplay.text = "Lt."  + GeneralDictionary.genDictAcc.get_general_data(playerDeckSelection.modifiedDeckData.genName).generalName;

        // slotSwitch counts cards across all unit entries, so each copy takes the next slot. For
        // example, entries with counts 2 and 1 fill slots 0, 1 and 2. unitCardDisplay and
        // unitNameDisplay need as many entries as the summed counts.
        int slotSwitch = 0;

        for(int i = 0; i < playerDeckSelection.modifiedDeckData.unitIDList.Count; i++)
        {
            UnitData tempData = UnitDictionary.unitDictionaryRef.get_unit_data(playerDeckSelection.modifiedDeckData.unitIDList[i].unitID);

            for(int j = 0; j < playerDeckSelection.modifiedDeckData.unitIDList[i].unitCount; j++)
            {
                GameObject cardObj = Instantiate(cardPrefab);
                cardObj.transform.SetParent(unitCardDisplay[slotSwitch].transform);
                cardObj.transform.localScale = new Vector3(.4f, .4f, .4f);
                cardObj.transform.localPosition = new Vector3(0, -5f, 0);
                // Passes the entry index i, so copies of the same unit get the same value.
                cardObj.GetComponent<SmallCardDisplay>().initialize_unit_card(tempData, playerDeckSelection.modifiedDeckData.genLevel, -2, i);
                unitNameDisplay[slotSwitch].text = tempData.myData.unitName;
                // Disabling the component after setup stops its Unity per-frame callbacks while
                // leaving the card as initialized.
                cardObj.GetComponent<SmallCardDisplay>().enabled = false;
                slotSwitch++;
            }
        }
    }

    public void window_switch(bool switchInput)
    {
        // Opposite flags mean exactly one of the two state objects is active.
        windowSelectState.gameObject.SetActive(switchInput);
        windowDeselectState.gameObject.SetActive(!switchInput);
    }

    public void confirm_deck_select()
    {
        UserData.replace_player_deck(playerDeckSelection);
    }

    public void window_selected()
    {
        selectionWindow.window_activation(windowReference);


    }
}
