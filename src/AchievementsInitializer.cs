using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SimpleJSON;

/*
 * The daily achievements window (AchievementsNetworkManager.DisplayDailyAchievement).
 * It asks the server for the player's daily achievements: channel ACHIEVEMENTS, method GetDailyAchievementsForUser,
 * data userId and playerLevel. The answer it reads:
 *
 *   {"success":true,
 *    "achievements":[{"achievementId":"conquest","title":"Conqueror","description":"Win 3 battles",
 *                     "progress":"1","requirement":"3","completed":"false"}, ...]}
 *
 *   or {"success":false,"message":"why"}.
 *
 * One entry per daily achievement, in display order: achievementId is the id LogDailyAchievement counts
 * (conquest, ingenuity, valor); progress is what was logged today, capped at requirement; completed is true once
 * progress reached requirement (requirement above 0). Numbers and booleans may be JSON numbers/booleans or text.
 */
public class AchievementsInitializer : MonoBehaviour
{
    public AchievementDisplay achievementPrefab;
    public GameObject achievementGrid;
    public TextMeshProUGUI statusText;

    List<AchievementDisplay> displayList = new List<AchievementDisplay>();

    public void InitializeAchievementWindow()
    {
        gameObject.SetActive(true);
        // Clears the previous opening's entries so that reopening does not add them a second time.
        clear_achievements();

        statusText.gameObject.SetActive(true);
        statusText.text = "Loading...";

        AchievementsNetworkManager.CurrentManager.GetPlayerAchievementsInfo(DisplayAchievements);
    }

    //Button: close the window
    public void CloseAchievementWindow()
    {
        gameObject.SetActive(false);
    }

    void DisplayAchievements(JSONNode response)
    {
        // A missing or non-true "success" is treated as a failure, and the server's message is
        // shown in the status text.
        if (!response["success"].AsBool)
        {
            statusText.text = response["message"].Value;
            return;
        }

        statusText.gameObject.SetActive(false);

        JSONNode achievements = response["achievements"];
        // Runs until the index falls past the last entry. A missing "achievements" array shows
        // nothing.
        for (int i = 0; achievements[i] != null; i++)
        {
            create_achievement(achievements[i]);
        }
    }

    void create_achievement(JSONNode achievement)
    {
        int progress = achievement["progress"].AsInt;
        int requirement = achievement["requirement"].AsInt;
        bool completed = achievement["completed"].AsBool;

        AchievementDisplay display = Instantiate(achievementPrefab);
        display.title.text = achievement["title"].Value;
        display.description.text = achievement["description"].Value;
        display.playersProgress.text = completed ? "Completed" : progress + "/" + requirement;
        // A requirement of 0 gives an empty bar instead of a division by zero. Example: progress
        // 1, requirement 3 gives 0.33.
        display.bar.testVal = requirement > 0 ? (float)progress / (float)requirement : 0f;

        //Daily achievements show no reward, as a completed lifetime achievement (AchievementDisplayLink)
        display.rewardIcon.color = new Color();
        display.rewardCount.text = string.Empty;

        display.gameObject.transform.SetParent(achievementGrid.transform);
        // SetParent keeps the world transform, which can change the local scale under the grid, so
        // it is reset to 1.
        display.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        displayList.Add(display);
    }

    void clear_achievements()
    {
        for (int i = 0; i < displayList.Count; i++)
        {
            Destroy(displayList[i].gameObject);
        }
        displayList.Clear();
    }
}
