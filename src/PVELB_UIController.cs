/*
 * Drives the leaderboard battle screen: on enable it requests the player's leaderboard data and
 * the remaining event time, waits for the static response, and load_ui fills the labels and sets
 * static values read later. enemyLevel sets the ladder enemy's general and unit levels in
 * BasePlayerLogic, and GameData.resourceToUse is the oil cost that start_battle checks before
 * picking a random map and opening the prep window. Reset and reward collection follow the same
 * request-then-poll pattern.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVELB_UIController : MonoBehaviour
{
    public SceneObjectSwapperAccScript sceneObjAcc;

    public List<CombatData> combatData;
    public List<DeckData> deckDataList;

    public CombatPrepWindow combatPrepWindow;

    public TransformSlider[] windowAnimation;
    public PopupHandler fadeInAnimation;

    /// <summary>
    /// Set by load_ui from the player's progress; read when building the enemy side on the
    /// INFINITE_LADDER map.
    /// </summary>
    public static int enemyLevel;

    public static int averageDeckTier;

    public TextMeshProUGUI eventScoreDisplay;
    public GameObject notEnoughOilWindow;

    public TextMeshProUGUI levelDisplay;
    public TextMeshProUGUI scoreDisplay;
    public TextMeshProUGUI rankDisplay;
    public TextMeshProUGUI percentileDisplay;
    public TextMeshProUGUI enemyBossLevel;
    public TextMeshProUGUI oilReqDisplay;
    public TextMeshProUGUI remainingTimeDisplay;
    public TextMeshProUGUI buttonText;
    public Button collectRewardBtn;

    public Button resetButton;

    public GameObject rankWindow;
    public GameObject rewardWindow;

    /// <summary>
    /// Shared by the rank list and this screen: the rank list fills the name and tank fields, while
    /// load_ui uses progress, rank, score, percentile, reset date and coreReward.
    /// </summary>
    public struct PVELB_PlayerData
    {
        public string userName;
        public string tankID;
        public int tankLevel;
        public int userPt;
        public int userRank;
        public int curPlayerProgress;
        public int userPercentile;
        public int coreReward;
        public string lastResetDate;
    }

    private IEnumerator fetch_data()
    {
        WCFServerConnection.PVELB_GetPlayerData();
        WCFServerConnection.PVELB_GetRemainingTime();

        // Polls once per frame until the response is set; the remaining time is read from its own
        // static field later in load_ui.
        while(WCFServerConnection.PVELB_retData == null)
        {
            yield return null;
        }

        var jsonDat = SimpleJSON.JSON.Parse(WCFServerConnection.PVELB_retData);

        PVELB_PlayerData pData = new PVELB_PlayerData
        {
            userPt = jsonDat["userPt"].AsInt,
            userRank = jsonDat["userRank"].AsInt,
            curPlayerProgress = jsonDat["curPlayerProgress"].AsInt,
            userPercentile = jsonDat["userPercentile"].AsInt,
            lastResetDate = jsonDat["lastResetDate"].Value,
            coreReward = jsonDat["coreCount"].AsInt,
        };

        load_ui(pData);    
    }

    private IEnumerator reset_data()
    {
        WCFServerConnection.PVELB_ResetPlayerData();

        while (WCFServerConnection.PVELB_retData == null)
        {
            yield return null;
        }

        var jsonDat = SimpleJSON.JSON.Parse(WCFServerConnection.PVELB_retData);

        PVELB_PlayerData pData = new PVELB_PlayerData
        {
            userPt = jsonDat["userPt"].AsInt,
            userRank = jsonDat["userRank"].AsInt,
            curPlayerProgress = jsonDat["curPlayerProgress"].AsInt,
            userPercentile = jsonDat["userPercentile"].AsInt,
            lastResetDate = jsonDat["lastResetDate"].Value,
            coreReward = jsonDat["coreCount"].AsInt,
        };

        load_ui(pData);
    }

    private void load_ui(PVELB_PlayerData pData)
    {
        levelDisplay.text = "Portal of Chaos #" + pData.curPlayerProgress.ToString();

        // Progress scales the level linearly: progress 3 gives three times PVELB_LEVELINCREMENT.
        enemyLevel = pData.curPlayerProgress * GameData.PVELB_LEVELINCREMENT;
        enemyBossLevel.text = "Lv." + enemyLevel.ToString();

        oilReqDisplay.text = "x" + GameData.PVELB_GetOilReq(pData.curPlayerProgress);
        // Stored globally so start_battle and the event score below use the same oil cost.
        GameData.resourceToUse = GameData.PVELB_GetOilReq(pData.curPlayerProgress);

        scoreDisplay.text = "Current Score: " + pData.userPt.ToString();
        // A negative rank means the player is unranked, and the percentile is not shown.
        if (pData.userRank >= 0)
        {
            percentileDisplay.text = "Rank Percentile: " + pData.userPercentile.ToString() + "%";
            rankDisplay.text = "Rank No: " + pData.userRank.ToString();
        }
        else
        {
            percentileDisplay.text = "Rank Percentile: Unranked";
            rankDisplay.text = "Rank No: Unranked";
        }

        remainingTimeDisplay.text = "Remaining Time: " + WCFServerConnection.PVELB_remainingTime.Days + "D " + WCFServerConnection.PVELB_remainingTime.Hours + "H";

        collectRewardBtn.interactable = pData.coreReward > 0;

        if (string.IsNullOrEmpty(pData.lastResetDate))
        {
            resetButton.interactable = false;
        }
        else
        {
            // Enabled only when the last reset date string compares lower than today's; that
            // matches date order only if both strings use a format that sorts in date order. An
            // empty or missing date leaves the button disabled.
            resetButton.interactable = string.Compare(pData.lastResetDate, GameData.GetDateStringRep()) < 0;
        }

        for(int i = 0; i < windowAnimation.Length; i++)
        {
            windowAnimation[i].slide_in();
        }

        if(AchievementEventNetworkManager.CurInstance.eventActive)
        {
            // Event points grow with oil cost: cost 10 gives 3 + (10^1.9 / 1003) × 1.5 ≈ 3.12,
            // shown as 3; cost 100 gives about 12.44, shown as 12.
            eventScoreDisplay.text = ((int)(3f + 1f * (Mathf.Pow(GameData.resourceToUse, 1.9f) / 1003f) * 1.5f)).ToString();
        }
        else
        {
            // Without an active event the score's parent object is hidden.
            eventScoreDisplay.transform.parent.gameObject.SetActive(false);
        }

        Debug.Log("Last reset date: " + pData.lastResetDate + "Current date: " + GameData.GetDateStringRep());
    }

    // Use this for initialization
    private void OnEnable()
    {
        StartCoroutine(fetch_data());
    }

    public void close_screen()
    {
        for(int i = 0; i < windowAnimation.Length; i++)
        {
            windowAnimation[i].slide_out();
        }

        StartCoroutine(DelayedClose());
    }

    /// <summary>
    /// Waits only on the first slider, so windowAnimation must not be empty, and the object is
    /// deactivated as soon as that slider has slid out, whatever the others are doing.
    /// </summary>
    private IEnumerator DelayedClose()
    {
        while(windowAnimation[0].slideOut)
        {
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
    }

    public void start_battle()
    {
        // With too little oil only the warning window opens and nothing else changes.
        if(UserData.oil.curResourceCount < GameData.resourceToUse)
        {
            notEnoughOilWindow.SetActive(true);
        }
        else
        {
            // Sets the static setup the prep window reads: chapter -1, a map picked from
            // combatData (the int Range excludes its upper bound, so any index from 0 to Count - 1
            // can come up, and the list must not be empty), and that map's package.
            CombatInitializer.currentChapterToLoad = -1;
            CombatInitializer.curData = combatData[UnityEngine.Random.Range(0, combatData.Count)];
            BattleStartButton.leaderboardBattle = true;
            CombatInitializer.combatPackageName = CombatInitializer.curData.mapPackageName;
            this.gameObject.SetActive(false);
            combatPrepWindow.gameObject.SetActive(true);
            combatPrepWindow.initialize_battle_prep(CombatInitializer.curData);
        }
    }

    public void initialize_reset()
    {
        StartCoroutine(reset_data());
    }

    public void switch_window_display()
    {
        // The button text names the window the next press will show.
        if(rankWindow.activeInHierarchy)
        {
            buttonText.text = "Leaderboard";

            rankWindow.SetActive(false);
            rewardWindow.SetActive(true);
        }
        else
        {
            buttonText.text = "Reward";

            rankWindow.SetActive(true);
            rewardWindow.SetActive(false);
        }
    }

    public void initialize_collect_rewards()
    {
        StartCoroutine(collect_reward());
    }

    private IEnumerator collect_reward()
    {
        WCFServerConnection.PVELB_GetLeaderboardReward();

        Debug.Log("Current reward core: " + WCFServerConnection.PVELB_leaderBoardReward);
        // -1 means no reply yet; any other value is taken as the number of cores awarded.
        while(WCFServerConnection.PVELB_leaderBoardReward == -1)
        {
            yield return null;
        }

        Debug.Log("Returned core: " + WCFServerConnection.PVELB_leaderBoardReward);

        // The cores are added locally first and the player data is saved afterwards.
        UserData.add_resource(UserData.ResourceType.Cores, WCFServerConnection.PVELB_leaderBoardReward, true);
        AmazonCognitoServices.SavePlayerData(true);
    }

}
