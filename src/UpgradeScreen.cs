/*
 * Runs the screen where one tank card gains XP by consuming other tanks from UserData.tankList.
 * initialize_cards records where the main card lives, then fills in its stats, XP bar and the grid
 * of selectable cards. Each select or deselect through add_cards_to_upgrade or
 * remove_cards_from_upgrade changes the pending XP (runningTotal), the currency cost and the
 * tanksToDelete index list. kill_cards applies the XP, rebuilds tankList without the consumed
 * tanks, charges currency, saves, and hands the before and after values to UpgradingAnimation.
 * When dismissed, the animation calls reinitialize_screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeScreen : CardManageWindow {

	public SceneObjectSwapperAccScript sceneSwapper;
	public FullCardDisplay mainCardDisplay;
	public GameObject smallCardPrefab;
    public GameObject smallCardGrid;
	public TextMeshProUGUI experienceRequirement;
	public TextMeshProUGUI potentialGain;
	public TextMeshProUGUI popupCurrency;
    public TextMeshProUGUI popupXP;
    public CustomBarModifier xpBar;

	//Stat display
	public TextMeshProUGUI statHP;
	public TextMeshProUGUI statRANG;
	public TextMeshProUGUI statACC;
	public TextMeshProUGUI statCRT;
	public TextMeshProUGUI statCRTChance;
	public TextMeshProUGUI statMOV;
	public TextMeshProUGUI statEVA;
	public TextMeshProUGUI statDMG;

    public UpgradingAnimation upgradeAnim;

    public Button upgradeButton;
    public TextMeshProUGUI buttonText;
    public GameObject notEnoughResourcePopup;

	public TankPageDisplay tankPageDisplay;

	/// <summary>
	/// A negative deckSlot means the main card is UserData.tankList[cardSlot]. Otherwise it is
	/// equipped slot cardSlot of general deckSlot.
	/// </summary>
	int deckSlot;
	int cardSlot;
	UserData.TankSaveData mainCard;
	/// <summary>
	/// A value of 0 returns to the collection and 1 to the army builder; any other value leaves the
	/// back button inert.
	/// </summary>
	[HideInInspector] int prevWindow;

	int currentXp;
	int nextXp;
	/// <summary>
	/// Pending XP from the selected cards. It is zeroed by initialize_main_card and again after the
	/// XP is applied.
	/// </summary>
	int runningTotal = 0;

    //Cost to upgrade
	int currencyCost;

	/// <summary>
	/// Holds indexes into UserData.tankList, not save entries. They match the list only until
	/// kill_cards rebuilds it, which is why the list is cleared there.
	/// </summary>
	[HideInInspector] public List<int> tanksToDelete = new List<int>();

	public List<GameObject> cardObjects;

	/// <summary>
	/// At most 10 cards can be consumed in one upgrade.
	/// </summary>
	int maxAllowedSelections = 10;
    int currentSelections = 0;

    /// <summary>
    /// These are written by apply_xp_to_card and read by kill_cards to set up the animation.
    /// </summary>
    int levelUpCtr;
    float initRatio;
    float finalRatio;

    public void initialize_cards(int deckSlotIn, int cardSlotIn, int previous){
		deckSlot = deckSlotIn;
		cardSlot = cardSlotIn;
		prevWindow = previous;
		initialize_main_card();
		// Signals the screen swapper only after the main card and grid have been filled.
		UIScreenSwapper.loadingComplete = true;
    }

    void initialize_main_card(){
        UnitData data = new UnitData();
        int level = 0;
		//Generate to the main card display
		if(deckSlot >= 0){
			// The same slot choice is used again by add_xp, so deckSlot and cardSlot must not
			// change between the two calls.
			mainCard = UserData.generals[deckSlot].equippedSaveData[cardSlot];
		} else {
			mainCard = UserData.tankList[cardSlot];
		}
		mainCardDisplay.initialize_unit_card(mainCard, -1, cardSlot);

		//Gather initial stats of the tank
		data = UnitDictionary.unitDictionaryRef.get_unit_data(mainCard.tankID);
		level = mainCard.level;
		// HP and damage come from the scaling table at the card's current level; the other stats
		// are fixed per unit.
		statHP.text = data.myData.unitScalingStat.get_scale_stat(level).hp.ToString();
		statRANG.text = data.myData.range.ToString();
		statACC.text = data.myData.accuracy.ToString();
		statCRT.text = data.myData.critHit.ToString();
		statCRTChance.text = data.myData.critRate.ToString();
		statMOV.text = data.myData.moveSpeed.ToString();
		statEVA.text = data.myData.evasion.ToString();
		statDMG.text = data.myData.unitScalingStat.get_scale_stat(level).damage.ToString();

        //Grab the experience used
        currentXp = mainCard.experience;

        //Reset counter
        runningTotal = 0;
        currencyCost = 0;
        currentSelections = 0;
        update_popup();
        
        // The XP still needed at this level for this rarity. For example, 30/120 shows as the text
        // "30/120" and fills the bar to 0.25.
        nextXp = BaseUnitStat.get_exp_value(mainCard.level, data.myData.rarity);
        experienceRequirement.text = currentXp + "/" + nextXp;
        xpBar.update_bar((float)currentXp / (float)nextXp);

		//Generate to the card selection pool
		Debug.Log("Current deck slot: " + deckSlot);
		// Only the tankList case passes cardSlot along to the tank page.
		if(deckSlot >= 0){
			tankPageDisplay.initialize_tank_page(CardSetupCB);
		} else {
			tankPageDisplay.initialize_tank_page(CardSetupCB, cardSlot);
		}
    }

    /// <summary>
    /// Called by tankPageDisplay for each small card it builds. It links the card back to this
    /// screen, disables locked tanks, and marks cards whose index is already in tanksToDelete, so a
    /// rebuilt grid shows the earlier choices.
    /// </summary>
    public void CardSetupCB(GameObject smallCard){
        SmallCardAction smallAction = smallCard.GetComponent<SmallCardAction>();
        SmallCardDisplay smallDisplay = smallCard.GetComponent<SmallCardDisplay>();

        smallAction.upgradeHandler = this;

		//Either disable or enable the card based on its locked status
		smallCard.GetComponent<Button>().interactable = !UserData.tankList[smallDisplay.cardCtr].locked;

		//Toggle when the selected state when the card is added to the global lists
		if(tanksToDelete.Contains(smallDisplay.cardCtr)){
			smallAction.active = true;
			smallDisplay.selectedIcon.SetActive(true);
		}
    }

    /// <summary>
    /// Returns false once 10 cards are selected, so the caller can leave the card unselected.
    /// Example: a level 3 card adds its XP value and 10 + 20 × 3 = 70 currency.
    /// </summary>
    public bool add_cards_to_upgrade(int cardCtr){
        if(currentSelections < maxAllowedSelections){
            Debug.Log("Current selections: " + currentSelections);
            //Calc and apply total expereince to be aquired
            set_potential_xp(runningTotal + calculate_exp_return(cardCtr));

            //Calculate + apply currency requirement
            currencyCost += calculate_currency_requirement(UserData.tankList[cardCtr]);

            //Increment counter
            currentSelections++;

            tanksToDelete.Add(cardCtr);
            update_popup();
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Subtracts exactly what add_cards_to_upgrade added for the same index, because both recompute
    /// from the tank's current data.
    /// </summary>
    public bool remove_cards_from_upgrade(int cardCtr){
        if(currentSelections > 0){
            //Subtract a total amount of experience
            set_potential_xp(runningTotal - calculate_exp_return(cardCtr));
            
            //Calculate + applu currency requirement
            currencyCost -= calculate_currency_requirement(UserData.tankList[cardCtr]);

            //Decrement counter
            currentSelections--;
            
            tanksToDelete.Remove(cardCtr);
            update_popup();
            return true;
        }

        return false;
    }
    
    void set_potential_xp(int value){
        runningTotal = value;
		potentialGain.text = "Gain +" + runningTotal + " XP";
    }

    /// <summary>
    /// The cost grows linearly with the consumed tank's level: level 0 costs 10 and level 4 costs
    /// 90.
    /// </summary>
    int calculate_currency_requirement(UserData.TankSaveData saveData){
        return 10 + (20 * saveData.level);
    }

    /// <summary>
    /// Runs after update_popup sets the button, so a max-level card always ends up disabled and
    /// labelled "Maxed".
    /// </summary>
    void check_card_level(){
        if(mainCard.level >= GameData.MAXLEVEL){
            upgradeButton.interactable = false;
            buttonText.text = "Maxed";
        }
    }
    
    void update_popup(){
        popupCurrency.text = "-" + currencyCost;
        popupXP.text = "+" + runningTotal;
        // The button needs at least one selected card and a main card below the level cap.
        upgradeButton.interactable = (tanksToDelete.Count > 0) && (mainCard.level < GameData.MAXLEVEL);
        check_card_level();
    }

    /// <summary>
    /// The loop runs once per level of the consumed tank and adds the value for its current level
    /// each time, so totalXp = level × get_exp_value(level, rarity). Example: if that value were
    /// 200 for a level 3, rarity 2 tank, the result is floor(0.1 × 600 + 100 × 4) = 460. A level 0
    /// tank gets only the rarity term.
    /// </summary>
    int calculate_exp_return(int cardCtr){
        int totalXp = 0;

        //Calculate the total amount of experience of the tank
        for(int i = 0; i < UserData.tankList[cardCtr].level; i++){
            UnitData tankToCalc = UnitDictionary.unitDictionaryRef.get_unit_data(
                UserData.tankList[cardCtr].tankID
            );
            totalXp += BaseUnitStat.get_exp_value(
                UserData.tankList[cardCtr].level,
                tankToCalc.myData.rarity
            );
        }

        //Factor in the rarity
        return (int)Mathf.Floor(
			(totalXp * 0.1f) + 
			100 * Mathf.Pow(UnitDictionary.unitDictionaryRef.get_unit_data(
				UserData.tankList[cardCtr].tankID
			).myData.rarity, 2));
    }

    /// <summary>
    /// If the player cannot pay, only the notice is shown and nothing changes.
    /// </summary>
    public void kill_cards(){
		if(currencyCost <= UserData.currency.curResourceCount){
            //Get prior tank ratio
            UnitData initTankData = UnitDictionary.unitDictionaryRef.get_unit_data(mainCard.tankID);
            // This local shadows the initRatio field. It is taken before add_xp, so the animation
            // starts from the bar position before the upgrade.
            float initRatio = (float)mainCard.experience / 
                (float)BaseUnitStat.get_exp_value(mainCard.level, initTankData.myData.rarity);

			// This must run before tankList is replaced, because in the tankList case cardSlot
			// still indexes the old list here.
			add_xp();
			
			//Get upgrade arrays
			List<UserData.TankSaveData> newList = new List<UserData.TankSaveData>();
			List<UserData.TankSaveData> tanksToKill = new List<UserData.TankSaveData>();
			// Keeps every tank whose index was not selected, in its original order. Each consumed
			// tank adds one to the lifetime upgrade count.
			for(int i = 0; i < UserData.tankList.Count; i++){
				if(!tanksToDelete.Contains(i)){
					newList.Add(UserData.tankList[i]);
				} else {
					UserData.totalUpgradeCount += 1;
					tanksToKill.Add(UserData.tankList[i]);
				}
			}

			//Replace the original list with a fresh list
			UserData.tankList = newList;
			
			//Clear the tanks to delete
			if(deckSlot < 0) cardSlot -= tanksToDelete.FindAll(x => x < cardSlot).Count;
			tanksToDelete.Clear();

			//Remove the total amount of currency
			UserData.add_resource(UserData.ResourceType.Currency, -currencyCost, true);

			//Deactivate the resource canvas
			UIScreenSwapper.ResourceCanvasSwitchModify(false);

			//Add to total upgrade count
			AchievementData.update_achievement(AchievementData.AchieveType.UPGRADES, UserData.totalUpgradeCount);

			//Set up the upgrade animation
			upgradeAnim.initialize_cards(mainCard, tanksToKill, initRatio, finalRatio, mainCard.level, mainCard.level + levelUpCtr);

			//Save data
			AmazonCognitoServices.SavePlayerData(true);
		} else {
			//Display a notice saying user does not have enough currency
			notEnoughResourcePopup.SetActive(true);
		}
    }

	/// <summary>
	/// Called by UpgradingAnimation after the player dismisses it. It reloads the stats and grid
	/// from the updated save data.
	/// </summary>
	public void reinitialize_screen(){
		//Reinitialize the screen
		initialize_main_card();

		//Turn on the resource canvas
		UIScreenSwapper.ResourceCanvasSwitchModify(true);
	}

    /// <summary>
    /// Routes the XP to wherever the main card lives, then zeroes runningTotal so the popup no
    /// longer shows it.
    /// </summary>
    void add_xp(){
        //Add to the main deck
        if(deckSlot >= 0){
            apply_xp_to_card(UserData.generals[deckSlot].equippedSaveData[cardSlot]);
        } else {
            apply_xp_to_card(UserData.tankList[cardSlot]);
        }

        //Reset total experience
        set_potential_xp(0);
    }

    /// <summary>
    /// Adds the pending XP, then levels up while below MAXLEVEL and the XP covers the current
    /// level's cost. Each level's cost is subtracted before the level rises. Example: costs of 100
    /// at level 2 and 150 at level 3 with 40 + 230 XP give 270 → 170 → 20 at level 4, so levelUpCtr
    /// is 2. At MAXLEVEL the leftover XP stays on the card. The updated entry is written back to
    /// its original slot.
    /// </summary>
    void apply_xp_to_card(UserData.TankSaveData tank){
        //Add exp points
        tank.experience += runningTotal;
		initRatio = (float)tank.experience / (float)BaseUnitStat.get_exp_value(tank);

        //Calculate level
        levelUpCtr = 0;
        while(tank.level < GameData.MAXLEVEL && tank.experience >= BaseUnitStat.get_exp_value(tank)){
            tank.experience -= BaseUnitStat.get_exp_value(tank);
            levelUpCtr += 1;
            tank.level += 1;
        }
		// The fraction of the new level's bar that is already filled, which the animation ends on.
		finalRatio = (float)tank.experience / (float)BaseUnitStat.get_exp_value(tank);

		//Replace list
		if(deckSlot >= 0){
			UserData.generals[deckSlot].equippedSaveData[cardSlot] = tank;
		} else {
			UserData.tankList[cardSlot] = tank;
		}
    }

    int level_up(UserData.TankSaveData tank, int xpGain){
        int totalXpForLevel = BaseUnitStat.get_exp_value(tank);
		int expLeftOver = tank.experience + runningTotal;

        while(expLeftOver >= totalXpForLevel && tank.level < GameData.MAXLEVEL){
            expLeftOver -= totalXpForLevel;
            tank.level += 1;
            totalXpForLevel = BaseUnitStat.get_exp_value(tank);
        }
		
		return  expLeftOver;
    }

	IEnumerator move_progress_bar(CustomBarModifier bar, float oldRatio, float newRatio){
        float currentRatio = oldRatio;
		while(currentRatio <= newRatio){
			currentRatio = Mathf.Lerp(currentRatio, newRatio, 0.1f);
			bar.update_bar(currentRatio);
			yield return new WaitForEndOfFrame();
		}

        //For normal meter
        initialize_main_card();

        yield return null;
    }

	IEnumerator move_progress_bar(CustomBarModifier bar, float oldRatio, float newRatio, float overFlowRatio){
        float currentRatio = oldRatio;
		while(currentRatio <= newRatio){
			currentRatio = Mathf.Lerp(currentRatio, newRatio, 0.1f);
			bar.update_bar(currentRatio);
			yield return null;
		}

        //For overflow: set bar to zero again and bring it back up to overflow
        Debug.Log("Reset bar");
        initialize_main_card();
        bar.update_bar(0f);
        StartCoroutine(move_progress_bar(bar, 0f, overFlowRatio));

        yield return null;
    }

    /// <summary>
    /// Returns to whichever screen opened this one, as recorded in prevWindow.
    /// </summary>
    public void back_button_handler(){
        //Back to collection
        if(prevWindow == 0){
        	sceneSwapper.switch_to_collection();
        }
        //Back to army builder
        else if(prevWindow == 1){
        	sceneSwapper.switch_to_army_scene();
        }
    }
    
}
