/*
 * Fills one flying card in the upgrade animation from a tank's save data. The background, frame
 * and type icon are indexed by the unit's tankType, and the text shows its cost and level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeSmallDisplay : MonoBehaviour {
    public Image unitBGDisplay;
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

    public void initialize_card(UserData.TankSaveData data){
        UnitData curUnit = UnitDictionary.unitDictionaryRef.get_unit_data(data.tankID);

        unitBGDisplay.sprite = unitBG[(int)curUnit.myData.tankType];
        unitFrameDisplay.sprite = unitFrame[(int)curUnit.myData.tankType];
        unitPortraitDisplay.sprite = curUnit.TankFaceSprite;
        unitTypeDisplay.sprite = unitType[(int)curUnit.myData.tankType];
        unitCostTextDisplay.text = curUnit.myData.tankCost.ToString();

        levelDisplay.text = "Lv. " + data.level.ToString();
        // Rarity is 1-based, so rarity 1 selects the first sprite.
        unitRarityDisplay.sprite = unitRaritySprites[curUnit.myData.rarity - 1];
    }
}
