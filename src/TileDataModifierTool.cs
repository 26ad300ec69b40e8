using System.Collections.Generic;
using UnityEngine;


//So, this script is used to modify a map name list from a TileData to a List String Names. 
//This script is ran after the TileData has been stripped of its CombatData references and 
//converted into a List of strings.

public class TileDataModifierTool : MonoBehaviour {

	public TileDataModifierTool()
	{

	}

	/// <summary>
	/// Converts every TileData prefab under Resources/MapTileData in place and returns the loaded
	/// objects.
	/// </summary>
	public Object[] convert_all_tile_data()
    {
        Object[] objArray;
        objArray = Resources.LoadAll("MapTileData");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            convert_tile_combat_data((((GameObject)objArray[counter]).GetComponent<TileData>()));
        }
        
        return objArray;
    }


    private void convert_tile_combat_data(TileData tileObj)
    {
        // Tiles that were already converted have combatData set to null and are skipped. Running
        // this again keeps their existing name lists.
        if(tileObj.combatData != null)
        {
            tileObj.combatDataNameList = new List<string>();
            for (int i = 0; i < tileObj.combatData.Count; i++)
            {
                // Names are stored in the same order as the CombatData references.
                tileObj.combatDataNameList.Add(tileObj.combatData[i].name);

            }
            tileObj.combatData = null;
        }
    }
}
