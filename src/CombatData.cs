/*
 * Holds one battle's settings: map and asset bundle names, drop table, event IDs and the player
 * and enemy deck prefab names. The two deck properties load their prefab from the deckdata bundle
 * on first access and cache it. The folder they load from is chosen by chapterNum.
 */
using UnityEngine;

public class CombatData : MonoBehaviour
{

    //player deck refers to the loaded unit from zone data
    //enemy deck refers to the loaded enemy unit from zone data
    public string mapName;
    public int chapterNum;
    public string mapObjectName;    // name of map to be loaded
    public string mapPackageName;   // name of asset bundle of the map package
    public CombatDrop dropData;
    public string currentBattleEventID;
    public string postBattleEventID;

    private GameObject playerDeck;
    public string playerDeckName;
    public string enemyDeckName;
    [HideInInspector]
    public string deckFolderRef;
    private GameObject enemyDeck;
    public int GetCurrency(int level)
    {
        // Truncated to int; level 9 gives 30 + 18 + (9/1.8)² = 73.
        return (int)(30f + (2f * level) + Mathf.Pow(level / 1.8f, 2f));
    }
    public int GetEXP(int level)
    {
        // The INFINITE_LADDER map uses a smaller base and slope; level 16 gives 488 elsewhere and
        // 126 there.
        if (mapName != "INFINITE_LADDER")
            return (int)(100f + (18f * level) + Mathf.Pow(level / 1.6f, 2f));
        else
            return (int)((10f) + (1f * level) + Mathf.Pow(level / 1.6f, 2f));
    }

    public GameObject PlayerDeck
    {
        get
        {
            // A null load result is not cached, so the load is retried on the next access.
            if(playerDeck == null)
            {
                string zoneName = "Zone " + chapterNum.ToString() + " Decks";

                playerDeck = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("deckdata", "Assets/Prefabs/InGameObject/DeckData/"+zoneName,playerDeckName);
            }
            return playerDeck;
        }
    }

    public GameObject EnemyDeck
    {
        get
        {
            if (enemyDeck == null)
            {
                string zoneName = "Zone " + chapterNum.ToString() + " Decks";
                enemyDeck = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("deckdata", "Assets/Prefabs/InGameObject/DeckData/" + zoneName, enemyDeckName);
                Debug.Log(zoneName);
            }
            return enemyDeck;
        }
    }

}
