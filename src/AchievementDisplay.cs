/*
 * Holds the UI references for one achievement row (texts, icons, progress bar) and the achievement
 * type that row shows.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class AchievementDisplay : MonoBehaviour {

    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public Image icon;
    public TextMeshProUGUI playersProgress;
    public Image rewardIcon;
    public TextMeshProUGUI rewardCount;

    public CustomBarModifier bar;

    public AchievementData.AchieveType type;
}
