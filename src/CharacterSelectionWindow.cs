/*
 * Hosts the deck-preview panels. On Start it hides the resource canvas, initializes every panel
 * and selects the first one. window_activation keeps exactly one panel selected.
 */
using UnityEngine;

public class CharacterSelectionWindow : MonoBehaviour {

    public CharacterInfoWindow[] windowCollections;

    public void initialize_character_selection_window()
    {
        UIScreenSwapper.ResourceCanvasSwitchModify(false);
        for (int i = 0; i < windowCollections.Length; i++)
        {
            windowCollections[i].initialize_character_window();
        }

		window_activation(0);
    }

    public void window_activation(int selectedWindow)
    {
		//deselect all windows; we'll activate it afterwards
        for (int i = 0; i < 3; i++)
        {
            windowCollections[i].window_switch(false);
        }
        // Moves the chosen panel to sibling index 3 so it draws after siblings placed before it.
        windowCollections[selectedWindow].transform.SetSiblingIndex(3);
        windowCollections[selectedWindow].window_switch(true);      
    }

    // Use this for initialization
    void Start () {
        initialize_character_selection_window();
	}

}
