using UnityEngine;

//Only the stat index list of the tower detail panel is used: it indexes the bool[13] 'stat modified' lists
//(Item.calculate_item_stat, TankDetails.update display colors).
public class TowerDetailPanel : MonoBehaviour
{
    public enum StatType
    {
        HP,
        DAMAGE,
        ATK_SPD,
        COST, //not read by the code (TankDetails shows the cost uncolored)
        RANGE,
        ARMOR,
        EVASION,
        MOBILITY,
        ROTATION_SPEED,
        ACCURACY,
        CRIT_RATE,
        CRIT_DMG,
        PENETRATION
    }
}
