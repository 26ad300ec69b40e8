/*
 * Shows the end-of-battle screen and applies the result to the static UserData.
 * receive_combat_result does its work once per screen, guarded by triggered. It grants general and
 * equipped-tank experience through apply_unit_experience, which uses check_level_up to turn
 * experience into levels. On a win apply_rewards adds currency, map progress and any drop, and
 * counters, events and analytics are updated. SavePlayerDataProcess then saves and waits for the
 * save to end before revealing the drop card or item, using the unitDropped and itemDropped flags
 * set earlier; switch_scene leaves the screen afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatResultScreen : MonoBehaviour {

	/// <summary>
	/// Static battle context: battleName selects analytics and tutorial cases, and
	/// enemyGeneralLevel scales the currency and experience granted.
	/// </summary>
	public static string battleName;
	public static int enemyGeneralLevel;

	public  struct CombatResultData
	{
		public bool win;
		public int expGain;
		public int creditGain;
	}

	static  int MaxBattleCount;

	public static void SetMaxBattleCount(int battleCount)
	{
		MaxBattleCount = battleCount;
	}

	public GameObject battleCanvas;


	public Color defeatedColor;
	public Color winColor;
	public GameObject backToMenuButton;
	public CombatAudioController combatSound;
	public AudioSource victorySound;
	public AudioSource defeatSound;


	public GameObject currencyDisplay;
	public Text coinGainText;
	public GameObject bluePrintDisplay;
	public Text bpText;

	public GameObject eventPrintDisplay;
	public Text eventText;

	public GameObject victoryDisplay;
	public GameObject defeatDisplay;

	[HideInInspector]
	public CombatBaseScript combatBaseScript;

	/// <summary>
	/// Set at the end of processing, or in the catch block, so a repeated result call grants
	/// nothing more.
	/// </summary>
	bool triggered;
	int eventScore;

	public GameObject combatAutoTester;
	public CombatResultData combatResultTest;

	[HideInInspector]
	public CombatData curCombatData;

	public GameObject cardDisplay;
	public SmallCardDisplay cardReceivedDisplay;
	public Text unitNameDisplay;
	bool tankObtained;
	UserData.TankSaveData tankSaveDataHolder;

	public GeneralDictionary generalDictionary;
	public Image generalPortrait;
	public SmallCardLevelUpEffect generalLevelUpEffect;
	public Text generalLevelDisplay;

	public ImageAlphaModifier victoryAlphaMod;
	public TargetScaleModifier victoryScaleMod;
	public ImageAlphaModifier defeatAlphaMod;
	public TargetScaleModifier defeatScaleMod;

	public Button exitButton;

	bool unitDropped;
	bool itemDropped;

	public GameObject cardResultHolder;
	public GameObject smallCardPrefab;
	public UnitDictionary unitDictionary;

	//Item dropping mechanics
	public ItemDictionary itemDictionary;
	public GameObject itemDisplay;
	public Image itemDropDisplay;
	public Text itemNameDisplay;

	public GameObject revealEffect;

	public CleanUpScene sceneCleaner;

	public void receive_combat_result(CombatResultData combatResult)
	{
		try
		{
			// Restores normal time speed before any result UI or animation runs.
			Time.timeScale = 1.0f;
			PlayerLogic.friendTankData = null;
			combatSound.stop_current_audio ();
			if (!triggered) {
				// The portrait belongs to the general of the active deck, UserData.mainDeckNum.
				generalPortrait.sprite = GeneralDictionary.genDictAcc.get_general_data (UserData.generals [UserData.mainDeckNum].generalID).GeneralSprite;
				battleCanvas.SetActive (false);

				if (combatResult.win) {
					ArmorBlitzAnalytics.send_battle_clear_analytics (battleName, true);
					// A win grants the full combat experience (ratio 1) before the rewards are
					// applied.
					apply_unit_experience (1);
					apply_rewards ();
					victorySound.Play ();
					victoryDisplay.SetActive (true);
					victoryAlphaMod.start_alpha_mod_effect ();
					victoryScaleMod.start_scale_animation ();

					// Ladder wins raise totalLeaderboardVictory and give 2 blueprints, while other
					// wins raise totalBattleVictory, so the TOTALBATTLES update below does not
					// count ladder wins.
					if (curCombatData.mapName == "INFINITE_LADDER") {
						UserData.totalLeaderboardVictory++;
						UserData.blueprint.curResourceCount += 2;
						bluePrintDisplay.SetActive (true);
						bpText.text = "+2";

						// Sends -1 for percentile and rank, with the clear points for the ladder's
						// enemy level.
						WCFServerConnection.PVELB_UpdatePlayerData (new PVELB_UIController.PVELB_PlayerData () {
							userName = UserData.userName,
							tankID = UserData.generals [UserData.mainDeckNum].equippedSaveData [0].tankID,
							tankLevel = UserData.generals [UserData.mainDeckNum].level,
							userPercentile = -1,
							userPt = GameData.PVELB_GetClearPt (PVELB_UIController.enemyLevel),
							userRank = -1,
							curPlayerProgress = 1
						});

						if (AchievementEventNetworkManager.CurInstance.eventActive) {
							// Worked: with resourceToUse 100, 100^1.9 ≈ 6310, / 1003 ≈ 6.29, × 1.5
							// ≈ 9.44, + 3 gives 12.44, truncated to 12.
							eventScore = (int)(3 + (1 * Mathf.Pow(GameData.resourceToUse, 1.9f) / 1003f) * 1.5f);
							if (eventScore > 0) {
								eventPrintDisplay.SetActive (true);
								eventText.text = "+" + eventScore;
							}
							AchievementEventNetworkManager.CurInstance.UpdateAchievementData ("BADGES", eventScore);
						}

					} else {
						if (UnityEngine.Application.platform == RuntimePlatform.Android) {
							// The Play Games achievement is only incremented on Android.
							GPGAchievementManager.CurInstance.IncrementAchievement ("ACHIEVEMENT_ID", 1);
						}
						AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement ("conquest", "1");

						if (AchievementEventNetworkManager.CurInstance.eventActive) {
							// Here the 1.5 factor is absent and the truncated sum is halved by
							// integer division: for resourceToUse 100, (int)(3 + 6.29) = 9, and 9
							// / 2 = 4.
							eventScore = (int)(3 + (1 * Mathf.Pow(GameData.resourceToUse, 1.9f) / 1003f)) / 2;
							if (eventScore > 0) {
								eventPrintDisplay.SetActive (true);
								eventText.text = "+" + eventScore;
							}
							AchievementEventNetworkManager.CurInstance.UpdateAchievementData ("BADGES", eventScore);
						}
						UserData.totalBattleVictory++;

					}

					AchievementData.update_achievement (AchievementData.AchieveType.TOTALBATTLES, UserData.totalBattleVictory);
				} else {
					ArmorBlitzAnalytics.send_battle_clear_analytics (battleName, false);
					cardReceivedDisplay.gameObject.SetActive (false);
					itemDisplay.gameObject.SetActive (false);

					defeatSound.Play ();
					defeatDisplay.SetActive (true);

					defeatAlphaMod.start_alpha_mod_effect ();
					defeatScaleMod.start_scale_animation ();

					// Defeat still grants 1% of the combat experience; e.g. 150 × 0.01 = 1.5
					// truncates to 1.
					apply_unit_experience (0.01f);
					UserData.totalBattleDefeated++;
					itemDropped = false;
					unitDropped = false;
				}

				// The save runs as a coroutine, so the lines below run before it ends; the drop
				// reveal happens inside the coroutine after the save.
				StartCoroutine(SavePlayerDataProcess());

				exitButton.enabled = true;
				CustomLogData.add_new_log("DEFAULT: UserData save complete");
				triggered = true;
			}
		}
		catch(System.Exception e)
		{
			Debug.Log (e);
			if (!triggered) {//what was applied is saved and the player can leave
				triggered = true;
				StartCoroutine(SavePlayerDataProcess());
				exitButton.enabled = true;
			}
			if (AchievementsLogNetworkManager.CurrentManager == null) {
				Debug.LogError ("This is bug!");
			}
		}
	}

	/// <summary>
	/// Currency is granted on every win. Map progress, dialogue, mail, tutorial and analytics
	/// happen only when combatState is 0. The drop roll happens whenever the combat has drop data,
	/// and it decides which display the save coroutine reveals.
	/// </summary>
	public void apply_rewards()
	{
		UserData.add_resource (UserData.ResourceType.Currency, curCombatData.GetCurrency (enemyGeneralLevel), true);
		currencyDisplay.SetActive (true);
		coinGainText.text = "+" + curCombatData.GetCurrency (enemyGeneralLevel).ToString ();

		if (CombatInitializer.combatState == 0) {
			// FindIndex yields -1 when the current tile has no saved progress, which skips the
			// progress branch.
			int curMapProgressIndex = UserData.tileClearList.FindIndex (x => x.mapID == GameData.curTileID);

			// With unlockAllTiles set, the post-battle dialogue is queued on every win and
			// progress is left as it is.
			if (GameData.unlockAllTiles) {
				OVDialogueTrigger.set_dialogue_message (curCombatData.postBattleEventID);
				OVDialogueTrigger.chapterNumber = CombatInitializer.currentChapterToLoad;
			}else if (curMapProgressIndex >= 0 && UserData.tileClearList [curMapProgressIndex].clearProgress < GameData.curCombatIndex) {
				
				// Reached only on the first clear of this combat: e.g. clearProgress 2 with
				// curCombatIndex 3 raises progress to 3 and runs the extras below, and replaying
				// combats 2 or 3 later does not. The entry is copied out, changed and stored back
				// at the same index.
				UserData.MapSaveProgress mapTempSave = UserData.tileClearList [curMapProgressIndex];
				mapTempSave.clearProgress = GameData.curCombatIndex;
				UserData.tileClearList [curMapProgressIndex] = mapTempSave;
			
				// Dialogue is queued only when the combat has a non-empty post-battle event ID.
				if (curCombatData.postBattleEventID.Length > 0) {
					OVDialogueTrigger.set_dialogue_message (curCombatData.postBattleEventID);
					OVDialogueTrigger.chapterNumber = CombatInitializer.currentChapterToLoad;
				}

				if (curCombatData.gameObject.GetComponent<GlobalMailSender> () != null) {
					curCombatData.gameObject.GetComponent<GlobalMailSender> ().send_mail();
				}
				if (battleName == "1 Zone_battle_0_1")
				{
					OVTutorialSystem.tutorialSystemMessage = "RES_COLLECT";
				}

				if (Application.platform == RuntimePlatform.Android) {
					ArmorBlitzAnalytics.send_clear_progress_analytics (battleName);
					if (UserData.tileClearList [curMapProgressIndex].mapID.Contains ("city")) {
						if (UserData.tileClearList [curMapProgressIndex].clearProgress == 2) {//if current city was fully conquered-> send analytics
							mixpanel.Value val = new mixpanel.Value ();
							val ["Tile ID"] = UserData.tileClearList [curMapProgressIndex].mapID;
							AnalyticsScript.CurrentInstance.EventTracking ("City Progression", val);
						}
					}
				}

			}
		}


		if (curCombatData.dropData != null) {
			// The drop prefab is instantiated and asked for one ID; an ID with unit data becomes a
			// tank, and any other is looked up as an item.
			CombatDrop curDrop = GameObject.Instantiate (curCombatData.dropData.gameObject).GetComponent<CombatDrop> ();
			string curDropID = curDrop.get_drop ();
			UnitData curDropUnitData = UnitDictionary.unitDictionaryRef.get_unit_data (curDropID);
			Debug.Log ("Reward: " + curDropID);
			if (curDropUnitData != null) {
				// The new tank starts at level 1, and the card display is given the last index of
				// tankList for it.
				tankSaveDataHolder = UserData.create_new_tank (curDropID, 1);
				UserData.add_tank_to_collection (tankSaveDataHolder, false, true, false);
				tankObtained = true;
				cardReceivedDisplay.initialize_unit_card (UnitDictionary.unitDictionaryRef.get_unit_data (curDropID), 1, -1, UserData.tankList.Count - 1);
				unitNameDisplay.text = UnitDictionary.unitDictionaryRef.get_unit_data (curDropID).myData.unitName;
				AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement ("ingenuity", "1");
				unitDropped = true;
				itemDropped = false;
			} else//drop is not a unit (add_tank_to_collection mails a unit past the card limit)
			{
				//implement a simple switch
				Item curDropItem = ItemDictionary.curItemDictionary.find_item_by_ID (curDropID);
				itemNameDisplay.text = curDropItem.itemName;
				itemDropDisplay.GetComponent<Image> ().sprite = curDropItem.itemSprite;

				// All three listed item types add the item the same way; a type outside these adds
				// nothing, though the display and flags are still set.
				switch (curDropItem.itemType) {
				case Item.ItemType.OFFENSIVE:
					UserData.add_item (UserData.create_new_item (curDropItem.name));
					break;
				case Item.ItemType.DEFENSIVE:
					UserData.add_item (UserData.create_new_item (curDropItem.name));
					break;
				case Item.ItemType.MOBILITY:
					UserData.add_item (UserData.create_new_item (curDropItem.name));
					break;
				}
				AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement ("valor", "1");
				itemDropped = true;
				unitDropped = false;
			}
		} else {
			itemDropped = false;
			unitDropped = false;
		}
	}

	/// <summary>
	/// Works on the caller's record through ref, using the unit's rarity as tier, or 3 when no unit
	/// data matches. Each pass pays the current level's cost and rises one level, until experience
	/// runs short or MAXLEVEL is reached, where leftover experience is zeroed. E.g. costs of 100 at
	/// level 1 and 150 at level 2 with 260 experience give 160 at level 2, then 10 at level 3.
	/// </summary>
	public bool check_level_up(ref UserData.TankSaveData tankSaveData)
	{
		int unitTier = 3;
		UnitData curTankData = UnitDictionary.unitDictionaryRef.get_unit_data (tankSaveData.tankID);

		if (curTankData != null) {
			unitTier = curTankData.myData.rarity;
		}
		
		bool unitLevelUpEligible = false;

		while ( tankSaveData.experience >= BaseUnitStat.get_exp_value (tankSaveData.level,unitTier) && tankSaveData.level < GameData.MAXLEVEL) {
			tankSaveData.experience -= BaseUnitStat.get_exp_value (tankSaveData.level,unitTier);
			tankSaveData.level++;
			if (tankSaveData.level  == GameData.MAXLEVEL) {
				tankSaveData.experience = 0;
			}
		}

		return unitLevelUpEligible;
	}

	/// <summary>
	/// The general's level goes through check_level_up by wrapping it in a temporary TankSaveData,
	/// and its progress bars use tier 3. Then every equipped tank of the main deck gets the same
	/// truncated gain, (int)(GetEXP × expRatio), and one result card under cardResultHolder.
	/// </summary>
	public void apply_unit_experience(float expRatio)	{
		UserData.TankSaveData tankTempSave = new UserData.TankSaveData();
		tankTempSave.level = UserData.generals[UserData.mainDeckNum].level;
		int preExp = UserData.generals [UserData.mainDeckNum].experience;
		tankTempSave.experience = (UserData.generals[UserData.mainDeckNum].experience + (int)(curCombatData.GetEXP(enemyGeneralLevel) * expRatio));
		UserData.GeneralData generalTempSave = UserData.generals [UserData.mainDeckNum];

		if (UserData.generals [UserData.mainDeckNum].level < GameData.MAXLEVEL) {
			check_level_up (ref tankTempSave);
			// Passes the levels gained, the old and new bar fractions (experience over that
			// level's cost) and the gain.
			generalLevelUpEffect.start_level_up_effect (tankTempSave.level - generalTempSave.level, (float)preExp / (float)BaseUnitStat.get_exp_value(generalTempSave.level, 3),  
				(float)tankTempSave.experience / (float)BaseUnitStat.get_exp_value(tankTempSave.level, 3), (int)(curCombatData.GetEXP(enemyGeneralLevel) * expRatio));
		}else {
			generalLevelUpEffect.expGainDisplay.text = "Max Lv";
		}

		generalTempSave.level = tankTempSave.level;
		generalLevelDisplay.text = "Lv." + generalTempSave.level;

		generalTempSave.experience = tankTempSave.experience;

		// The changed copy of the general is written back into UserData.generals.
		UserData.generals [UserData.mainDeckNum] = generalTempSave;

		AchievementData.update_achievement (AchievementData.AchieveType.PLAYERLEVEL, UserData.generals[UserData.mainDeckNum].level);

		// The list is a reference, so writing mainTanks[i] updates the general's equipped tanks
		// directly.
		List<UserData.TankSaveData> mainTanks = UserData.generals [UserData.mainDeckNum].equippedSaveData;

		for (int i = 0; i < mainTanks.Count; i++) {
			UserData.TankSaveData singleTankSaveData = mainTanks [i];

			if (mainTanks [i].level < GameData.MAXLEVEL) {
				UnitData tankUnitData = UnitDictionary.unitDictionaryRef.get_unit_data (singleTankSaveData.tankID);

				// Bar fractions before and after use the tank's own rarity as tier; e.g. 50
				// experience against a cost of 200 shows 0.25.
				float preLevelExp = (float)singleTankSaveData.experience / (float)BaseUnitStat.get_exp_value (singleTankSaveData.level, tankUnitData.myData.rarity);

				singleTankSaveData.experience += (int)(1 * curCombatData.GetEXP(enemyGeneralLevel) * expRatio);
				int preLevel = singleTankSaveData.level;
				check_level_up (ref singleTankSaveData);

				float postLevelExp = (float)singleTankSaveData.experience / (float)BaseUnitStat.get_exp_value (singleTankSaveData.level, tankUnitData.myData.rarity);
				GameObject curTankCardResult = GameObject.Instantiate (smallCardPrefab, cardResultHolder.transform.position, Quaternion.identity);
				curTankCardResult.transform.SetParent (cardResultHolder.transform);
				curTankCardResult.transform.localScale = new Vector3 (0.7f, 0.7f, 1);
				curTankCardResult.GetComponent<SmallCardDisplay>().initialize_unit_card (tankUnitData, singleTankSaveData.level, singleTankSaveData.level - preLevel, preLevelExp, postLevelExp, 
					UserData.mainDeckNum, i, (int)(curCombatData.GetEXP(enemyGeneralLevel) * expRatio));
				// Result cards are turned into static displays: no timer, the component disabled
				// and the equipped marker hidden.
				curTankCardResult.GetComponent<SmallCardDisplay> ().disable_card_timer ();
				curTankCardResult.GetComponent<SmallCardDisplay> ().enabled = false;
				curTankCardResult.GetComponent<SmallCardDisplay> ().equippedIndicator.SetActive (false);
			} else {
				GameObject curTankCardResult = GameObject.Instantiate (smallCardPrefab, cardResultHolder.transform.position, Quaternion.identity);
				curTankCardResult.transform.parent = cardResultHolder.transform;
				curTankCardResult.transform.localScale = new Vector3 (0.7f, 0.7f, 1);
				curTankCardResult.GetComponent<SmallCardDisplay> ().initialize_unit_card (UnitDictionary.unitDictionaryRef.get_unit_data (singleTankSaveData.tankID), singleTankSaveData.level, UserData.mainDeckNum, i);
				curTankCardResult.GetComponent<SmallCardDisplay> ().equippedIndicator.SetActive (false);
			}

			// Stores the updated copy back at the same list index.
			mainTanks[i] = singleTankSaveData;
		}
	}

	/// <summary>
	/// Resets time scale and cleans up combat; the swap to the overview screen through the parent's
	/// SceneObjectSwapperAccScript is skipped while an automatic battle runs.
	/// </summary>
	public void switch_scene()
	{
		Time.timeScale = 1.0f;
		CustomLogData.add_new_log("Default: Scene clean up complete");
		combatBaseScript.clean_up_combat ();
		if (AutomaticBattleRunner.runAutomaticBattle) {
		} else {
			transform.parent.GetComponent<SceneObjectSwapperAccScript>().switch_to_ov_screen ();
		}
	}

	/// <summary>
	/// Starts the save, then polls SaveInProgress once per frame. Only after that does it show the
	/// card or item display, according to flags set by apply_rewards or the defeat branch; the unit
	/// animation plays only for unit drops.
	/// </summary>
	IEnumerator SavePlayerDataProcess()
	{
		AmazonCognitoServices.SavePlayerData(true);

		while (WCFServerConnection.SaveInProgress)
		{
			yield return null;
		}

		cardDisplay.SetActive (unitDropped);
		if (unitDropped)
		{
			UserData.show_unit_animation(false);
		}
		itemDisplay.SetActive (itemDropped);
	}
}
