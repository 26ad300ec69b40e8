/*
 * Builds and refreshes the achievement list shown in the grid. The first custom_enable creates one
 * AchievementDisplay for each entry in AchievementData.achievementRTD that has tiers; later calls
 * only rewrite the text, reward and bar of the rows already made. Each row keeps its achievement
 * type, and that type is used as the index back into achievementRTD. Every frame, a row's bar is
 * hidden while its world height is above topBoundary or below bottomBoundary, and shown again once
 * it is back inside.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AchievementDisplayLink : MonoBehaviour {
    
    public AchievementDisplay achievementPrefab;
    public GridLayoutGroup spawnLocation;

    public Sprite oilSpriteRef;
    public Sprite metalSpriteRef;
    public Sprite currencySpriteRef;
    public Sprite coreSpriteRef;

    //List of displays
    List<AchievementDisplay> displayList = new List<AchievementDisplay>();

    /// <summary>
    /// Tells custom_enable whether to build the rows or only refresh them, so rows are created once
    /// per component.
    /// </summary>
    bool initialized = false;

    public RectTransform topBoundary;
    public RectTransform bottomBoundary;

    private void Update() {
        for(int i = 0; i < displayList.Count; i++) {
            // Only the bar object is toggled; the rest of the row stays active while it is out of
            // bounds.
            check_out_of_bounds(displayList[i].bar.gameObject);
        }
	}

    void check_out_of_bounds(GameObject thing) {
        // Uses world positions, so a bar exactly level with a boundary still counts as inside.
        if (thing.transform.position.y > topBoundary.transform.position.y 
            || thing.transform.position.y < bottomBoundary.transform.position.y) {
            thing.SetActive(false);
		}
        else if(!thing.activeInHierarchy) {
            thing.SetActive(true);
		}
	}

    /// <summary>
    /// Use this instead of a plain SetActive so the first opening builds the rows and later
    /// openings refresh them.
    /// </summary>
    public void custom_enable() {
        gameObject.SetActive(true);
        
        if (!initialized) {
            display_achievements();
            initialized = true;
		}
        else {
            update_achievements();
		}
	}

    void update_achievements() {
        for(int i = 0; i < displayList.Count; i++) {
            // achievementRTD is indexed by the numeric value of the type stored on the row, not by
            // the row's position in displayList.
            int type = (int)displayList[i].type;
            displayList[i].description.text = AchievementData.achievementRTD[type].latestDescription();
			displayList[i].playersProgress.text = progress_sofar(type);
			displayList[i].rewardIcon.sprite = get_reward_icon(AchievementData.achievementRTD[type].latestRewardID());
			displayList[i].rewardCount.text = AchievementData.achievementRTD[type].latestRewardCount().ToString();
            // Bar fill is total count over the current tier requirement, e.g. 30 of 120 gives
            // 0.25.
            displayList[i].bar.testVal = (float)AchievementData.achievementRTD[type].totalDataCount / (float)AchievementData.achievementRTD[(int)AchievementData.achievementRTD[type].achievementType].latestRequirement();
		}
	}

	void display_achievements() {
        // Entries with no tiers get no row, so displayList positions need not match achievementRTD
        // positions.
        for(int i = 0; i < AchievementData.achievementRTD.Count; i++) {
            create_achievement(AchievementData.achievementRTD[i]);
		}
	}

    void create_achievement(AchievementData.Achievements inputData) {
        //For level data type.
        if(inputData.tierLevels > 0) {
            AchievementDisplay newData = Instantiate(achievementPrefab);
            newData.type = inputData.achievementType;
            newData.title.text = inputData.title;
            newData.description.text = inputData.latestDescription();
            if(inputData.icon != null) {
                newData.icon.sprite = inputData.icon;
			}
            else {
                newData.icon.sprite = IconDictionary.CurInstance.GetIcon("achievement_fallback");
			}
            newData.playersProgress.text = progress_sofar((int)inputData.achievementType);
            newData.rewardIcon.sprite = get_reward_icon(inputData.latestRewardID());
            // SetParent keeps the world transform by default, so the local scale is reset to 1
            // afterwards to match the grid.
            newData.gameObject.transform.SetParent(spawnLocation.gameObject.transform);
            newData.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            newData.rewardCount.text = inputData.latestRewardCount().ToString();
            newData.bar.testVal = (float)inputData.totalDataCount / (float)inputData.latestRequirement();

            displayList.Add(newData);

            // A completed row has no further reward, so the reward icon is made fully transparent
            // (new Color() is 0,0,0,0) and the count is blanked.
            if(newData.playersProgress.text == "Completed") {
                newData.rewardIcon.color = new Color();
                newData.rewardCount.text = string.Empty;
			}
		}        
	}

    int latest_achievement(int type) {
        return AchievementData.achievementRTD[type].playerProgress;
    }

    /// <summary>
    /// Completed needs both the current requirement to be met and playerProgress to be at or past
    /// the last tier index. For example, with 3 tiers, progress 2 and 50/50 the result is
    /// "Completed"; with progress 1 the text is "50/50".
    /// </summary>
    string progress_sofar(int type) {
        if(AchievementData.achievementRTD[type].totalDataCount >= AchievementData.achievementRTD[type].latestRequirement() 
            && AchievementData.achievementRTD[type].playerProgress >= AchievementData.achievementRTD[type].tierLevels - 1) {
            return "Completed";
        }
        else {
            return AchievementData.achievementRTD[type].totalDataCount + "/" +
                AchievementData.achievementRTD[type].latestRequirement();
        }
    }

    /// <summary>
    /// The four fixed resource IDs are checked first, then a unit match takes priority over an item
    /// match. The result is null when nothing matches.
    /// </summary>
    Sprite get_reward_icon(string rewardID) {
        if (rewardID == "OIL") {
            return oilSpriteRef;
        }

        if (rewardID == "METAL") {
            return metalSpriteRef;
        }

        if (rewardID == "CURRENCY") {
            return currencySpriteRef;
        }

        if (rewardID == "CORES") {
            return coreSpriteRef;
        }

        UnitData tankRef = UnitDictionary.unitDictionaryRef.get_unit_data(rewardID);
        Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(rewardID);

        if (tankRef != null) {
            return tankRef.TankFaceSprite;
        }

        if (itemRef != null) {
            return itemRef.itemSprite;
        }

        return null;
    }
}
