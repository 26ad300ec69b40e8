/*
 * Popup that shows one tank's details. Init fills the name, the type and rarity icons, the
 * portrait, the stats and the ability panels, hides the resource canvas, then shows itself. Close
 * shows the canvas again and hides the popup. ResearchLabCardInitializer.InfoPress calls Init with
 * the card's unit data.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ResearchLabCardInfo : MonoBehaviour {

    public SceneObjectSwapperAccScript objectSwapper;

    public TextMeshProUGUI tankName;
    public TextMeshProUGUI normalName;
    public Image tankType;
    public Image tankRarity;
    public Image characterPic;

    public TextMeshProUGUI health;
    public TextMeshProUGUI armor;
    public TextMeshProUGUI evasion;
    public TextMeshProUGUI rotation;
    public TextMeshProUGUI speed;
    public TextMeshProUGUI range;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI attackSpd;
    public TextMeshProUGUI critRate;
    public TextMeshProUGUI critMult;
    public TextMeshProUGUI accuracy;
    public TextMeshProUGUI penetration;

    public GameObject abilityDisplayActive;
    public GameObject abilityDisplayPassive;

    public Sprite[] typeRefs;

    public Sprite[] rarityRefs;

    public void Init(UnitData tankData)
    {
        //Unit Sprites
        tankName.text = tankData.myData.unitName;
        normalName.text = tankData.myData.normalName;
        // typeRefs is indexed by the tankType enum value, so its order must follow that enum.
        tankType.sprite = typeRefs[(int)tankData.myData.tankType];
        // Rarity is 1-based: rarity 1 picks rarityRefs[0], and rarity 0 would index -1.
        tankRarity.sprite = rarityRefs[tankData.myData.rarity - 1];
        characterPic.sprite = tankData.TankPortraitXL;

        // Only hp, armor and damage come from the level-50 scaled stats. The remaining values
        // below are read straight from myData.
        BaseUnitStat.UnitStats stats = tankData.myData.unitScalingStat.get_scale_stat(50);
        health.text = stats.hp.ToString();
        armor.text = stats.armor.ToString();
        damage.text = stats.damage.ToString();
        // The percent sign is appended as plain text; the stored number is shown unchanged.
        evasion.text = tankData.myData.evasion.ToString() + "%";
        rotation.text = tankData.myData.turnSpeed.ToString();
        speed.text = tankData.myData.moveSpeed.ToString();
        range.text = tankData.myData.range.ToString();
        attackSpd.text = tankData.myData.attackSpd.ToString();
        critRate.text = tankData.myData.critRate.ToString() + "%";
        critMult.text = tankData.myData.critHit.ToString() + "%";
        accuracy.text = tankData.myData.accuracy.ToString() + "%";
        penetration.text = tankData.myData.armorPen.ToString() + "%";

        get_ability_data(tankData);

        // Paired with Close, which passes true to show the resource canvas again.
        UIScreenSwapper.ResourceCanvasSwitchModify(false);
        gameObject.SetActive(true);

        Debug.Log("Info opened");
    }

    /// <summary>
    /// Each ability panel expects child 0 to hold a name text and child 1 a description text. A
    /// panel is hidden when its ability is null.
    /// </summary>
    void get_ability_data(UnitData tankData)
    {
        //Get the active ability
        if (tankData.myData.abilityData != null)
        {

            abilityDisplayActive.SetActive(true);

            //ability Name
            abilityDisplayActive.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = tankData.myData.abilityData.abilityName + " (Active):";

            //ability Description
            abilityDisplayActive.transform.GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = tankData.myData.abilityData.abilityDescription;

        }
        else
        {
            abilityDisplayActive.SetActive(false);
        }

        //Get the passive ability
        if (tankData.myData.passiveAbility != null)
        {
            abilityDisplayPassive.SetActive(true);

            //ability Name
            abilityDisplayPassive.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = tankData.myData.passiveAbility.GetComponent<PassiveAbility>().abilityName + " (Passive):";
            //ability Description
            abilityDisplayPassive.transform.GetChild(1).gameObject.GetComponent<TextMeshProUGUI>().text = tankData.myData.passiveAbility.GetComponent<PassiveAbility>().abilityDescription;
        }
        else
        {
            abilityDisplayPassive.SetActive(false);
        }
    }

    public void Close()
    {
        UIScreenSwapper.ResourceCanvasSwitchModify(true);
        gameObject.SetActive(false);
    }
}
