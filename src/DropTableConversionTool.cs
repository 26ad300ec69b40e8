/*
 * Loads every DropTable prefab from Resources, passes each one's CombatDrop to update_drop_table
 * and returns the loaded objects.
 */
using UnityEngine;

public class DropTableConversionTool : MonoBehaviour {

    public UnitDictionary unitDictionary;
    private void update_drop_table(ref CombatDrop droptable)
    {
    }

    public Object[] update_all_drop_table()
    {
        Object[] dropTableObjects = Resources.LoadAll<Object>("DropTable");
        for(int counter = 0; counter < dropTableObjects.Length; counter++)
        {
            // The cast throws for a non-GameObject asset; a missing component passes null.
            CombatDrop combatdrop = ((GameObject)dropTableObjects[counter]).GetComponent<CombatDrop>();
            update_drop_table(ref combatdrop);
        }
        return dropTableObjects;
    }
}
