/*
 * Finds CombatData by object name across every chapter's list, building the lookup on the first
 * search.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatDataDictionary : MonoBehaviour
{
    public List<CombatChapter> chapterList;
  
    private Dictionary<string, CombatData> chapterDictionary;
    [HideInInspector]
    public CombatDrop[] dropListChapter;

    private void initialize_dictionary()
    {
        chapterDictionary = new Dictionary<string, CombatData>();
        // Indexer assignment means a later duplicate name replaces an earlier one instead of
        // throwing.
        foreach (CombatChapter chapter in chapterList)
            foreach (CombatData combat in chapter.combatDataList) chapterDictionary[combat.name] = combat;
    }

    public CombatData find_combat_data(string combatNameRef)
    {
        // Built once, so chapterList edits after the first lookup are not reflected.
        if (chapterDictionary == null)
            initialize_dictionary();

        if(chapterDictionary.ContainsKey(combatNameRef))
        {
            return chapterDictionary[combatNameRef];
        }

        return null;
    }


    [System.Serializable]
    public struct CombatChapter
    {
        public List<CombatData> combatDataList;
    }
}
