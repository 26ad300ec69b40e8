/*
 * Shows a paged leaderboard four players at a time, up to 20 pages. On enable or a page change it
 * requests that page from the server at an offset of four per page and waits for the reply in a
 * static field. It then parses the reply and fills a fixed set of four slot objects, hiding any
 * slot without data. check_button then updates the page label and hides the arrows on the first
 * and last page.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVELB_RankDisplay : MonoBehaviour
{
    private int curPageNum = 0;

    public GameObject rankSlotPrefab;

    public GameObject slotHolder;

    public GameObject flipRightButton;
    public GameObject flipLeftButton;

    public TextMeshProUGUI pageDisplay;

    private void OnEnable()
    {
        // Reopening always starts from the first page.
        curPageNum = 0;
        StartCoroutine(get_player_rank());
    }

    private IEnumerator get_player_rank()
    {
        // The offset is four players per page: page index 2 requests from player 8.
        WCFServerConnection.PVELB_GetPlayerRankData(curPageNum * 4);

        // Polls once per frame until the response string is set.
        while (WCFServerConnection.PVELB_rankRetDat == null)
        {
            yield return null;
        }

        var jsonDat = JSON.Parse(WCFServerConnection.PVELB_rankRetDat);

        List<PVELB_UIController.PVELB_PlayerData> playerData = new List<PVELB_UIController.PVELB_PlayerData>();

        int ctr = 0;
        // Reads entries in order until one has no userName, so the player count is however many
        // the response contains.
        while (jsonDat["userData"][ctr]["userName"] != null)
        {
            playerData.Add(new PVELB_UIController.PVELB_PlayerData
            {
                userName = jsonDat["userData"][ctr]["userName"].Value,
                tankID = jsonDat["userData"][ctr]["tankID"].Value,
                tankLevel = jsonDat["userData"][ctr]["tankLevel"].AsInt,
                userPt = jsonDat["userData"][ctr]["userPt"].AsInt,
                userRank = jsonDat["userData"][ctr]["userRank"].AsInt,
                curPlayerProgress = jsonDat["userData"][ctr]["curPlayerProgress"].AsInt,
                userPercentile = jsonDat["userData"][ctr]["userPercentile"].AsInt
            });

            ctr++;
        }

        Debug.Log("Returned player count: " + playerData.Count);

        // Slots are created only the first time; later pages reuse the first four children by
        // index, so slotHolder must hold the slots as its first children.
        if (slotHolder.transform.childCount == 0)
        {
            for (ctr = 0; ctr < 4; ctr++)
            {
                GameObject rankSlot = Instantiate(rankSlotPrefab);
                rankSlot.transform.SetParent(slotHolder.transform);
                rankSlot.transform.localScale = new Vector3(1f, 1f, 1f);

                // With three players returned, slots 0 to 2 show data and slot 3 is hidden.
                if (ctr < playerData.Count)
                {
                    rankSlot.GetComponent<PVELB_RankSlot>().initialize_rank_slot(playerData[ctr]);
                }
                else
                {
                    rankSlot.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (ctr = 0; ctr < 4; ctr++)
            {
                GameObject rankSlot = slotHolder.transform.GetChild(ctr).gameObject;

                if (ctr < playerData.Count)
                {
                    rankSlot.gameObject.SetActive(true);
                    rankSlot.GetComponent<PVELB_RankSlot>().initialize_rank_slot(playerData[ctr]);
                }
                else
                {
                    rankSlot.gameObject.SetActive(false);
                }
            }
        }

        check_button();
    }

    private void check_button()
    {
        // Page index 0 shows as "1/20" and index 19 as "20/20".
        pageDisplay.text = (curPageNum+1).ToString() + "/20";

        flipLeftButton.gameObject.SetActive(curPageNum != 0);

        flipRightButton.gameObject.SetActive(curPageNum != 19);
    }

    public void page_flip_left()
    {
        curPageNum--;
        StartCoroutine(get_player_rank());
    }

    public void page_flip_right()
    {
        curPageNum++;
        StartCoroutine(get_player_rank());
    }
}
