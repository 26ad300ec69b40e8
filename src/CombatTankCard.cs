/*
 * Fills one combat-panel unit card from a TankCombatCardData. Type-dependent sprites come from the
 * shared generalData arrays, which are assigned in the Unity editor. The portrait, cost and level
 * come from the passed data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/*
CombatTankCard's job is to display unit card for combat panel selection.
*/
//this script requires a loaded UnitData need, as well as loaded TankSaveData
public class CombatTankCard : MonoBehaviour
{
    [System.Serializable]
    public struct TankCombatGeneralCardData{
        public Sprite[] cardBG;
        public Sprite[] typeIcon;
        public Sprite[] rating;
        public Sprite[] frameBorder;
    }

    public struct TankCombatCardData{
        public UnitData.TankTypes tankType;
        public Sprite tankPortrait;
        public int rarity;
        public int level;
        public int cost;
    }

    public Image cardBGDisplay; //portraitBG
    public Image portraitDisplay;
    public Image tankTypeDisplay;
    public Image tankPtDisplay;
    public TextMeshProUGUI tankPtTextDisplay;
    public TextMeshProUGUI levelDisplay;
    public Image rarityDisplay;

    public Image tankTypeFrame;

    public TankCombatGeneralCardData generalData; //drag object reference in Unity. Don't load resources.

    bool disabled;

    public Color grayColorMod;

    public void disable_card(){
        if(!disabled){
            disabled = true;
        }
    }

    public void enable_card(){
        if(disabled){
            disabled = false;
        }
    }

    public void update_unit(TankCombatCardData tankCombatCardData){
        if(generalData.frameBorder == null){
            Debug.Log("GeneralData frameborder not set!");
        }

        // The TankTypes value cast to int picks the sprite, so LIGHT_TANK uses element 0 and
        // ARTILLERY uses element 4. Each of these arrays needs one sprite per type, in enum order.
        tankTypeFrame.sprite = generalData.frameBorder[(int) tankCombatCardData.tankType];
        cardBGDisplay.sprite = generalData.cardBG[(int) tankCombatCardData.tankType];
        portraitDisplay.sprite = tankCombatCardData.tankPortrait;
        tankTypeDisplay.sprite = generalData.typeIcon[(int) tankCombatCardData.tankType];
        tankPtDisplay.sprite = generalData.typeIcon[(int) tankCombatCardData.tankType];
        tankPtTextDisplay.text = tankCombatCardData.cost.ToString();
        levelDisplay.text = "Lv. " + tankCombatCardData.level.ToString();
        // Rarity is one-based here: rarity 3 picks rating[2]. A rarity of 0 or less gives a
        // negative index.
        rarityDisplay.sprite = generalData.rating[tankCombatCardData.rarity - 1];
    }
}
