/*
 * Handles clicks and repairs for a card in the army equip window. In army mode, set by
 * initialize_card_deck, i_cardRef indexes the main deck's equipped slots and a click selects that
 * slot. In equip mode, set by initialize_card_equip, it indexes tankList. There a click opens the
 * tank detail window, or, if the card is marked selected, adds it to the deck. A duplicate popup
 * shows instead when the deck already holds that tank ID. repair_card clears the destroyed flag in
 * the matching list, refreshes the FullCardDisplay, charges currency and metal from
 * RepairAllCardButton costs, and requests a save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SmallCardEquip : MonoBehaviour {

	private  ArmyEquipWindow armyEquipWindow;

	private CardManageWindow.CardStorageEntry cardData;
	private bool duplicate = false;
	private bool b_cardArmy = true;

	private bool cardSelected = false;
	public bool CardArmy
	{
		get
		{
			return b_cardArmy;
		}
	}
	public void initialize_card_deck(CardManageWindow.CardStorageEntry cardDataRef, ArmyEquipWindow armyWindowRef)
	{
		armyEquipWindow = armyWindowRef;
		cardData = cardDataRef;
		b_cardArmy = true;

	}
	public void initialize_card_equip(CardManageWindow.CardStorageEntry cardDataRef, ArmyEquipWindow armyWindowRef, bool cardSelectedIn)
	{
		cardSelected = cardSelectedIn;
		armyEquipWindow = armyWindowRef;
		cardData = cardDataRef;
		b_cardArmy = false;
		
		// Computed once at setup; later deck changes are not reflected until this is called again.
		duplicate = UserData.generals[UserData.mainDeckNum].equippedSaveData.FindIndex(x => x.tankID == cardDataRef.tankData.tankID) >= 0;

		if(cardSelected)
		{
			GetComponent<FullCardDisplay>().duplicateCardBlock.SetActive(duplicate);
		}
	}

	public void repair_card()
	{
		if(b_cardArmy)
		{
			// Uses the main deck because army mode takes i_cardRef as a slot in its equipped list.
			UserData.TankSaveData tempSaveData = UserData.generals[UserData.mainDeckNum].equippedSaveData[cardData.i_cardRef];
			tempSaveData.tankDestroyed = false;

			UserData.generals[UserData.mainDeckNum].equippedSaveData[cardData.i_cardRef] = tempSaveData;
			GetComponent<FullCardDisplay>().initialize_unit_card(tempSaveData, UserData.mainDeckNum, cardData.i_cardRef);

			UnitData unitDatRef = UnitDictionary.unitDictionaryRef.get_unit_data(tempSaveData.tankID);

			UserData.add_resource(UserData.ResourceType.Currency, -RepairAllCardButton.get_repair_currency_cost(unitDatRef, tempSaveData), true);
			UserData.add_resource(UserData.ResourceType.Metal, -RepairAllCardButton.get_repair_metal_cost(unitDatRef, tempSaveData), true);
		}
		else
		{
			// In equip mode i_cardRef is an index into the reserve tankList.
			UserData.TankSaveData tempSaveData = UserData.tankList[cardData.i_cardRef];
			tempSaveData.tankDestroyed = false;
			UserData.tankList[cardData.i_cardRef] = tempSaveData;
			GetComponent<FullCardDisplay>().initialize_unit_card(tempSaveData, -1, cardData.i_cardRef);

			UnitData unitDatRef = UnitDictionary.unitDictionaryRef.get_unit_data(tempSaveData.tankID);

			UserData.add_resource(UserData.ResourceType.Currency, -RepairAllCardButton.get_repair_currency_cost(unitDatRef, tempSaveData), true);
			UserData.add_resource(UserData.ResourceType.Metal, -RepairAllCardButton.get_repair_metal_cost(unitDatRef, tempSaveData), true);
		}
		AmazonCognitoServices.SavePlayerData(true);
	}

	public void card_selection()
	{
		if(b_cardArmy)
		{
			armyEquipWindow.select_slot(cardData.i_cardRef, gameObject);
		}
		else
		{
			if(cardSelected == false)
			{
				armyEquipWindow.tankDetailWindow.initialize_window(-1, cardData.i_cardRef);
			}
			else
			{
				if(duplicate)
				{
					armyEquipWindow.duplicateUnitPopup.SetActive(true);
				}
				else
				{
					armyEquipWindow.add_card(cardData);
				}
			}
		}
	}
}
