/*
 * Shows the stored tank list as pages of small cards in gridRef, optionally leaving out one
 * selected tank. initialize_tank_page stores a callback for each spawned card and builds the first
 * page. Page flips move curPageNum and rebuild through display_list, which clamps the page,
 * gathers that page's entries (or the result of sort_card_list when sortOption is not -1) and
 * starts a coroutine that creates one card per frame. clear_windows stops that coroutine, destroys
 * the grid's children and resets the initialized flag.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class TankPageDisplay : CardManageWindow
{
    private bool initialized;
    int curPageNum = 0;

    public GameObject smallCardPrefab;

    public GameObject gridRef;

    public GameObject leftFlipButton;
    public GameObject rightFlipButton;
    public TextMeshProUGUI tankReservesCount;
    public TextMeshProUGUI pageNumber;
    public int cardsPerPage = 15;

    /// <summary>
    /// Optional callback run on each card after its display is set up.
    /// </summary>
    InitializationCB cardInitCB;


    /// <summary>
    /// Index in tankList of the tank left out of the pages, or -1 for none. Page flips pass it back
    /// to display_list.
    /// </summary>
    int selectedCard;

    /// <summary>
    /// Page count from the last display_list call, used by the page label.
    /// </summary>
    int maxPages;

    public void PageFlipLeft()
    {
        curPageNum--;

        if (selectedCard == -1)
        {
            display_list();
        }
        else 
        {
            display_list(selectedCard);
        }
    }

    public void PageFlipRight()
    {
        curPageNum++;

        if (selectedCard == -1)
        {
            display_list();
        }
        else
        {
            display_list(selectedCard);
        }
    }

    public void initialize_tank_page(InitializationCB cardCB)
    {
        if (!initialized)
        {
            initialized = true;
            cardInitCB = cardCB;
            display_list();
            selectedCard = -1;
        }
        else
        {
            Debug.Log("Already initialized tank list");
        }
            
    }


    public void initialize_tank_page(InitializationCB cardCB, int selectedTank)
    {
        if (!initialized)
        { 
            selectedCard = selectedTank;
            initialized = true;
            cardInitCB = cardCB;
            display_list(selectedTank);
        }
        else
        {
            Debug.Log("Already initialized tank list");
        }
    }

    public void display_list(int selection)
    {
        clear_windows();
        maxPages = Mathf.CeilToInt((float)(UserData.tankList.Count) / ((float)(cardsPerPage)));

        // A page past the end is pulled back to the last one. Max keeps it at 0 when the list is
        // empty (maxPages 0).
        if (curPageNum >= maxPages - 1)
        {
            curPageNum = Mathf.Max(maxPages - 1, 0);
        }
        // If the selected tank lies before this page, the start moves one index later to make up
        // for its absence. For example, selection 3 on page 1 with 15 per page starts at index 16.
        int counter = curPageNum * (cardsPerPage) + (selection < curPageNum * cardsPerPage ? 1 : 0);

        List<CardStorageEntry> listOfCardsPerPage = new List<CardStorageEntry>();

        if (sortOption == -1)
        { 
            for (int j = 0; counter < UserData.tankList.Count && j < cardsPerPage; counter++, j++)
            {
                if (counter != selection)
                {
                    CardStorageEntry tempEntry = new CardStorageEntry();
                    tempEntry.i_cardRef = counter;
                    tempEntry.tankData = UserData.tankList[counter];
                    listOfCardsPerPage.Add(tempEntry);
                }
                else
                {
                    // Skipping the selected tank does not use up a slot, so the page still takes
                    // up to cardsPerPage other tanks.
                    j--;
                }
            }
        }
        else
        {
            // sort_card_list receives the whole tank list, and its result replaces the page slice.
            listOfCardsPerPage = sort_card_list(UserData.tankList, sortOption);
        }

        StartCoroutine(create_cards(listOfCardsPerPage));
        update_activity();
    }

    public void display_list()
    {
        clear_windows();
        maxPages = Mathf.CeilToInt((float)(UserData.tankList.Count) / ((float)(cardsPerPage)));

        // The upper clamp runs first and the lower clamp second, so an empty list (maxPages 0)
        // goes to -1 and then back to 0.
        if (curPageNum >= maxPages - 1)
        {
            curPageNum = maxPages - 1;
        }

        if (curPageNum < 0)
        {
            curPageNum = 0;
        }

        int counter = curPageNum * (cardsPerPage);

        List<CardStorageEntry> listOfCardsPerPage = new List<CardStorageEntry>();

        if (sortOption == -1)
        {
            int j = 0;

            Debug.Log(counter + "Tanklist count " + UserData.tankList.Count);

            for (; counter < UserData.tankList.Count && j < cardsPerPage; counter++, j++)
            {
                CardStorageEntry tempEntry = new CardStorageEntry();
                tempEntry.i_cardRef = counter;
                tempEntry.tankData = UserData.tankList[counter];
                listOfCardsPerPage.Add(tempEntry);
            }
        }
        else
        {
            listOfCardsPerPage= sort_card_list(UserData.tankList, sortOption);
        }
        StartCoroutine(create_cards(listOfCardsPerPage));
        update_activity();
    }

    IEnumerator create_cards(List<CardStorageEntry> cards)
    {
            // Creates one card per frame and passes each to cardInitCB if one is set.
            // clear_windows stops this loop so cards from an old page stop appearing.
            int cardCtr = 0;

            while (cardCtr < cards.Count)
            {
                GameObject cardObj = Instantiate(smallCardPrefab, Vector3.zero, Quaternion.identity);

                cardObj.transform.SetParent(gridRef.transform);
                cardObj.transform.localScale = new Vector3(1, 1, 1);
                
                UnitData tempData = UnitDictionary.unitDictionaryRef.get_unit_data(cards[cardCtr].tankData.tankID);
                // A deck slot of -1 plus the tankList index identify the card as a stored tank.
                cardObj.GetComponent<SmallCardDisplay>().initialize_unit_card(tempData, cards[cardCtr].tankData.level, -1, cards[cardCtr].i_cardRef);
                cardObj.AddComponent<ObjectScalePopper>().start_pop();

                if(cardInitCB != null)
                {
                    cardInitCB(cardObj);
                }

                cardCtr++;
                yield return new WaitForEndOfFrame();
            }
    }


    void update_activity()
    {
        if(tankReservesCount != null)
        {
            tankReservesCount.text = "Reserves: " + UserData.tankList.Count + "/" + UserData.maxCardLimit;
        }

        if (pageNumber != null)
        {
            pageNumber.text = "Page " + (curPageNum + 1) + "/" + maxPages;
        }

        leftFlipButton.SetActive(curPageNum > 0);
        // The right button shows while tanks remain after this page: page 0 with 15 per page and
        // 20 tanks shows it because 15 < 20.
        rightFlipButton.SetActive((curPageNum + 1) * cardsPerPage < UserData.tankList.Count);
    }


    public void clear_windows()
    {
        StopAllCoroutines();

        for (int i = 0; i < this.gridRef.transform.childCount; i++)
        {
            // Destroy is deferred until the end of the frame, so childCount stays fixed while this
            // loop runs.
            GameObject.Destroy(this.gridRef.transform.GetChild(i).gameObject);
        }

        // Because every display_list call runs this, initialized is false again once a page is
        // built, and initialize_tank_page can then replace the callback and rebuild.
        initialized = false;
    }

    /// <summary>
    /// Signature of the per-card callback passed to initialize_tank_page.
    /// </summary>
    public delegate void InitializationCB(GameObject card);
}
