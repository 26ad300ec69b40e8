using UnityEngine;

/// <summary>
/// Inspector references to the unit and general dictionaries.
/// </summary>
public class GameDataLibrary : MonoBehaviour {
    
    // libraries we need data from general game
    public UnitDictionary unitDictionary;
    public GeneralDictionary genDictionary;

}
