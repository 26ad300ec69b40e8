/*
 * Holds references to a CombatDrop, UnitDictionary, ItemDictionary and UnitCreationTool; it has no
 * methods.
 */
using UnityEngine;

public class DropTableCreationTool : MonoBehaviour {

    public CombatDrop currentDropTable;
    public UnitDictionary unitDictionary;
    public ItemDictionary itemDictionary;
    public UnitCreationTool unitCreationTool;

     
}
