/*
 * Collects the CombatData component of every prefab in the Tutorial and Zone 1 to Zone 9 Resources
 * folders into one array. Each folder is loaded with Resources.LoadAll and every object is cast to
 * GameObject. A non-GameObject asset in these folders therefore throws an InvalidCastException,
 * and a GameObject without CombatData adds a null entry. The array keeps folder order.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatDataConversionTool : MonoBehaviour {

    public CombatData[] update_map_name_storage()
    {
        List<CombatData> combatDataList = new List<CombatData>();
        Object[] objArray;
        // Tutorial is read first, so its entries lead the array; within a folder the order is
        // whatever LoadAll returns.
        objArray = Resources.LoadAll("CombatData/Tutorial");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 1");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 2");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 3");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 4");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 5");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 6");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 7");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 8");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }
        objArray = Resources.LoadAll("CombatData/Zone 9");
        for (int counter = 0; counter < objArray.Length; counter++)
        {
            // Zone 9 is the last folder read; a new zone folder needs its own load-and-append
            // block to be included.
            combatDataList.Add(((GameObject)objArray[counter]).GetComponent<CombatData>());
        }

        for (int counter = 0; counter < combatDataList.Count; counter++)
        {
            
        }
        // The entries are the loaded prefab components themselves, not copies.
        return combatDataList.ToArray();
    }
}
