using UnityEngine;

//Setting unitObtainedData asks for the "new unit" screen; ScreenActive is true while that screen shows.
public class NewCardObtainedScreen : MonoBehaviour {

    /// <summary>
    /// Static: shared by every screen and kept across scene loads.
    /// </summary>
    public static UnitData unitObtainedData;

    public static bool ScreenActive;
}
