using UnityEngine;
using UnityEngine.UI;
using TMPro;

//The window before a battle, opened by a map tile (TileController) or the leaderboard (PVELB_UIController):
//the battle, the player's general against the enemy general, and the oil it costs (GameData.resourceToUse).
//Starting records which battle is fought and hands over to FriendTankRentWindow, which spends the oil and switches to combat.
public class CombatPrepWindow : MonoBehaviour
{
    public GeneralDictionary generalDictionary;
    public FriendTankRentWindow friendTankRentWindow;
    public GameObject notEnoughOilWindow;

    public TextMeshProUGUI battleNameDisplay;
    public Image playerGeneralPortrait;
    public TextMeshProUGUI playerGeneralLevel;
    public Image enemyGeneralPortrait;
    public TextMeshProUGUI enemyGeneralName;
    public TextMeshProUGUI enemyGeneralLevel;
    public TextMeshProUGUI oilCostDisplay;

    //set by TileController: the tile and the combat number (from 1) on it
    [HideInInspector]
    public string tileID;
    [HideInInspector]
    public int combatIndex;

    CombatData prepData;

    public void initialize_battle_prep(CombatData combatData)
    {
        prepData = combatData;

        battleNameDisplay.text = combatData.mapName;

        UserData.GeneralData playerGeneral = UserData.generals[UserData.mainDeckNum];
        playerGeneralPortrait.sprite = generalDictionary.get_general_data(playerGeneral.generalID).GeneralSprite;
        playerGeneralLevel.text = "Lv." + playerGeneral.level;

        DeckData.DeckDataRevamp enemyDeck = combatData.EnemyDeck.GetComponent<DeckData>().modifiedDeckData;
        GeneralData enemyGeneral = generalDictionary.get_general_data(enemyDeck.genName);
        enemyGeneralPortrait.sprite = enemyGeneral.GeneralSprite;
        enemyGeneralName.text = enemyGeneral.generalName;
        if (combatData.mapName == "INFINITE_LADDER")
        {
            enemyGeneralLevel.text = "Lv." + PVELB_UIController.enemyLevel;
        }
        else
        {
            enemyGeneralLevel.text = "Lv." + enemyDeck.genLevel;
        }

        oilCostDisplay.text = "x" + GameData.resourceToUse;
        notEnoughOilWindow.SetActive(false);
    }

    //Start button
    public void start_battle()
    {
        if (UserData.oil.curResourceCount < GameData.resourceToUse)
        {
            notEnoughOilWindow.SetActive(true);
            return;
        }

        CombatInitializer.curData = prepData;
        UserData.combatNameRef = prepData.name;
        if (!BattleStartButton.leaderboardBattle)
        {
            GameData.curTileID = tileID;
            GameData.curCombatIndex = combatIndex;
        }

        gameObject.SetActive(false);

        //the rent window starts its work each time it is switched on
        friendTankRentWindow.gameObject.SetActive(false);
        friendTankRentWindow.gameObject.SetActive(true);
    }

    //Close button
    public void close_window()
    {
        gameObject.SetActive(false);
    }
}
