/*
 * Fills a small card view from unit data and, depending on deckCtr, from a save entry. deckCtr ≥ 0
 * reads a general's equipped slot, -1 reads tankList, and -2 shows only static unit data. For
 * saved cards it sets the equipped, lock and item markers. While the tank is destroyed, the
 * component stays enabled so Update re-reads the entry each frame and counts down the repair. When
 * the repair time has passed, Update writes tankDestroyed = false back and disables itself.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

public class SmallCardDisplay : MonoBehaviour {

	public Image lockIconDisplay;

	public Image unitBGDisplay;
	/// <summary>
	/// unitBG, unitFrame and unitType are indexed by tank type; unitRaritySprites by rarity - 1.
	/// </summary>
	public Sprite[] unitBG;

	public Image unitFrameDisplay;
	public Sprite[] unitFrame;
	
	public Image unitPortraitDisplay;

	public Image unitTypeDisplay;
	public TextMeshProUGUI unitCostTextDisplay;
	public Sprite[] unitType;

	public TextMeshProUGUI levelDisplay;

	public Image unitRarityDisplay;
	public Sprite[] unitRaritySprites;

	public GameObject selectedIcon;
	public SmallCardLevelUpEffect levelUpEffect;
	public GameObject levelUpObj;

	public GameObject equippedIndicator;

	public Image[] itemIndicators;
	public Color[] itemTypeColor;

	public int deckCtr;
	public int cardCtr;

	public GameObject destroyedCard;
	public TimeSpanDisplay timeSpanDisplay;
	[HideInInspector]
	public bool unitDestroyed = false;

	private DateTime timeTankIsFixed;

	private UserData.TankSaveData tempSaveData;

	public UserData.TankSaveData get_tank_data()
	{

		return tempSaveData;
	}
	public void initialize_unit_card(UnitData unitInfo, int level, int deckCtrIn, int cardCtrIn)
	{
		unitBGDisplay.sprite = unitBG[(int)unitInfo.myData.tankType];
		unitFrameDisplay.sprite = unitFrame[(int)unitInfo.myData.tankType];
		unitPortraitDisplay.sprite = unitInfo.TankFaceSprite;

		unitTypeDisplay.sprite = unitType[(int)unitInfo.myData.tankType];
		unitCostTextDisplay.text = unitInfo.myData.tankCost.ToString();

		levelDisplay.text = "Lv. " + level.ToString();

		unitRarityDisplay.sprite = unitRaritySprites[unitInfo.myData.rarity - 1];

		deckCtr = deckCtrIn;
		cardCtr = cardCtrIn;

		// With deckCtr -2, neither branch runs and tempSaveData keeps whatever it held before.
		if (deckCtr >= 0)
		{
			tempSaveData = UserData.generals[deckCtr].equippedSaveData[cardCtr];
		}
		else if (deckCtr == -1)
		{
			tempSaveData = UserData.tankList[cardCtr];
		}

		if (deckCtr != -2)
		{
			if (equippedIndicator != null)
			{
				if (deckCtr >= 0)
				{
					equippedIndicator.SetActive(true);
				}
				else
				{
					equippedIndicator.SetActive(false);
				}
			}

			if (lockIconDisplay != null)
			{
				lockIconDisplay.gameObject.SetActive(tempSaveData.locked);
			}

			for(int x = 0; x < 3; x++)
			{
				// Each of the three item slots whose ID differs from "000000" gets an indicator
				// tinted by its item type. Alpha is forced to 1, so the colour is opaque.
				if(tempSaveData.items[x].itemID != "000000")
				{
					Color c = itemTypeColor[(int)ItemDictionary.curItemDictionary.find_item_by_ID(tempSaveData.items[x].itemID).itemType];
					c.a = 1;
					itemIndicators[x].color = c;
					itemIndicators[x].gameObject.SetActive(true);
				}
			}



			if (tempSaveData.tankDestroyed)
			{
				enabled = true;
				destroyedCard.SetActive(true);

				timeTankIsFixed = CustomTimer.convert_to_system_struct(tempSaveData.repairFinishedTime);
				// Passes the remaining time, which becomes negative once the repair time has
				// passed.
				timeSpanDisplay.update_time(timeTankIsFixed - CustomTimeManager.CurInstance.GetUTCTime());

				// Uses < where Update uses <=, so a repair time exactly equal to now is cleared by
				// Update on the next frame.
				if (timeTankIsFixed < CustomTimeManager.CurInstance.GetUTCTime())
				{
					// Writes the cleared entry back into the same slot it was read from, chosen by
					// deckCtr.
					tempSaveData.tankDestroyed = false;
					if (deckCtr >= 0)
					{
						UserData.generals[deckCtr].equippedSaveData[cardCtr] = tempSaveData;
					}
					else
					{
						UserData.tankList[cardCtr] = tempSaveData;
					}
				}
			}
			else
			{
				destroyedCard.SetActive(false);
				enabled = false;
			}
		}
	}

	/// <summary>
	/// Runs one Update pass immediately, refreshing the destroyed state and timer, then hides the
	/// countdown.
	/// </summary>
	public void disable_card_timer()
	{
		Update();
		timeSpanDisplay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Turns on the level-up object, does the normal setup, then starts the experience bar
	/// animation.
	/// </summary>
	public void initialize_unit_card(UnitData unitInfo, int level, int levelUpCtr, float initExpRatio, float finalExpRatio, int deckCtrIn, int cardCtrIn, int expGain)
	{
		levelUpObj.gameObject.SetActive(true);
		initialize_unit_card(unitInfo, level, deckCtrIn, cardCtrIn);

		levelUpEffect.start_level_up_effect(levelUpCtr, initExpRatio, finalExpRatio, expGain);
	}

	/// <summary>
	/// Any deckCtr below 0, including -2, reads tankList[cardCtr] here.
	/// </summary>
	void Update()
	{
		if (deckCtr >= 0)
		{
			tempSaveData = UserData.generals[deckCtr].equippedSaveData[cardCtr];
		}
		else
		{ 
			tempSaveData = UserData.tankList[cardCtr];
		}

		if (tempSaveData.tankDestroyed)
		{
			destroyedCard.SetActive(true);

			timeTankIsFixed = CustomTimer.convert_to_system_struct(tempSaveData.repairFinishedTime);
			timeSpanDisplay.update_time(timeTankIsFixed - CustomTimeManager.CurInstance.GetUTCTime());

			if (timeTankIsFixed <= CustomTimeManager.CurInstance.GetUTCTime())
			{
				tempSaveData.tankDestroyed = false;
				if (deckCtr >= 0)
				{
					UserData.generals[deckCtr].equippedSaveData[cardCtr] = tempSaveData;
				}
				else
				{
					UserData.tankList[cardCtr] = tempSaveData;
				}
			}
		}
		else
		{
			destroyedCard.SetActive(false);
			// Disabling stops the per-frame checks once the card is no longer destroyed.
			enabled = false;
		}
	}
}
