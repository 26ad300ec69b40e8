using System.Collections.Generic;
using UnityEngine;

//Data of one map tile (prefabs in Resources "MapTileData"): the combats fought on that tile, in order.
//TileDataModifierTool converts the CombatData references into their names (combatDataNameList) and drops the references.
public class TileData : MonoBehaviour
{
    public List<CombatData> combatData;
    public List<string> combatDataNameList;
}
