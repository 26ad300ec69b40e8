/*
 * Holds a static list of combat data; Start calls LoadCombatData only while that list is null, and
 * start_battle has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;
using System.Collections.Generic;

public class PVELB_StartBattle : MonoBehaviour
{
    public static List<CombatData> combatData;

    private static void LoadCombatData()
    {

    }

    private void Start()
    {
        if (combatData == null)
        {
            LoadCombatData();
        }
    }

    public void start_battle()
    {
        
    }
}
