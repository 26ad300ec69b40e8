/*
 * Marks an ability equip slot unlocked and returns the slot number.
 */
using UnityEngine;

public class AbilityUnlockScript : MonoBehaviour {
    // 1, 2, 3, 4, 5
    public int abilitySlotRef;

    public int unlock_ability()
    {
        // Slots are numbered from 1, so the array index is one less.
        AbilityEquipWindow.buttonUnlock[abilitySlotRef - 1] = true;
        return abilitySlotRef;
    }
}
