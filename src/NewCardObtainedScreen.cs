using UnityEngine;

//Stands in for the game's missing NewCardObtainedScreen (its static members only, written from their callers).
//Setting unitObtainedData asks for the "new unit" screen; ScreenActive is true while that screen shows.
public class NewCardObtainedScreen : MonoBehaviour {

    public static UnitData unitObtainedData;

    public static bool ScreenActive;
}
