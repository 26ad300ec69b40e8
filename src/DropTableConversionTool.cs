using UnityEngine;

public class DropTableConversionTool : MonoBehaviour {

    public UnitDictionary unitDictionary;
    private void update_drop_table(ref CombatDrop droptable)
    {
    }

    public Object[] update_all_drop_table()
    {
        Object[] obj = Resources.LoadAll<Object>("DropTable");
        for(int no = 0; no < obj.Length; no++)
        {
            CombatDrop combatdrop = ((GameObject)obj[no]).GetComponent<CombatDrop>();
            update_drop_table(ref combatdrop);
        }
        return obj;
    }
}
