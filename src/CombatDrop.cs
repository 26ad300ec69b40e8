/*
 * Holds weighted drop groups and picks one drop string from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatDrop : MonoBehaviour
{
    [System.Serializable]
    public struct DropTableElement
    {
        public string tableElementDes;
        public List<string> listOfDrops;
        public float dropChance;
    }

    public List<DropTableElement> dropList;

    public string get_item(int categoryAcc, int subCategoryAcc)
    {
        return null;
    }

    // Picks a drop element by its weighted chance, then a random drop inside it
    public string get_drop()
    {
        if (dropList != null && dropList.Count > 0)
        {
            // Rolls 1 to 9999 (the upper bound is exclusive), read as 0.01 to 99.99 percent.
            int roll = Random.Range(1, 10000);
            float rollPercent = 1f * roll / 100f;

            float cumulativeChance = 0f;
            int index = 0;
            // With chances 50, 30 and 20, a roll of 65.00 passes 0 and 50 and stops at 80, and the
            // decrement selects the second group; rolls past the total fall to the last group.
            while (index < dropList.Count && rollPercent >= cumulativeChance)
            {
                cumulativeChance += dropList[index].dropChance;
                index++;
            }
            index--;

            List<string> drops = dropList[index].listOfDrops;
            return drops[Random.Range(0, drops.Count)];
        }

        return null;
    }
}
