/*
 * Opens a popup that lists a combat drop table. Each open or close toggles the popup's scale and
 * shows or hides a shade. On the first open, rows are built into parentGrid: for each drop group a
 * header with its drop chance, one row per non-null unit in the group, and a blank spacer row.
 */
using UnityEngine;

public class DropTableDisplay : MonoBehaviour
{
    public CombatDrop dropTable;
    public DropDisplayRow displayItemPrefab;

    public GameObject parentGrid;
    public PopupHandler blackShade;

    bool initialized;

    public void initialize_display()
    {
        GetComponent<TargetScaleModifier>().toggle_popup();
        blackShade.ActivateObject();

        // Rows are built only once, so later opens reuse the existing grid and do not reflect
        // changes to dropList.
        if(!initialized)
        {
            for (int k = dropTable.dropList.Count, i = 0; i < k; i++)
            {
                var rateRow = Instantiate(displayItemPrefab);
                rateRow.gameObject.transform.SetParent(parentGrid.transform);
                rateRow.gameObject.transform.localScale = new Vector3(1, 1, 1);

                rateRow.initialize_entry("<b><size=22><align=center>" + dropTable.dropList[i].dropChance.ToString() + "% Drop Rate</align></size></b>");


                for (int j = dropTable.dropList[i].listOfDrops.Count, inner = 0; inner < j; inner++)
                {
                    if (dropTable.dropList[i].listOfDrops[inner] != null)
                    {
                        var tankData = UnitDictionary.unitDictionaryRef.get_quick_info(dropTable.dropList[i].listOfDrops[inner]);

                        var tankRow = Instantiate(displayItemPrefab);
                        tankRow.gameObject.transform.SetParent(parentGrid.transform);
                        tankRow.gameObject.transform.localScale = new Vector3(1, 1, 1);
                        // A unit the player has not obtained keeps type -1, which DropDisplayRow
                        // shows in faded gray instead of its type color.
                        int type = -1;

                        if (UserData.CheckTankObtained(dropTable.dropList[i].listOfDrops[inner]))
                        {
                            type = (int)tankData.tankType;
                        }

                        // Rarity is shifted down by one so it can index the row's zero-based
                        // sprite array. For example, rarity 1 uses the first sprite.
                        tankRow.initialize_entry(tankData.normalName + ", " + tankData.unitName, tankData.rarity - 1, type);
                    }
                }
                var newRow = Instantiate(displayItemPrefab);
                newRow.gameObject.transform.SetParent(parentGrid.transform);
                newRow.gameObject.transform.localScale = new Vector3(1, 1, 1);
                newRow.initialize_entry(" ");
            }
            initialized = true;
        }
    }

    public void close_display()
    {
        GetComponent<TargetScaleModifier>().toggle_popup();
        blackShade.DeactivateObject();
    }


}
