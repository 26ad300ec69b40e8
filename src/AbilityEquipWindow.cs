using UnityEngine;
using TMPro;

//The general's ability window, opened from the battle prep (CombatPrepWindow): the main general's abilities
//(GeneralData.abilityList), each shown in AbilityGetPopup, from which it is equipped in one of the general's two
//ability slots (UserData.GeneralData.equippedAbilityRef, -1 = empty), which the battle's HUD uses.
public class AbilityEquipWindow : MonoBehaviour
{
    //Ability slots 1-5 (AbilityUnlockScript.abilitySlotRef - 1)
    public static bool[] buttonUnlock = new bool[5];

    public CombatPrepWindow genData;
    public AbilityGetPopup abilityPopup;
    public AbilityUnlockScript[] abilityButtons;        //one for each ability of the general, its name on its label
    public TextMeshProUGUI[] equippedAbilityDisplay;    //the abilities in slot 1 and 2

    GeneralData general;
    int selectedAbility;

    void OnEnable()
    {
        general = genData.generalDictionary.get_general_data(UserData.generals[UserData.mainDeckNum].generalID);

        //the buttons of the general's abilities are unlocked, the others hidden
        System.Array.Clear(buttonUnlock, 0, buttonUnlock.Length);
        foreach (AbilityUnlockScript button in abilityButtons)
        {
            if (button.abilitySlotRef <= general.abilityList.Count)
            {
                button.GetComponentInChildren<TextMeshProUGUI>().text = general.abilityList[button.unlock_ability() - 1].abilityName;
            }
            button.gameObject.SetActive(buttonUnlock[button.abilitySlotRef - 1]);
        }

        abilityPopup.gameObject.SetActive(false);
        display_equipped_abilities();
    }

    //an ability button: its ability in the popup
    public void select_ability(AbilityPopupActivator activator)
    {
        selectedAbility = activator.abilityRef;
        abilityPopup.initialize(selectedAbility);
    }

    //the popup's equip buttons: slot 0 or 1
    public void equip_ability(int slot)
    {
        UserData.generals[UserData.mainDeckNum].equippedAbilityRef[slot] = selectedAbility;
        AmazonCognitoServices.SavePlayerData(true);

        abilityPopup.gameObject.SetActive(false);
        display_equipped_abilities();
    }

    void display_equipped_abilities()
    {
        int[] equippedAbilityRef = UserData.generals[UserData.mainDeckNum].equippedAbilityRef;
        for (int slot = 0; slot < equippedAbilityDisplay.Length; slot++)
        {
            equippedAbilityDisplay[slot].text = equippedAbilityRef[slot] >= 0 ? general.abilityList[equippedAbilityRef[slot]].abilityName : "Empty";
        }
    }

    //The ability of that general with that ID, or null
    public AimActivationAbility get_ability_info(GeneralData general, string abilityID)
    {
        return general.abilityList.Find(x => x.abilityID == abilityID);
    }
}
