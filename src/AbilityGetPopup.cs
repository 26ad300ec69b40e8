/*
 * Fills the popup with the name, description, icon and cooldown of one ability of the main deck's
 * general, then shows the popup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AbilityGetPopup : MonoBehaviour {

	public AbilityEquipWindow equipData;
	public CombatPrepWindow genData;
	public TextMeshProUGUI abilityName;
	public TextMeshProUGUI abilityDesc;
	public Image icon;
	public TextMeshProUGUI cost;

	public void initialize(int abilityIndex) {

		// Uses the general in slot UserData.mainDeckNum, so abilityIndex must be a valid index
		// into that general's abilityList.
		GeneralData equippedGen = genData.generalDictionary.get_general_data(UserData.generals[UserData.mainDeckNum].generalID);

		AimActivationAbility abilityRef = equipData.get_ability_info(equippedGen, equippedGen.abilityList[abilityIndex].abilityID);

		abilityName.text = abilityRef.abilityName;
		abilityDesc.text = abilityRef.abilityDescription;
		icon.sprite = abilityRef.abilityIcon;
		cost.text = abilityRef.abilityCD.ToString();


		this.gameObject.SetActive(true);

	}
}
