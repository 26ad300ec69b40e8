/*
 * Shows the main deck general's level, portrait and experience bar, with the user name as the
 * display name, refreshed whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OVGeneralInfoDisplay : MonoBehaviour
{
    public GeneralDictionary generalDictionary;
    public BaseUnitStat expTable;

    public Text generalNameDisplay;
    public TextMeshProUGUI generalLevelDisplay;
    public Image generalPortraitDisplay;
    public CustomBarModifier barProgress;

    public void update_general_display()
    {
        GeneralData generalDataRef = GeneralDictionary.genDictAcc.get_general_data(UserData.generals[UserData.mainDeckNum].generalID);
        generalNameDisplay.text = UserData.userName;
        int genLvl = UserData.generals[UserData.mainDeckNum].level;
        generalLevelDisplay.text = "Lv." + genLvl.ToString();
        generalPortraitDisplay.sprite = generalDataRef.GeneralSprite;
        // The float casts keep the fraction from truncating to 0; for example, 150 experience out
        // of 600 fills a quarter of the bar.
        barProgress.update_bar((float)UserData.generals[UserData.mainDeckNum].experience / (float)BaseUnitStat.get_exp_value(genLvl,3));
    }

    public void OnEnable()
    {
        update_general_display();
    }
}
