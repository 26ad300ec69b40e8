using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

/*
 Deal with individual slot
	-> Construction Timer
		+ Timer for construction
		+ Finished construction
	-> Constructs a tank
*/
public class ConstructionSlot : MonoBehaviour
{
	public enum SlotState{
		NOTUSED = 0,
		INUSE = 1,
		COMPLETE = 2,
		LOCKED = 3
	}
	//Button Group
	public GameObject startConstButton;
	public GameObject constCompleteButton;
	public GameObject unlockSlotButton;
	public GameObject skipBuildTime;
	public Text windowState;

	//Image
	public Image slotIcon;
	public Sprite slotAvailableSprite;
	public Sprite constructingSprite;
	public Sprite completeSprite;
	public Sprite lockedSprite;
	public GameObject inUseSilhouette;
	public GameObject unlockResDisplay;

	//Timer
	CustomTimer myTimer;
	public Text timerDisplay;

	//Save Data State
	public UserData.FactoryConstState myState;
	public int slotUnlockCost;

	//max card limit popup
	public GameObject maxCardLimit;

	//speedup
	public Text coreReqDisplay;
	public Button adBUttonPopup;
	public GameObject adPopup;

	int mySlotCtr;
	int coreSkipReq;

	//info display
	public GameObject infoDisplay;

	public GameObject constructionOptionWindow;

	public void unlock_slot()
	{
		if (UserData.cores.curResourceCount >= slotUnlockCost)
		{
			UserData.cores.curResourceCount -= slotUnlockCost;
			myState.slotState = SlotState.NOTUSED;
			initialize_slot(myState, mySlotCtr);
			WCFServerConnection.SavePlayerData();
		}

        gameObject.transform.parent.gameObject.GetComponent<ConstructionWindow>().initialize_window();

	}

	public void set_as_unreachable()
	{
		startConstButton.SetActive(false);
		constCompleteButton.SetActive(false);
		unlockSlotButton.SetActive(false);
		timerDisplay.gameObject.SetActive(false);
		windowState.text = "LOCKED";
		slotIcon.sprite = lockedSprite;
	}

	public void initialize_slot(UserData.FactoryConstState factoryState, int slotCtr)
	{
		mySlotCtr = slotCtr;
		myState = factoryState;

		startConstButton.SetActive(false);
		constCompleteButton.SetActive(false);
		unlockSlotButton.SetActive(false);
		skipBuildTime.SetActive(false);
        if(unlockResDisplay != null)
        {
            unlockResDisplay.SetActive(false);
        }

		timerDisplay.gameObject.SetActive(false);
		infoDisplay.SetActive(false);
		inUseSilhouette.SetActive(false);

		try
		{
			CustomTimer.convert_to_system_struct(myState.adAvailableTime);
		}
		catch
		{
			myState.adAvailableTime = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime());
		}

		//initialize parameters depending on which construction state is at?
		if (factoryState.slotState == SlotState.NOTUSED)
		{
			windowState.text = "AVAILABLE";
			slotIcon.sprite = slotAvailableSprite;
			startConstButton.SetActive(true);
			infoDisplay.SetActive(true);
			adBUttonPopup.gameObject.SetActive(false);
			adBUttonPopup.interactable = false;
		}
		else if (factoryState.slotState == SlotState.INUSE)
		{
			windowState.text = "CONSTRUCTING...";
			slotIcon.sprite = constructingSprite;
			inUseSilhouette.SetActive(true);
			skipBuildTime.SetActive(true);

			if(myTimer == null)
			{
				myTimer = new CustomTimer(UserData.factorySlots[slotCtr].startTime, UserData.factorySlots[slotCtr].endTime);
			}
			timerDisplay.gameObject.SetActive(true);

			if (myTimer.check_time_ended())
			{
				windowState.text = "COMPLETED";
				myState.slotState = SlotState.COMPLETE;
				initialize_slot(myState, mySlotCtr);
			}
			else
			{
				adBUttonPopup.gameObject.SetActive(true);
				Debug.Log(CustomTimer.convert_to_system_struct(factoryState.adAvailableTime) < CustomTimeManager.CurInstance.GetUTCTime());
				adBUttonPopup.interactable = (CustomTimer.convert_to_system_struct(factoryState.adAvailableTime) < CustomTimeManager.CurInstance.GetUTCTime());
			}

		}
		else if (factoryState.slotState == SlotState.LOCKED)
		{
			windowState.text = "LOCKED";
			slotIcon.sprite = lockedSprite;
			unlockSlotButton.SetActive(true);
			unlockResDisplay.SetActive(true);
			adBUttonPopup.gameObject.SetActive(false);
		}
		else if (factoryState.slotState == SlotState.COMPLETE)
		{
			windowState.text = "COMPLETED";
			slotIcon.sprite = completeSprite;
			inUseSilhouette.SetActive(true);
			constCompleteButton.SetActive(true);
			adBUttonPopup.gameObject.SetActive(false);
		}

		UserData.factorySlots[slotCtr] = myState;
	}

	//initiate construction
	public void initiate_construction()
	{
		gameObject.transform.parent.gameObject.GetComponent<ConstructionWindow>().slotAcc = mySlotCtr;
		gameObject.transform.parent.gameObject.GetComponent<ConstructionWindow>().initiate_construction();
	}


	//finalize_construction -> set the same data to online DB, set the state to be inuse
	private System.Collections.IEnumerator construct_tank(ConstructionWindow.ConstructionType constType, string droppedTank)
	{
		if (constType == ConstructionWindow.ConstructionType.REGULAR)
		{
            if (UserData.oil.curResourceCount >= GameData.REGBUILD_OIL_COST && UserData.metal.curResourceCount >= GameData.REGBUILD_METAL_COST && UserData.currency.curResourceCount >= GameData.REGBUILD_CURRENCY_COST)
            {
                myState.slotState = SlotState.INUSE;
				//subtract resource
				UserData.oil.curResourceCount -= GameData.REGBUILD_OIL_COST;
				UserData.metal.curResourceCount -= GameData.REGBUILD_METAL_COST;
				UserData.currency.curResourceCount -= GameData.REGBUILD_CURRENCY_COST;


                //Record data on window
				UnitData tmpUnitData = UnitDictionary.unitDictionaryRef.get_unit_data(droppedTank);
				//check the build time
				if (tmpUnitData.myData.rarity == 1)
				{
					myTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + TimeSpan.FromHours(GameData.TIER1_BUILD));
				}
				else if (tmpUnitData.myData.rarity == 2)
				{
					myTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + TimeSpan.FromHours(GameData.TIER2_BUILD));
				}
				else if (tmpUnitData.myData.rarity == 3)
				{
					myTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + TimeSpan.FromHours(GameData.TIER3_BUILD));
				}
				else if (tmpUnitData.myData.rarity == 4)
				{
					myTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + TimeSpan.FromHours(GameData.TIER4_BUILD));
				}
				else if (tmpUnitData.myData.rarity == 5)
				{
					myTimer = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + TimeSpan.FromHours(GameData.TIER5_BUILD));
				}

                myState.constType = constType;
                myState.startTime = myTimer.TimeStart;
                myState.endTime = myTimer.TimeEnd;
                myState.droppedTank = droppedTank;

                constructionOptionWindow.SetActive(false);
				
                
                UserData.factorySlots[mySlotCtr] = myState;
				WCFServerConnection.SavePlayerData();
                //wait on the server save flag
                while (WCFServerConnection.SaveInProgress)
                {
                    yield return null;
                }

				#if UNITY_ANDROID
				if (Application.platform == RuntimePlatform.Android)
				{
					mixpanel.Value eventProperties = new mixpanel.Value();
					eventProperties["Unit Tier"] = tmpUnitData.myData.rarity;
					eventProperties["Unit Name"] = tmpUnitData.myData.unitName;
					AnalyticsScript.CurrentInstance.EventTracking("Construction", eventProperties);
					if (Application.platform == RuntimePlatform.Android)
					{
						GPGAchievementManager.CurInstance.IncrementAchievement("YOUR_ACHIEVEMENT_ID", 1);
					}
				}
				#endif

                initialize_slot(myState, mySlotCtr);
			}
            else
            {
                
                gameObject.transform.parent.gameObject.GetComponent<ConstructionWindow>().display_not_enought_resource_text(ConstructionWindow.ConstructionType.REGULAR);
                yield return null;
            }
			
		}
	}

	public void finalize_construction(ConstructionWindow.ConstructionType constType, string droppedTank)
	{
		StartCoroutine(construct_tank(constType, droppedTank));
	}

	//SYNCHRONIZE SLOT DATA
	void synchronize_slot()
	{
		UserData.factorySlots[mySlotCtr] = myState;
	}

	//Reset the data
	public void factory_slot_reset()
	{
		if(UserData.tankList.Count < UserData.maxCardLimit)
		{
			myState.slotState = SlotState.NOTUSED;
			synchronize_slot();
			gameObject.transform.parent.gameObject.GetComponent<ConstructionWindow>().add_tank_to_user(myState.droppedTank);
			initialize_slot(myState, mySlotCtr);
		}
		else //if max, have to warn user
		{
			maxCardLimit.SetActive(true);
		}
	}

	//finish construction
	public void finish_construction()
	{
		UserData.FactoryConstState slot = UserData.factorySlots[mySlotCtr];
		slot.endTime = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime());
		slot.slotState = SlotState.COMPLETE;
		UserData.factorySlots[mySlotCtr] = slot;
		initialize_slot(UserData.factorySlots[mySlotCtr], mySlotCtr);
		UnitData tmpUnit = UnitDictionary.unitDictionaryRef.get_unit_data(UserData.factorySlots[mySlotCtr].droppedTank);
		ArmorBlitzAnalytics.send_custom_event_analytics("CoreSpendEvent", "construction_skip_event", "tier " + tmpUnit.myData.rarity);
		AmazonCognitoServices.SavePlayerData(true);
	}

    //Speedup Func
    public ConstructionConfirmWindow constConfirmWindow;
    public void skip_const_init()
    {
        //Popup confirmation window
		//Start the window
		constConfirmWindow.set_construction_skip_window(this, coreSkipReq);
		constConfirmWindow.gameObject.SetActive(true);
    }

	//use ad subtraction mechanism
	public void reduce_timer_val(int hour)
	{
		//Change timer
		DateTime newEndTime = myTimer.SystemTimeEnd - new TimeSpan(hour, 0, 0);
		myTimer = new CustomTimer(myTimer.SystemTimeStart, newEndTime);
		UserData.FactoryConstState slot = UserData.factorySlots[mySlotCtr];
		slot.endTime = CustomTimer.convert_to_my_structure(newEndTime);
		slot.adAvailableTime = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(GameData.AD_CD_Time, 0, 0));
		UserData.factorySlots[mySlotCtr] = slot;
		myState = UserData.factorySlots[mySlotCtr];
		
		initialize_slot(myState, mySlotCtr);
        
        AmazonCognitoServices.SavePlayerData(true);
	}

	public void initialize_ad_popup()
	{
		adPopup.gameObject.SetActive(true);
		UnityAdsSystem.curSlotPressed = mySlotCtr;
	}

	void Update()
	{
		if (myState.slotState == SlotState.INUSE)
		{
			timerDisplay.text = CustomTimer.get_string_representation(myTimer.get_time_remaining());

			//Esimate core required for speedup
			coreSkipReq = Mathf.CeilToInt((float)(myTimer.SystemTimeEnd - CustomTimeManager.CurInstance.GetUTCTime()).TotalMinutes * 0.06f);
			coreReqDisplay.text = "x" + coreSkipReq.ToString();

			//show ad available text
			GameObject adPopupText = adBUttonPopup.transform.GetChild(0).gameObject;
			if (!adBUttonPopup.interactable)
			{
				adPopupText.SetActive(true);
				TimeSpan adWaitLeft = CustomTimer.convert_to_system_struct(myState.adAvailableTime) - CustomTimeManager.CurInstance.GetUTCTime();
				adPopupText.GetComponent<TMPro.TextMeshProUGUI>().text = adWaitLeft.Hours.ToString() + "h" + adWaitLeft.Minutes.ToString() + "m" + adWaitLeft.Seconds + "s";
			}
			else
			{
				adPopupText.SetActive(false);
			}

			if (myTimer.check_time_ended())
			{
				myState.slotState = SlotState.COMPLETE;
				initialize_slot(myState, mySlotCtr);
			}
		}
	}
}
