/*
 * Runs one scouting slot card through its life: unlocking the slot, loading a tank, deploying it,
 * retrieving or rescuing it, and paying out rewards. The slot state is an int that mirrors
 * GameData.ScoutingState and is saved in UserData.scoutingList[scoutSlot]. initialize_unit_card
 * rebuilds the card from that saved entry. For deployed states it replays the journal through
 * create_events, which seeds two random generators from the deploy time so the same events come
 * back after a reload. Update then rolls one event per new minute, adding up resources and damage;
 * damage reaching durability marks the tank DIED. get_rewards turns the totals into resources,
 * drops and experience, then resets the slot to AVAILABLE.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;


public class ScoutingUnitHandler : MonoBehaviour {

	/// <summary>
	/// Index into UserData.scoutingList and the slot number used for the unlock price; it is
	/// compared with ScoutingSystem.SCOUT_CURRENTSLOT to decide whether the shared journal panel is
	/// updated live.
	/// </summary>
	public int scoutSlot;
	//UI elements to display data
	[HideInInspector]
	public ScoutingSystem scoutingSystemRef;

	/// <summary>
	/// Holds a GameData.ScoutingState as an int; the code compares states with &lt; and &gt;=, so
	/// their numeric order matters: at or above CONFIRMED means a tank is loaded, and at or above
	/// DEPLOYED means a journal exists.
	/// </summary>
	private int state = (int)GameData.ScoutingState.NONE;
	[Tooltip ("Initialize by instantiator")]
	private UIScreenSwapper screenSwapper;

	public GameObject smallCard;
	public GameObject scoutDetails;
	public TimeSpanDisplay timeSpanDisplay;
	public Button slotSelectionBtn;

	#region Visual Display
	public Image unitBGDisplay;
	[Tooltip("CardS_l")]
	public Sprite[] unitBG;

	public Image unitFrameDisplay;
	[Tooltip("card_s_frame")]
	public Sprite[] unitFrame;

	public Image unitPortraitDisplay;
	public Image unitTypeDisplay;
	[Tooltip("CardS_l_label")]
	public Sprite[] unitType;

	public TextMeshProUGUI unitCostTextDisplay;
	public TextMeshProUGUI levelDisplay;
	public Image unitRarityDisplay;
	[Tooltip("rate1 - rate5")]
	public Sprite[] unitRaritySprites;
	[HideInInspector]
	public List<Sprite> itemsFoundList = new List<Sprite>();

	#endregion
	[HideInInspector]
	public int tankType = 1;

	[HideInInspector]
	public string tankID;
	public TextMeshProUGUI tanksName;

	[HideInInspector]
	public int totalDur;
	int currentDur;
	public TextMeshProUGUI durability;
	public TextMeshProUGUI dps;

	public TextMeshProUGUI description;
	public TextMeshProUGUI selectTankText;

	public Button emptyPortraitSelection;
	public Button deployButton;

	public Button unlockSlotButton;
	public TextMeshProUGUI unlockCostText;
	int unlockCost;

	[HideInInspector]
	public int totalOilFound = 0,
	totalMetalFound = 0,
	totalCurrencyFound = 0,
	totalCoresFound = 0,
	totalItemsFound = 0,
	totalDamageTaken = 0,
	totalExperienceGain = 0;


	/// <summary>
	/// The tank's save data for this slot; add_experience raises its level and experience before
	/// get_rewards puts it back into UserData.tankList.
	/// </summary>
	UserData.TankSaveData tempSaveData;

	[HideInInspector]
	public Sprite fullImage;

	[HideInInspector]
	public int cardCtr;//used for tracking which tank is placed


	[HideInInspector]
	public string normalName;

	public GameObject unlockSlotWarning;
	public GameObject deployWindow;
	public GameObject retrieveWindow;
	public GameObject reviveWindow;
	/// <summary>
	/// UTC arrival time; retrieve_card sets it, or it is read back from the saved dateReturn, and
	/// Update compares the current time against it.
	/// </summary>
	DateTime returnTime;

	public TextMeshProUGUI reviveCostText;
	/// <summary>
	/// Revive price computed in handle_deploy_button and charged in revive_card.
	/// </summary>
	int coinCost;

	/// <summary>
	/// Both are seeded with the same value from the deploy time in create_events, and every
	/// new_event call draws once from each. Replaying from the same deploy time therefore gives the
	/// same events in the same order.
	/// </summary>
	System.Random rand;
	System.Random randEvent;

	/// <summary>
	/// Set by new_event once the event minute reaches minutesToReturn; it stops the replay loops
	/// and the catch-up loop in Update.
	/// </summary>
	bool returning = false;
	[HideInInspector]
	public int minutesToDeath = -1, minutesToReturn = -1, minutesSinceDeploy = 0;

	/// <summary>
	/// Last minute for which an event was rolled live; Update compares it with minutesSinceDeploy
	/// to tell when a new minute has started.
	/// </summary>
	int minuteCounter = 0;
	/// <summary>
	/// create_events splits the replay at minutesSinceDeploy minus this many minutes.
	/// </summary>
	int thirtyMins = 30;

	#region Journal Handling

	/// <summary>
	/// One journal line: the event, plus the time elapsed since deployment when it happened.
	/// </summary>
	public struct JournalEntry{
		public ScoutingEventHandler.ScoutingEvent content;
		public TimeSpan timeStamp;

		public JournalEntry(ScoutingEventHandler.ScoutingEvent contentIn, TimeSpan timeStampIn){
			content = contentIn;
			timeStamp = timeStampIn;
		}
	}

	/// <summary>
	/// Kept to at most 20 entries by add_journal_entry, which drops the oldest.
	/// </summary>
	public Queue<JournalEntry> displayList = new Queue<JournalEntry>();
	#endregion

	/// <summary>
	/// Writes both the field and the saved slot entry so they stay in step; persisting the save is
	/// left to the caller.
	/// </summary>
	public void update_state (int num){
		state = num;
		UserData.scoutingList [scoutSlot].state = state;
	}

	public int get_state(){
		return state;
	}

	/// <summary>
	/// Slots 1 to 4 have fixed prices; any other slot number, such as slot 0, costs 0.
	/// </summary>
	private int assign_unlock_cost (int slotNum){

		if (slotNum == 1) {
			return 5000;
		} else if (slotNum == 2) {
			return 15000;
		} else if (slotNum == 3) {
			return 50000;
		} else if (slotNum == 4) {
			return 100000;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Resets the scouting totals, then takes the state from the saved slot rather than from a
	/// parameter and shows or hides the card parts to match. tankData is used only when a tank is
	/// loaded. unlock_scouting_slot, deploy_card and get_rewards call this again after changing the
	/// save.
	/// </summary>
	public void initialize_unit_card (ScoutingSystem reference, int scoutSlotNumber, UserData.TankSaveData tankData){
		//Set scouting stats to 0
		totalOilFound = 0;
		totalMetalFound = 0;
		totalCurrencyFound = 0;
		totalCoresFound = 0;
		totalItemsFound = 0;
		totalDamageTaken = 0;
		totalExperienceGain = 0;
		minutesToDeath = -1;
		minutesToReturn = -1;
		returning = false;
		minutesSinceDeploy = 0;

		screenSwapper = reference.gameObject.GetComponent<UIScreenSwapper> ();
		scoutingSystemRef = reference;
        scoutSlot = scoutSlotNumber;

        // Callers must write the new state into the save before calling, as unlock_scouting_slot
        // and deploy_card do.
        state = UserData.scoutingList[scoutSlot].state;
        #region Display Toggling

        smallCard.SetActive(state > (int)GameData.ScoutingState.AVAILABLE);  //0 = locked, 1 = empty, 2 = loaded
        scoutDetails.SetActive(state > (int)GameData.ScoutingState.AVAILABLE);
        // The prompt text shows only for NONE and AVAILABLE; the time display is hidden only while
        // CONFIRMED.
        selectTankText.gameObject.SetActive(state < (int)GameData.ScoutingState.CONFIRMED);

        emptyPortraitSelection.interactable = state == (int)GameData.ScoutingState.AVAILABLE;
        timeSpanDisplay.gameObject.SetActive(state != (int)GameData.ScoutingState.CONFIRMED);

        #endregion

        if (state == (int)GameData.ScoutingState.NONE){
			selectTankText.text = "Scouting Slot Locked";
			unlockSlotButton.gameObject.SetActive(true);
			unlockCost = assign_unlock_cost (scoutSlot);
			unlockCostText.text = unlockCost.ToString();
		}
		else if (state == (int)GameData.ScoutingState.AVAILABLE){
			selectTankText.text = "Select a Unit for Scouting";
			unlockSlotButton.gameObject.SetActive(false);
		}
		if (state >= (int)GameData.ScoutingState.CONFIRMED)
		{
			tempSaveData = tankData;
			description.text = "Ready to Scout";
			tankID = tankData.tankID;

			UnitData tankRef = UnitDictionary.unitDictionaryRef.get_unit_data(tankData.tankID);
			unitBGDisplay.sprite = unitBG[(int)tankRef.myData.tankType];
			unitFrameDisplay.sprite = unitFrame[(int)tankRef.myData.tankType];
			unitPortraitDisplay.sprite = tankRef.TankFaceSprite;
			fullImage = tankRef.TankPortraitXL;

			unitTypeDisplay.sprite = unitType[(int)tankRef.myData.tankType];
			tankType = (int)tankRef.myData.tankType;
			unitCostTextDisplay.text = tankRef.myData.tankCost.ToString();
			levelDisplay.text = "Lv. " + tankData.level;

			unitRarityDisplay.sprite = unitRaritySprites [tankRef.myData.rarity - 1];
			normalName = tankRef.myData.normalName.ToString();
			tanksName.text = normalName + " - " + tankRef.myData.unitName.ToString();

			// Element 0 is used as durability and element 1 as the dps shown.
			var benchmarkStats = UnitData.calculate_benchmark_stats(tankData);
			totalDur = benchmarkStats [0];
			currentDur = totalDur;

			dps.text = benchmarkStats [1].ToString();


			if (state >= (int)GameData.ScoutingState.DEPLOYED) {
				slotSelectionBtn.interactable = true;
				// Starting minuteCounter at the elapsed minutes makes Update roll only minutes
				// after this point; create_events replays the ones before.
				minutesSinceDeploy = (int)get_time_deployed ().TotalMinutes;
				minuteCounter = minutesSinceDeploy;
				if (state == (int)GameData.ScoutingState.RETURNING || state == (int)GameData.ScoutingState.RETURNED) {
					returnTime = CustomTimer.convert_to_system_struct(UserData.scoutingList [scoutSlot].dateReturn);
					// Total minutes from deployment to arrival; new_event compares event minutes
					// against it, so it has to be set before the replay below.
					minutesToReturn = (int)(returnTime - CustomTimer.convert_to_system_struct (UserData.scoutingList [scoutSlot].dateDeployed)).TotalMinutes;
				}
				if (state == (int)GameData.ScoutingState.RETURNED) {
					description.text = "Scouting Done";
				}
				create_events (UserData.scoutingList [scoutSlot].dateDeployed);
			}

            // Applies the damage totalled by the replay, which can switch a DEPLOYED tank to DIED.
            update_damage();
            assign_button_status ();
		}
	}

	/// <summary>
	/// Charges unlockCost without checking funds here; Update enables the button only when currency
	/// covers the cost. The saved state is set first because initialize_unit_card reads it.
	/// </summary>
	public void unlock_scouting_slot(){
		unlockSlotWarning.GetComponent<TargetScaleModifier> ().toggle_popup ();
		UserData.add_resource (UserData.ResourceType.Currency, -unlockCost);
		UserData.scoutingList [scoutSlot].state = (int)GameData.ScoutingState.AVAILABLE;
		initialize_unit_card (scoutingSystemRef, scoutSlot, UserData.scoutingList [scoutSlot].tankData);
		AmazonCognitoServices.SavePlayerData();
	}

	public void select_scout_from_tanklist(){
		// Opens the tank picker only for an empty slot and only if the picker is not already set
		// up, then marks this slot as current.
		if (state == (int)GameData.ScoutingState.AVAILABLE && !scoutingSystemRef.tankSelect.initialized) {
			scoutingSystemRef.tankSelect.initialize_screen (this);
			ScoutingSystem.SCOUT_CURRENTSLOT = scoutSlot;
		}
	}

	/// <summary>
	/// Ignored while the tank picker is open; otherwise it makes this slot current and shows the
	/// journal from DEPLOYED on.
	/// </summary>
	public void select_slot(){
        if(scoutingSystemRef.tankSelect.gameObject.activeSelf == false)
        {
			ScoutingSystem.SCOUT_CURRENTSLOT = scoutSlot;
			ScoutingSystem.SCOUT_CURRENTSLOT = scoutSlot;

			scoutingSystemRef.scoutingJournal.gameObject.SetActive(state >= (int)GameData.ScoutingState.DEPLOYED);
			scoutingSystemRef.scoutingJournal.gameObject.SetActive(state >= (int)GameData.ScoutingState.DEPLOYED);
            scoutingSystemRef.scoutingDescription.SetActive(false);
            scoutingSystemRef.scoutingDescription.SetActive(false);

			scoutingSystemRef.scoutingJournal.initialize_journal (this);
			scoutingSystemRef.scoutingJournal.initialize_journal (this);
        }
	}
    
    /// <summary>
    /// Sets the button label for each state; it changes interactable only for RETURNING (off) and
    /// RETURNED (on).
    /// </summary>
    private void assign_button_status (){
		switch (state) {
		case (int)GameData.ScoutingState.CONFIRMED://Normal, tank loaded, ready to deploy
			deployButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Deploy";
			break;
		case (int)GameData.ScoutingState.DEPLOYED://is deployed, is scouting
			deployButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Retrieve";
			break;
		case (int)GameData.ScoutingState.RETURNING://is retrieving
			deployButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Returning";
			deployButton.interactable = false;
			break;
		case (int)GameData.ScoutingState.RETURNED: // has been retrieved
			deployButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Get";
			deployButton.interactable = true;
			break;
		case (int)GameData.ScoutingState.DIED: // has died
			deployButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "Rescue";
			break;
		default:
			Debug.Log ("Tank not deployed");
			break;
		}
	}

	/// <summary>
	/// Acts by state; RETURNING and the empty or locked states do nothing here.
	/// </summary>
	public void handle_deploy_button(){
		if (state == (int)GameData.ScoutingState.CONFIRMED) {
			deployWindow.GetComponent<TargetScaleModifier> ().toggle_popup ();
		} else if (state == (int)GameData.ScoutingState.DEPLOYED) {
			retrieveWindow.GetComponent<TargetScaleModifier> ().toggle_popup ();
		} else if (state == (int)GameData.ScoutingState.RETURNED) {
			get_rewards ();
		} else if (state == (int)GameData.ScoutingState.DIED) {
			
			// The price is 100 coins per hour survived, truncated: death at 90 minutes gives 1.5 h
			// × 100 = 150. The confirm button is enabled only if the player has at least that much
			// currency.
			coinCost = (int)(TimeSpan.FromMinutes (minutesToDeath).TotalHours * 100);
			reviveCostText.text = coinCost.ToString ();
			reviveCostText.transform.parent.gameObject.GetComponent<Button> ().interactable =
				UserData.currency.curResourceCount >= coinCost;
			reviveWindow.GetComponent<TargetScaleModifier> ().toggle_popup();
		}

	}

	/// <summary>
	/// Deploys only if the slot is not already DEPLOYED and the loaded tank matches the tankList
	/// entry at cardCtr; otherwise, on Android, the mismatch is reported to analytics.
	/// </summary>
	public void deploy_card(){
		deployWindow.GetComponent<TargetScaleModifier> ().toggle_popup ();
		//slot is free
		scoutingSystemRef.tankSelect.deactivate_screen ();
		//meaning the ID selected is the same as the tank slot and tank save data matches
		if (UserData.scoutingList [scoutSlot].state != (int)GameData.ScoutingState.DEPLOYED && tempSaveData.tankID == UserData.tankList[cardCtr].tankID)
        {
            // The save is updated before initialize_unit_card, which reads DEPLOYED and replays
            // from the new dateDeployed; just after deploying, only the start entry is added.
            UserData.scoutingList[scoutSlot].state = (int)GameData.ScoutingState.DEPLOYED;
            UserData.scoutingList[scoutSlot].tankData = tempSaveData;
            UserData.scoutingList[scoutSlot].dateDeployed = CustomTimer.convert_to_my_structure(CustomTimeManager.CurInstance.GetUTCTime ()); 

            initialize_unit_card(scoutingSystemRef, scoutSlot, tempSaveData);

            // The tank leaves the collection while scouting; get_rewards adds tempSaveData back.
            UserData.tankList.RemoveAt(cardCtr);
            
            AmazonCognitoServices.SavePlayerData();
			assign_button_status ();
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                mixpanel.Value logData = new mixpanel.Value();
                logData["errorMsg"] = "Error while deploying unit! Unit is already deployed to " + scoutSlot;
                logData["Unit to deploy"] = UserData.tankList[cardCtr].tankID;
                logData["Unit deployed"] = UserData.scoutingList[scoutSlot].tankData.tankID;
                logData["Unit temporarily stored"] = tempSaveData.tankID;

                AnalyticsScript.CurrentInstance.GASendExceptionData("Error while deploying units in scout!", logData);
            }
        }
	}


	/// <summary>
	/// Sets the return trip. A positive minutesToReturn (left by a death at 20% of minutesToDeath)
	/// is used as is; otherwise the trip takes 20% of the minutes deployed, truncated, so 100
	/// minutes out gives a 20-minute trip.
	/// </summary>
	public void retrieve_card(){
		//return to base

		if (retrieveWindow.activeSelf) {
			retrieveWindow.GetComponent<TargetScaleModifier> ().toggle_popup ();
		}

		TimeSpan returnInterval;
		if (minutesToReturn > 0) {
			returnInterval = TimeSpan.FromMinutes (minutesToReturn);
		} else {
			returnInterval = TimeSpan.FromMinutes ((int)(minutesSinceDeploy * 0.2f));
		}

		returnTime = CustomTimeManager.CurInstance.GetUTCTime () + returnInterval;
		UserData.scoutingList [scoutSlot].dateReturn = CustomTimer.convert_to_my_structure (returnTime);
		// Turns minutesToReturn into total minutes from deployment to arrival (100 + 20 = 120 in
		// the example above), which new_event uses to set returning.
		minutesToReturn = (int)(returnTime - CustomTimer.convert_to_system_struct (UserData.scoutingList [scoutSlot].dateDeployed)).TotalMinutes;

		update_state ((int)GameData.ScoutingState.RETURNING);
		assign_button_status ();
		AmazonCognitoServices.SavePlayerData();
	}
	
	/// <summary>
	/// Charges coinCost, then starts the return through retrieve_card, which uses the death-based
	/// return time; the state goes from DIED to RETURNING.
	/// </summary>
	public void revive_card(){
		
		reviveWindow.GetComponent<TargetScaleModifier> ().toggle_popup ();
		//pay the cost, via coin
		UserData.add_resource(UserData.ResourceType.Currency, -coinCost);
		retrieve_card ();

	}

	#region Gains Related Methods
	/// <summary>
	/// Adds the gain, then levels up while below GameData.MAXLEVEL and the experience covers the
	/// requirement. The requirement is looked up again on each pass because it depends on the new
	/// level. Leftover experience carries over.
	/// </summary>
	public void add_experience(){
		tempSaveData.experience += totalExperienceGain;
		while (tempSaveData.level < GameData.MAXLEVEL && tempSaveData.experience >= BaseUnitStat.get_exp_value(tempSaveData))
		{
			tempSaveData.experience -= BaseUnitStat.get_exp_value(tempSaveData);
			tempSaveData.level++;
		}
	}

	public void get_rewards(){

		// Experience equals the minutes from deployment to arrival: a tank that arrives 120
		// minutes after deploying gains 120.
		totalExperienceGain = (int)(returnTime - CustomTimer.convert_to_system_struct(UserData.scoutingList[scoutSlot].dateDeployed)).TotalMinutes;
		add_experience ();
		UserData.tankList.Add (tempSaveData);
		UserData.add_resource (UserData.ResourceType.Oil, totalOilFound);
		UserData.add_resource (UserData.ResourceType.Metal, totalMetalFound);
		UserData.add_resource (UserData.ResourceType.Currency, totalCurrencyFound);
		UserData.add_resource (UserData.ResourceType.Cores, totalCoresFound);

		int itemCtr = 0, unitCtr = 0;
		// Makes one drop draw per collected item slot. An ID that ItemDictionary does not find is
		// treated as a unit ID. Its face sprite is listed even when add_tank_to_collection returns
		// false, but unitCtr counts only successful adds.
		for (int ctr = 0; ctr < totalItemsFound; ctr++) {
			string dropID = scoutingSystemRef.table.get_drop();
			Item itemFound = ItemDictionary.curItemDictionary.find_item_by_ID(dropID);
			if (itemFound != null) {
				itemCtr++;
				UserData.add_item (UserData.create_new_item (itemFound));
				itemsFoundList.Add (itemFound.itemSprite);
			}
			else {
				if (UserData.add_tank_to_collection (UserData.create_new_tank (dropID, 1), true))
				{
					unitCtr++;
				}

				UnitData data = UnitDictionary.unitDictionaryRef.get_unit_data (dropID);
				itemsFoundList.Add (data.TankFaceSprite);
			}
		}

		if (unitCtr > 0) {
			AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement ("ingenuity", unitCtr.ToString ());
		}
		if (itemCtr > 0) {
			AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement ("valor", itemCtr.ToString ());
		}
	
		// The rewards screen is set up before the slot is reset below, while the totals and
		// itemsFoundList still hold this trip's values.
		scoutingSystemRef.scoutingRewards.initialize (this);

		// Replaces the saved slot with a fresh ScoutSaveData, sets it AVAILABLE, then re-runs
		// initialize_unit_card, which zeroes the totals.
		UserData.scoutingList [scoutSlot] = new UserData.ScoutSaveData ();
		update_state ((int)GameData.ScoutingState.AVAILABLE);
		initialize_unit_card (scoutingSystemRef, scoutSlot, UserData.scoutingList[scoutSlot].tankData);
		displayList.Clear ();
		scoutingSystemRef.scoutingJournal.gameObject.SetActive(false);
		AmazonCognitoServices.SavePlayerData ();
	}

	/// <summary>
	/// Item cap per trip: type 1 carries 3, type 2 carries 4, any other type 2.
	/// </summary>
	int get_max_item_slots(int tankType){
		if (tankType == 1) {
			return 3;
		} else if (tankType == 2) {
			return 4;
		} else {
			return 2;
		}
	}

	/// <summary>
	/// Resource events add their amount and refresh the matching label on the shared journal. Item
	/// events count up to the tank type's cap. Damage events add a flat amount. Percentage events
	/// take a share of totalDur: 5 on 800 durability adds 40.
	/// </summary>
	void add_event_effect (ScoutingEventHandler.ScoutingEvent scoutEvent){
		switch (scoutEvent.eventType) {
		case ScoutingEventHandler.ScoutingEventTypes.Oil:
			totalOilFound += scoutEvent.amount;
			scoutingSystemRef.scoutingJournal.oilAmt.text = totalOilFound.ToString ();
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Metal:
			totalMetalFound += scoutEvent.amount;
			scoutingSystemRef.scoutingJournal.metalAmt.text = totalMetalFound.ToString ();
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Currency:
			totalCurrencyFound += scoutEvent.amount;
			scoutingSystemRef.scoutingJournal.currencyAmt.text = totalCurrencyFound.ToString ();
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Cores:
			totalCoresFound += scoutEvent.amount;
			scoutingSystemRef.scoutingJournal.coreAmt.text = totalCoresFound.ToString ();
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Item:
			if (totalItemsFound < get_max_item_slots (tankType)) {
				totalItemsFound++;
			}
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Damage:
			totalDamageTaken += scoutEvent.amount;
			break;
		case ScoutingEventHandler.ScoutingEventTypes.Percentage:
			totalDamageTaken += (int)((float)totalDur * (float)scoutEvent.amount / 100.0f);
			break;
		default:
			break;
		}
	}
	#endregion
	#region Event Generation For Journal

	/// <summary>
	/// Draws from both generators on every call, so replay and live play stay in the same sequence.
	/// After the effect is applied, reaching the return minute sets returning. Otherwise, damage at
	/// or above durability records the death minute and a return time of 20% of it (death at 50
	/// gives 10), and a DEPLOYED tank becomes DIED.
	/// </summary>
	JournalEntry new_event(int minuteCount){
		ScoutingEventHandler.ScoutingEvent curEvent = scoutingSystemRef.scoutingEvents.generate_event (tankType,
			rand.Next (0, scoutingSystemRef.scoutingEvents.MAXROLL), randEvent.Next ());

		if (curEvent.eventType == ScoutingEventHandler.ScoutingEventTypes.Item && totalItemsFound >= get_max_item_slots (tankType)) {
			curEvent.amount = 0; //no room left in the bag: the item is not taken
		}
		add_event_effect (curEvent);
		if (minutesToReturn > 0 && minuteCount >= minutesToReturn) {
			returning = true;
		} else if (totalDamageTaken >= totalDur) {
			minutesToDeath = minuteCount;
			minutesToReturn = (int)(minutesToDeath * 0.2f);
			if (state == (int)GameData.ScoutingState.DEPLOYED) {
				update_state ((int)GameData.ScoutingState.DIED);
			}
		}
		return new JournalEntry (curEvent, TimeSpan.FromMinutes(minuteCount));
	}

	JournalEntry death_event(int minuteCount){
		ScoutingEventHandler.ScoutingEvent curEvent = scoutingSystemRef.scoutingEvents.create_death_event ();
		return new JournalEntry (curEvent, TimeSpan.FromMinutes(minuteCount));
	}

	JournalEntry return_event (){
		ScoutingEventHandler.ScoutingEvent curEvent = scoutingSystemRef.scoutingEvents.create_return_event();
		// The return entry is stamped with the full time from deployment to the saved return date.
		return new JournalEntry (curEvent, CustomTimer.convert_to_system_struct(UserData.scoutingList [scoutSlot].dateReturn) - CustomTimer.convert_to_system_struct(UserData.scoutingList [scoutSlot].dateDeployed));
	}

	/// <summary>
	/// Returns the entry so a call can be wrapped directly in display_new_event.
	/// </summary>
	JournalEntry add_journal_entry(JournalEntry entry){
		displayList.Enqueue (entry);
		if (displayList.Count > 20) {
			displayList.Dequeue ();
		}
		return entry;
	}

	void create_events(CustomTimer.CustomTimeStruct timeDeployed){
		// The seed is the digits of day, hour, minute and second joined as text: day 5, 13:07:42
		// gives 513742. Both generators get the same seed.
		int seed = int.Parse (timeDeployed.day.ToString () + timeDeployed.hour.ToString () + timeDeployed.minute.ToString () + timeDeployed.second.ToString ());
		rand = new System.Random (seed);
		randEvent = new System.Random (seed);

		JournalEntry curEvent = new JournalEntry(new ScoutingEventHandler.ScoutingEvent(){eventType = ScoutingEventHandler.ScoutingEventTypes.Misc, amount = 0, text = "I'm leaving base now. Wish me luck on the journey!"}, TimeSpan.Zero);
		add_journal_entry (curEvent);

		// The first loop covers the minutes up to 30 before now, and the second picks up from
		// there: 45 minutes deployed replays 0–14, then 15–44.
		int minsPassed = minutesSinceDeploy - thirtyMins;
		if (minsPassed < 0) {
			minsPassed = 0;
		}

		int curCtr = 0;
		for (curCtr = 0; curCtr < minsPassed && !returning; curCtr++) {
			add_journal_entry (new_event(curCtr));
			if (minutesToDeath > 0) {
				break;
			}
		}
		// The first loop breaks before incrementing, so curCtr is the minute of death here.
		if (minutesToDeath > 0) {
			add_journal_entry (death_event (curCtr));
		} else {
			for (int ctr = curCtr; ctr < minutesSinceDeploy && !returning; ctr++) {
				add_journal_entry (new_event (ctr));
				if (minutesToDeath > 0) {
					add_journal_entry(death_event(ctr));
					break;
				}
			}
		}
		update_damage ();
		// A scout that has already arrived also gets its closing return entry.
		if (state == (int)GameData.ScoutingState.RETURNED) {
			add_journal_entry (return_event ());
		}

	}
	#endregion
	/// <summary>
	/// When damage reaches durability, this clamps durability to 0, marks the card as injured,
	/// shows the time survived on the timer and switches a DEPLOYED tank to DIED. The durability
	/// label is refreshed in every case.
	/// </summary>
	void update_damage (){
		currentDur = totalDur - totalDamageTaken;
		if (currentDur <= 0) {
			currentDur = 0;
			description.text = "Too Injured! ";
			assign_button_status();
			TimeSpan timeToDeath = TimeSpan.FromMinutes (minutesToDeath);
			timeSpanDisplay.update_time (timeToDeath);
			//change state and need to update
			if (state == (int)GameData.ScoutingState.DEPLOYED) {
				update_state ((int)GameData.ScoutingState.DIED);
			}
		}
		update_durability_text ();
	}

	void update_durability_text(){

		// Below 10% of durability the value is shown in red and below 50% in yellow: 30/400 (7.5%)
		// is red and 150/400 (37.5%) is yellow. The text is copied to the journal when this slot
		// is current.
		float curDurPercentage = (float)currentDur / (float)totalDur;
		if (curDurPercentage < 0.1) {
			durability.text = "<color=red>" + currentDur.ToString() + "</color>/" + totalDur.ToString();
		} else if (curDurPercentage < 0.5) {
			durability.text = "<color=yellow>" + currentDur.ToString() + "</color>/" + totalDur.ToString();
		} else {
			durability.text = currentDur.ToString() + "/" + totalDur.ToString();
		}

		if (ScoutingSystem.SCOUT_CURRENTSLOT == scoutSlot) {
			scoutingSystemRef.scoutingJournal.durabilityText.text = durability.text;
		}
	}

	/// <summary>
	/// Also refreshes minutesSinceDeploy from the saved deploy date, truncated to whole minutes.
	/// </summary>
	TimeSpan get_time_deployed(){
		TimeSpan deployDuration = CustomTimer.get_time_counter (UserData.scoutingList [scoutSlot].dateDeployed);
		minutesSinceDeploy = (int)deployDuration.TotalMinutes;
		return deployDuration;
	}

	/// <summary>
	/// Runs per frame. In NONE it enables unlocking when currency allows it. In DEPLOYED it rolls
	/// one event when a new minute starts; if several minutes passed since the last roll, only one
	/// event is made, at minutesSinceDeploy. In RETURNING it counts down to arrival and rolls any
	/// outstanding minutes. In RETURNED it refreshes the text and button.
	/// </summary>
	void Update () {
		if (state == (int)GameData.ScoutingState.NONE) {
			unlockSlotButton.interactable = UserData.currency.curResourceCount >= unlockCost;
		}

		//begin update state machine
		if (state == (int)GameData.ScoutingState.DEPLOYED) {
			description.text = "Time Deployed:";
			timeSpanDisplay.update_time (get_time_deployed());
			if (minutesSinceDeploy > minuteCounter) {
				//add to journal
				minuteCounter = minutesSinceDeploy;
				if (ScoutingSystem.SCOUT_CURRENTSLOT == scoutSlot) {
					scoutingSystemRef.scoutingJournal.display_new_event (add_journal_entry (new_event (minutesSinceDeploy)));
				}
				else{
					add_journal_entry (new_event (minutesSinceDeploy));
				}
				update_damage();
			}
		}
		if (state == (int)GameData.ScoutingState.RETURNING) {
			description.text = "Arrival Time:";
			timeSpanDisplay.update_time (CustomTimer.convert_to_system_struct(UserData.scoutingList [scoutSlot].dateReturn) - CustomTimeManager.CurInstance.GetUTCTime ());
			//events go on until the scout is back, as create_events rolls them
			get_time_deployed ();
			// Rolls every minute from minuteCounter up to and including minutesSinceDeploy,
			// stopping once the return minute is reached or a death has been recorded.
			for (; minuteCounter <= minutesSinceDeploy && !returning && minutesToDeath < 0; minuteCounter++) {
				JournalEntry newEvent = add_journal_entry (new_event (minuteCounter));
				if (ScoutingSystem.SCOUT_CURRENTSLOT == scoutSlot) {
					scoutingSystemRef.scoutingJournal.display_new_event (newEvent);
				}
				update_damage ();
			}
			// A positive result means the current UTC time is past returnTime, so the scout has
			// arrived; the save is written once, since the state then leaves RETURNING.
			if (DateTime.Compare (CustomTimeManager.CurInstance.GetUTCTime (), returnTime) > 0) {
				update_state ((int)GameData.ScoutingState.RETURNED);

				JournalEntry newEvent = return_event ();
				if (ScoutingSystem.SCOUT_CURRENTSLOT == scoutSlot) {
					scoutingSystemRef.scoutingJournal.display_new_event (add_journal_entry (newEvent));
				} else {
					add_journal_entry (newEvent);
				}
				deployButton.interactable = true;
                AmazonCognitoServices.SavePlayerData();
			}
		}
		if(state == (int)GameData.ScoutingState.RETURNED) {
			description.text = "Returned!";
			timeSpanDisplay.gameObject.SetActive(false);
			assign_button_status ();
		}
	}
}
