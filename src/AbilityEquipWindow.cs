using UnityEngine;

//The general's ability window: which ability slots are unlocked, and the details of a general's abilities.
public class AbilityEquipWindow : MonoBehaviour
{
    //Ability slots 1-5 (AbilityUnlockScript.abilitySlotRef - 1)
    public static bool[] buttonUnlock = new bool[5];

    //The ability of that general with that ID, or null
    public AimActivationAbility get_ability_info(GeneralData general, string abilityID)
    {
        return general.abilityList.Find(x => x.abilityID == abilityID);
    }
}
