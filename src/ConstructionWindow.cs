using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConstructionWindow : MonoBehaviour
{
	public enum ConstructionType{
		REGULAR = 0,
		ADVANCED = 1
	}

	public GameObject dropTablePrefab;
	CombatDrop regularDrop;

	[HideInInspector]
	public int slotAcc;

	public UnitDictionary unitDictionary;
	public GameObject mainWindowRef;
	public ConstructionOptionsWindow constOptionWindow;
	public TextAlphaFadeScript regBuildNotEnoughResource;
	public TextAlphaFadeScript advBuildNotEnoughResource;

	//This windows primary purpose is to display the temporary window status, which is a
	//visual representaiton of which slot is taken and being used by the factory
	//Last, and most importantly, this windows has the task of keeping the status of the Factory
	//constructed tanks.

	public static bool check_slot_construction_complete()
	{
        // True as soon as one slot is COMPLETE, or is INUSE with its end time already past. An
        // empty list gives false.
        for (int i = 0; i < UserData.factorySlots.Count; ++i)
        {
            if (UserData.factorySlots[i].slotState == ConstructionSlot.SlotState.COMPLETE)
            {
                return true;
            }
            //If time also ended
            else if (UserData.factorySlots[i].slotState == ConstructionSlot.SlotState.INUSE)
            {
                // An INUSE slot whose timer ran out while no slot was updating it counts as
                // finished too.
                if (CustomTimer.convert_to_system_struct(UserData.factorySlots[i].endTime) < CustomTimeManager.CurInstance.GetUTCTime())
                {
                    return true;
                }
            }
        }
        return false;
	}

    //Adding tank to the user information
    public void add_tank_to_user(string tankDropped)
    {
        UserData.TankSaveData tmpTankData;
		// A null or empty id falls back to a random drop, so regularDrop must already exist from
		// initialize_window.
		if (string.IsNullOrEmpty(tankDropped)) //tank wasn't passed into the function.
        {
			tmpTankData = UserData.create_new_tank(regularDrop.get_drop(), 1);
        }
        else
        {
            tmpTankData = UserData.create_new_tank(tankDropped, 1);
        }
        UserData.totalConstructionCount++;

        StartCoroutine(TankDisplaySequence(tmpTankData));
    }

    private IEnumerator TankDisplaySequence(UserData.TankSaveData tankData)
    {

		
		//Check for total construction achievement
		AchievementData.update_achievement(AchievementData.AchieveType.CONSTRUCTIONS, UserData.totalConstructionCount);

        //Add display
		if(UserData.add_tank_to_collection(tankData, true, false, true))
		{
			AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement("ingenuity", "1");
		}

		// Waits for any pending server save to clear before the unit animation plays.
		while (WCFServerConnection.SaveInProgress)
		{
			yield return null;
		}
		//Show unit animation
		UserData.show_unit_animation(true);
    }


	//REGULAR BUILD
	//Send user data to factory which will initialize the construction sequence
	//along with notifying the factory slot from which the construction sequence 
	//was initiated from (from the slot the user pressed construct);
	public void initiate_construction()
	{
		//Will send a construction window which will enable it to take into account
		//how many resources players have
		constOptionWindow.initialize_construction_options_window();
	}

	//RESOURCE NOT ENOUGH
	public void display_not_enought_resource_text(ConstructionType constTypeInput)
	{
		if (constTypeInput == ConstructionType.REGULAR)
		{
			regBuildNotEnoughResource.initialize_fade();
			regBuildNotEnoughResource.gameObject.SetActive(true);
		}
		else
		{
			advBuildNotEnoughResource.initialize_fade();
			advBuildNotEnoughResource.gameObject.SetActive(true);
		}
	}

	//Initialize factory Display and set the children
	//according to what the user has
	public void initialize_window()
	{
		// The drop table is instantiated once and reused on later openings.
		if(regularDrop == null)
		{
			regularDrop = Instantiate(dropTablePrefab).GetComponent<CombatDrop>();
		}

		regBuildNotEnoughResource.gameObject.SetActive(false);
		advBuildNotEnoughResource.gameObject.SetActive(false);

        // A missing or empty slot list becomes 5 slots with only the first unlocked.
        if (UserData.factorySlots == null || UserData.factorySlots.Count == 0)
        {
			create_new_factory_data(5, 1);
        }

		bool factoryIndicatorRaised = false;
		//An ideal construction game place will have the following:
		//	5 construction slots
		//	1 unit unlocked
		//4 slots will follow.
		for (int i = 0; i < this.transform.childCount; ++i)
		{
			// Loops over child count, so factorySlots needs at least as many entries as there are
			// slot children.
			ConstructionSlot constSlot = this.transform.GetChild(i).gameObject.GetComponent<ConstructionSlot>();
			if (!factoryIndicatorRaised)
			{	
				constSlot.initialize_slot(UserData.factorySlots[i], i);
			}
			else
			{
				constSlot.set_as_unreachable();
			}
			// Slots after the first LOCKED one are shown as unreachable. The locked slot itself is
			// still initialized, so its unlock button appears.
			if (UserData.factorySlots[i].slotState == ConstructionSlot.SlotState.LOCKED)
			{
				factoryIndicatorRaised = true;
			}
		}

		mainWindowRef.SetActive(true);
	}

	//start regular construction in the sub windows
	public void start_reg_construction()
	{
		// A non-empty tutorial message forces a fixed unit id instead of a random drop.
		if (string.IsNullOrEmpty(OVTutorialSystem.tutorialSystemMessage))
		{
			this.transform.GetChild(slotAcc).gameObject.GetComponent<ConstructionSlot>().finalize_construction(ConstructionType.REGULAR, regularDrop.get_drop());
		}
		else //tutorial
		{
			this.transform.GetChild(slotAcc).gameObject.GetComponent<ConstructionSlot>().finalize_construction(ConstructionType.REGULAR, "T00000092");
		}
		UserData.totalConstructionCount++;
		
	}
	//start advanced construction in the sub windows
	public void start_adv_construction()
	{
		this.transform.GetChild(slotAcc).gameObject.GetComponent<ConstructionSlot>().finalize_construction(ConstructionType.ADVANCED, regularDrop.get_drop());
	}

    public void create_new_factory_data(int totalSlotCount, int unlockedSlotCount)
    {
        // The new array gives every slot default values; the loop below only sets the state. For
        // example, (5, 1) gives slot 0 NOTUSED and slots 1 to 4 LOCKED.
        UserData.FactoryConstState[] tmpfactoryData = new UserData.FactoryConstState[totalSlotCount];
        UserData.factorySlots = new List<UserData.FactoryConstState>(tmpfactoryData);

		for (int i = 0; i < UserData.factorySlots.Count; ++i)
		{
			// Each entry is copied out, changed and written back; changing the copy alone would
			// leave the list as it was.
			UserData.FactoryConstState slot = UserData.factorySlots[i];
			if (i < unlockedSlotCount)
			{
				slot.slotState = ConstructionSlot.SlotState.NOTUSED;
			}
			else
			{
				slot.slotState = ConstructionSlot.SlotState.LOCKED;
			}

			UserData.factorySlots[i] = slot;
		}
    }
}
