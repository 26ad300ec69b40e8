/*
 * Runs a paged card collection screen. Page 0 lists the cards equipped to the first general, and
 * later pages list the stored tank list in slices of cardsPerPage. Each page change clears the
 * grid, stops any card-spawning coroutine, rebuilds the cards and refreshes the page label and
 * flip buttons. Spawned cards get this object as their collectionHandler, and show_popup opens the
 * equip popup for an equipped card (deck slot 0 or more) or a stored one (deck slot -1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CollectionScreenInitialize : CardManageWindow
{
    public SceneObjectSwapperAccScript sceneSwapper;
    public EquipPopupWindow popup;
    public GameObject smallCard;

    public GameObject grid;
    public GameObject leftFlipButton;
    public GameObject rightFlipButton;
    public TextMeshProUGUI pageNumber;

    int curPageNum;

    public int cardsPerPage = 15;

    void Start()
    {
        show_army_cards();
        // Set after the first page's cards have been created, because show_army_cards creates them
        // without yielding.
        UIScreenSwapper.loadingComplete = true;
    }


    void show_army_cards()
    {
        // Only the general at index 0 is shown. Its index goes to each card as its deck slot,
        // which show_popup later uses to pick the general.
        int generalRef = 0;

        clear_windows();
        curPageNum = 0;

        for (int i = 0; i < UserData.generals[generalRef].equippedSaveData.Count; i++)
        {
            GameObject cardObj = Instantiate(smallCard);

            UnitData tempData = UnitDictionary.unitDictionaryRef.get_unit_data(UserData.generals[generalRef].equippedSaveData[i].tankID);

            cardObj.GetComponent<SmallCardDisplay>().initialize_unit_card(tempData, UserData.generals[generalRef].equippedSaveData[i].level, generalRef, i);
            cardObj.GetComponent<SmallCardAction>().collectionHandler = this;
            cardObj.transform.SetParent(grid.transform);
            cardObj.transform.localScale = new Vector3(1, 1, 1);

        }

        update_activity();
    }


    void show_unequipped()
    {
        clear_windows();

        // Page 0 holds the army cards, so stored pages are offset by one: page 2 with 15 per page
        // starts at tank index 15.
        int counter = (curPageNum - 1) * cardsPerPage;

        List<CardStorageEntry> listOfCardsPerPage = new List<CardStorageEntry>();

        // Takes at most cardsPerPage entries and stops early at the end of the list. Each entry
        // keeps its index into tankList for the popup.
        for (int j = 0; counter < UserData.tankList.Count && j < cardsPerPage; counter++, j++)
        {
            CardStorageEntry tempEntry = new CardStorageEntry();
            tempEntry.i_cardRef = counter;
            tempEntry.tankData = UserData.tankList[counter];
            listOfCardsPerPage.Add(tempEntry);
        }

        StartCoroutine(create_card(listOfCardsPerPage));
        update_activity();

    }

    IEnumerator create_card(List<CardStorageEntry> cardList)
    {
        
        
            // Creates one card per frame so the page fills in gradually. clear_windows stops this
            // loop before the grid is rebuilt.
            for (int i = 0; i < cardList.Count; i++)
            {
                GameObject tempSmallCard = Instantiate(smallCard);
                UnitData tempData = UnitDictionary.unitDictionaryRef.get_unit_data(cardList[i].tankData.tankID);
                // A deck slot of -1 marks the card as stored, which makes show_popup read from
                // tankList.
                tempSmallCard.GetComponent<SmallCardDisplay>().initialize_unit_card(tempData, cardList[i].tankData.level, -1, cardList[i].i_cardRef);
                tempSmallCard.GetComponent<SmallCardAction>().collectionHandler = this;
                tempSmallCard.transform.SetParent(grid.transform);
                tempSmallCard.transform.localScale = new Vector3(1, 1, 1);

                tempSmallCard.AddComponent<ObjectScalePopper>().start_pop();


                // During this tutorial step, the buttons of newly created cards are disabled.
                if (OVTutorialSystem.tutorialSystemMessage == "GOTO_CARD_OPTION")
                {
                    tempSmallCard.GetComponent<UnityEngine.UI.Button>().enabled = false; 
                }

                yield return new WaitForEndOfFrame();
            }

    }


    public void show_popup(int deckSlot, int cardSlot)
    {
        // A non-negative deck slot selects a general's equipped card, and a negative one indexes
        // tankList.
        if (deckSlot >= 0)
            popup.initialize_pop_up(UserData.generals[deckSlot].equippedSaveData[cardSlot], cardSlot, deckSlot, 0, sceneSwapper);
        else
            popup.initialize_pop_up(UserData.tankList[cardSlot], cardSlot, deckSlot, 0, sceneSwapper);

        popup.gameObject.SetActive(true);
    }

    public void back_button_handler()
    {
        sceneSwapper.switch_to_factory_const();
    }

    void update_activity()
    {
        if (pageNumber != null)
        {
            // The page total counts the army page as well as the stored pages: 20 tanks at 15 per
            // page gives Ceil(20/15 + 1) = Ceil(2.33) = 3.
            pageNumber.text = "Page " + (curPageNum + 1) + "/" + Mathf.CeilToInt((float)UserData.tankList.Count / ((float)cardsPerPage) + 1);
        }

        leftFlipButton.SetActive(curPageNum > 0);
        // With 20 tanks, page 1 shows the button because 15 < 20, and page 2 hides it because 30
        // is not below 20.
        rightFlipButton.SetActive(curPageNum * cardsPerPage < UserData.tankList.Count);
    }


    public void clear_windows()
    {
        StopAllCoroutines();
        // Destroy is deferred until the end of the frame, so childCount stays fixed while this
        // loop runs.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            GameObject.Destroy(grid.transform.GetChild(i).gameObject);
        }
    }


    public void PageFlipLeft()
    {
        curPageNum--;
        // Going back to page 0 shows the army cards again, and show_army_cards resets curPageNum
        // to 0.
        if (curPageNum == 0)
        {
            show_army_cards();
        }
        else
        {
            show_unequipped();
        }
    }

    public void PageFlipRight()
    {
        curPageNum++;
        if (curPageNum > 0)
        {
            show_unequipped();
        }
        else
        {
            Debug.Log("Should never get here");
            show_army_cards();
        }
    }

    

}
