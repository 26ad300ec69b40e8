/*
 * Opens the character selection window once, on the first frame UserData reports selection started
 * but not complete, then disables itself and marks selection complete.
 */
using UnityEngine;

public class CharacterSelectionTrigger : MonoBehaviour {

    public CharacterSelectionWindow charSelectionWindow;

	// Update is called once per frame
	void Update () {
        if (UserData.characterSelectionStarted && !UserData.characterSelectionComplete)
        {
            charSelectionWindow.gameObject.SetActive(true);
            enabled = false;
            UserData.characterSelectionComplete = true;
        }
	}
}
