/*
 * Manages the army screen. It has two views: a deck view of the main general's equipped tanks plus
 * an add slot, and a paged reserve list for picking a tank to put into a chosen slot. Start opens
 * the deck view. select_slot either opens the equip popup for a filled slot or switches to the
 * reserve list. add_card and remove_card change UserData, request a save and rebuild the deck
 * view. Both views empty their holders and then build cards in coroutines, one card per frame.
 * deckWindow and uiState record which view is live, for reinitialize_current_screen and the back
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArmyEquipWindow : CardManageWindow
{
    public GameObject smallCardPrefab;
    public GameObject armyPopupWindow;
    public GameObject deckCardHolder;
    public TextMeshProUGUI tankReservesCount;
    public TextMeshProUGUI pageNumber;
    public GameObject collectionCardHolder;
    public TankDetails tankDetailWindow;
    /// <summary>
    /// Cards per reserve page. It is also the deck size below which the deck view adds an add slot,
    /// and the slot index given to that add slot.
    /// </summary>
    private int cardsPerPage = 15;
    public Button addCardButton;
    public GameObject cardNotAvailableMsg;
    public GameObject duplicateUnitPopup;
    public SceneObjectSwapperAccScript sceneSwapperAcc;
    public GameObject scrollbar;

    /// <summary>
    /// Slot index picked in the deck view. add_card, remove_card and the tank detail window all
    /// read it; an index at or past the equipped count means append instead of swap.
    /// </summary>
    int selectedSlot;
    GameObject selectedCard;

    bool deckWindow;
    /// <summary>
    /// Set to 0 while the deck view is shown and 3 while the reserve list is shown;
    /// back_button_handler branches on it.
    /// </summary>
    int uiState = 0;

    /// <summary>
    /// Zero-based reserve page, kept between list openings and changed only by the flip buttons.
    /// </summary>
    int curPageNum;

    public GameObject leftFlipButton;
    public GameObject rightFlipButton;

    /// <summary>
    /// Last cardSelected flag passed to initialize_list_view, reused when flipping pages so the new
    /// page builds its cards the same way.
    /// </summary>
    bool cardSelectedStore;

    private void clear_windows()
    {
        // Stopping the card-building coroutines first keeps an earlier batch from adding cards
        // after the holders are emptied. Destroy takes effect at frame end, so childCount stays
        // fixed during each loop.
        StopAllCoroutines();
        for (int i = 0;i < deckCardHolder.transform.childCount;i++)
        {
            Destroy(deckCardHolder.transform.GetChild(i).gameObject);
        }
        for (int i = 0;i < collectionCardHolder.transform.childCount;i++)
        {
            Destroy(collectionCardHolder.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Builds the deck view one card per frame. If fewer than cardsPerPage cards were given, it
    /// then appends an empty add slot, and only after that is loading flagged complete.
    /// </summary>
    IEnumerator create_cards_request(List<CardStorageEntry> cardListInput)
    {
        int ctr = 0;

        while(ctr < cardListInput.Count)
        {
            GameObject cardObj = Instantiate(smallCardPrefab, Vector3.zero, Quaternion.identity);
            cardObj.transform.SetParent(deckCardHolder.transform);
            cardObj.transform.localScale = new Vector3(1, 1, 1);

            cardObj.GetComponent<FullCardDisplay>().initialize_unit_card(cardListInput[ctr].tankData, UserData.mainDeckNum, cardListInput[ctr].i_cardRef);
            cardObj.GetComponent<SmallCardEquip>().initialize_card_deck(cardListInput[ctr], this);
            // Tutorial gating: during SELECT_ADD_CARD and EXIT_ARMY every filled card is
            // unclickable, and during EQUIP_TUTORIAL_UNIT only the first card stays clickable.
            if(OVTutorialSystem.tutorialSystemMessage == "SELECT_ADD_CARD" || OVTutorialSystem.tutorialSystemMessage == "EXIT_ARMY")
            {
                cardObj.GetComponent<Button>().enabled = false;
            }

            if (OVTutorialSystem.tutorialSystemMessage == "EQUIP_TUTORIAL_UNIT" && ctr != 0)
            {
                cardObj.GetComponent<Button>().enabled = false;
            }

            yield return null;
            ctr++;
        }
        
        // The add slot carries i_cardRef 15. When the list holds every equipped card, that index
        // is at or past the equipped count, so select_slot routes it to the reserve list. During
        // SELECT_ADD_CARD it is the only clickable card.
        if(cardListInput.Count < cardsPerPage)
        {
            GameObject cardObj = Instantiate(smallCardPrefab, Vector3.zero, Quaternion.identity);
            cardObj.transform.SetParent(deckCardHolder.transform);
            cardObj.transform.localScale = new Vector3(1, 1, 1);

            CardStorageEntry newEntry = new CardStorageEntry();
            newEntry.i_cardRef = cardsPerPage;
            newEntry.tankData = default(UserData.TankSaveData);
            cardObj.GetComponent<FullCardDisplay>().initialize_empty_card();
            cardObj.GetComponent<SmallCardEquip>().initialize_card_deck(newEntry, this);
            if (OVTutorialSystem.tutorialSystemMessage == "EXIT_ARMY")
            {
                cardObj.GetComponent<Button>().enabled = false;
            }
            if (OVTutorialSystem.tutorialSystemMessage == "EQUIP_TUTORIAL_UNIT")
            {
                cardObj.GetComponent<Button>().enabled = false;
            }
        }

        Debug.Log("Login complete!");
        UIScreenSwapper.loadingComplete = true;
    }

    public void initialize_deck_view()
    {
        deckWindow = true;
        uiState = 0;
        clear_windows();

        List<CardStorageEntry> cardList = new List<CardStorageEntry>();

        // Option -1 keeps equipped order, with i_cardRef as the slot index; options 0 to 2 pass
        // the list to sort_card_list with that option.
        if (sortOption == -1)
        {
            for (int i = 0; i < UserData.generals[UserData.mainDeckNum].equippedSaveData.Count; i++)
            {
                CardStorageEntry newEntry = new CardStorageEntry();
                newEntry.i_cardRef = i;
                newEntry.tankData = UserData.generals[UserData.mainDeckNum].equippedSaveData[i];
                cardList.Add(newEntry);
            }
        }
        else if (sortOption == 0)
        {
            cardList = sort_card_list(UserData.generals[UserData.mainDeckNum].equippedSaveData, 0);
        }
        else if (sortOption == 1)
        {
            cardList = sort_card_list(UserData.generals[UserData.mainDeckNum].equippedSaveData, 1);
        }
        else if (sortOption == 2)
        {
            cardList = sort_card_list(UserData.generals[UserData.mainDeckNum].equippedSaveData, 2);
        }

        // The deck view is not paged, so both flip buttons are hidden.
        rightFlipButton.SetActive(false);
        leftFlipButton.SetActive(false);
        StartCoroutine(create_cards_request(cardList));
        tankReservesCount.text = "Reserves: " + UserData.tankList.Count + "/" + UserData.maxCardLimit;
    }
    public void select_slot(int slotRef, GameObject slotObj)
    {
        selectedCard = slotObj;
        uiState = 0;
        // Adding needs at least one reserve tank; with none, the not-available message shows
        // instead.
        addCardButton.interactable = UserData.tankList.Count > 0;
        cardNotAvailableMsg.SetActive(UserData.tankList.Count == 0);
        selectedSlot = slotRef;
        // A filled slot opens the equip popup for that tank. The add slot, whose index is at or
        // past the equipped count, goes straight to the reserve list.
        if(slotRef < UserData.generals[UserData.mainDeckNum].equippedSaveData.Count)
        {
            armyPopupWindow.SetActive(true);
            armyPopupWindow.GetComponent<EquipPopupWindow>().initialize_pop_up(UserData.generals[UserData.mainDeckNum].equippedSaveData[slotRef], slotRef, UserData.mainDeckNum);
        }
        else
        {
            initialize_list_view(true);
        }
    }

    public void PageFlipLeft()
    {
        curPageNum--;
        initialize_list_view(cardSelectedStore);
    }

    public void PageFlipRight()
    {
        curPageNum++;
        initialize_list_view(cardSelectedStore);
    }

    public void initialize_list_view(bool cardSelected)
    {
        deckWindow = false;
        uiState = 3;
        clear_windows();

        cardSelectedStore = cardSelected;

        // Start of the page in tankList; for example, page 2 with 15 per page starts at index 30.
        int curIndex = curPageNum * cardsPerPage;
        List<CardStorageEntry> generatedCardList = new List<CardStorageEntry>();
        
        if (sortOption == -1)
        {
            // Unsorted mode takes at most 15 reserves from the page start. Each keeps its tankList
            // index as i_cardRef so add_card can find it.
            for(int ctr = 0; curIndex < UserData.tankList.Count && ctr < cardsPerPage; curIndex++, ctr++)
            {
                CardStorageEntry newEntry = new CardStorageEntry();
                newEntry.i_cardRef = curIndex;
                newEntry.tankData = UserData.tankList[curIndex];
                generatedCardList.Add(newEntry);
            }
        }
        else if(sortOption == 0)
        {
            generatedCardList = sort_card_list(UserData.tankList, 0);
        }
        else if (sortOption == 1)
        {
            generatedCardList = sort_card_list(UserData.tankList, 1);
        }
        else if (sortOption == 2)
        {
            generatedCardList = sort_card_list(UserData.tankList, 2);
        }

        StartCoroutine(create_cards(generatedCardList, cardSelected));
        tankReservesCount.text = "Reserves: " + UserData.tankList.Count + "/" + UserData.maxCardLimit;
        // The page total rounds up: 31 reserves give ceil(31/15) = 3, shown as "Page 1/3" on the
        // first page.
        pageNumber.text = "Page " + (curPageNum + 1).ToString() + "/" + Mathf.CeilToInt((float)UserData.tankList.Count / (float)cardsPerPage);
        leftFlipButton.SetActive(curPageNum > 0);
        // Shown only while reserves remain past this page. With 31 reserves, page index 1 checks
        // 30 < 31 and shows it; page index 2 checks 45 < 31 and hides it.
        rightFlipButton.SetActive((curPageNum + 1) * cardsPerPage < UserData.tankList.Count);
    }

    /// <summary>
    /// Builds reserve cards under the collection holder, one per frame, each popping in with a
    /// scale effect. Deck number -1 makes FullCardDisplay write repair results back to tankList.
    /// </summary>
    IEnumerator create_cards(List<CardStorageEntry> cardList, bool cardSelected)
    {
        int ctr = 0;
        while (ctr < cardList.Count)
        {
            GameObject cardObj = Instantiate(smallCardPrefab, Vector3.zero, Quaternion.identity);
            cardObj.transform.SetParent(collectionCardHolder.transform);
            cardObj.transform.localScale = new Vector3(1, 1, 1);

            cardObj.GetComponent<FullCardDisplay>().initialize_unit_card(cardList[ctr].tankData, -1, cardList[ctr].i_cardRef);
            cardObj.GetComponent<SmallCardEquip>().initialize_card_equip(cardList[ctr], this, cardSelected);
            cardObj.AddComponent<ObjectScalePopper>().start_pop();

            ctr++;
            yield return null;
        }
    }

    /// <summary>
    /// If selectedSlot is a filled slot, the reserve tank takes the slot and the old equipped tank
    /// goes into the same tankList index. Otherwise the tank is appended to the deck and removed
    /// from the reserves, which shifts later reserve indices down by one.
    /// </summary>
    public void add_card(CardStorageEntry cardToEquip)
    {
        if(selectedSlot < UserData.generals[UserData.mainDeckNum].equippedSaveData.Count)
        {
            UserData.TankSaveData tankStore = UserData.generals[UserData.mainDeckNum].equippedSaveData[selectedSlot];
            UserData.generals[UserData.mainDeckNum].equippedSaveData[selectedSlot] = cardToEquip.tankData;
            UserData.tankList[cardToEquip.i_cardRef] = tankStore;
        }
        else
        {
            UserData.generals[UserData.mainDeckNum].equippedSaveData.Add(cardToEquip.tankData);
            UserData.tankList.RemoveAt(cardToEquip.i_cardRef);
        }

        // The save is requested before the view is rebuilt from the changed UserData.
        AmazonCognitoServices.SavePlayerData(true);

        initialize_deck_view();
    }

    /// <summary>
    /// Moves the selected equipped tank to the end of the reserve list, then saves and rebuilds;
    /// later deck slots shift down by one.
    /// </summary>
    public void remove_card()
    {
        UserData.tankList.Add(UserData.generals[UserData.mainDeckNum].equippedSaveData[selectedSlot]);
        UserData.generals[UserData.mainDeckNum].equippedSaveData.RemoveAt(selectedSlot);
        AmazonCognitoServices.SavePlayerData(true);
        initialize_deck_view();
    }

    /// <summary>
    /// Acts on the card object stored by the last select_slot call.
    /// </summary>
    public void repair_selected_card()
    {
        selectedCard.GetComponent<SmallCardEquip>().repair_card();
    }

    public void initialize_tank_window()
    {
        tankDetailWindow.gameObject.SetActive(true);
        tankDetailWindow.initialize_window(UserData.mainDeckNum, selectedSlot);
    }

    /// <summary>
    /// From the deck view this leaves the army screen, and from the reserve list it returns to the
    /// deck view; other uiState values do nothing.
    /// </summary>
    public void back_button_handler()
    {
        Debug.Log("uiState is " + uiState);
        if(uiState == 0)
        {
            sceneSwapperAcc.switch_to_ov_screen();
        }
        else if (uiState == 3)
        {
            initialize_deck_view();
        }
    }

    /// <summary>
    /// Rebuilds whichever view deckWindow marks as live; the reserve list returns on the same page
    /// with cardSelected false.
    /// </summary>
    public void reinitialize_current_screen()
    {
        if (deckWindow)
        {
            initialize_deck_view();
        }
        else
        {
            initialize_list_view(false);
        }
    }

    /// <summary>
    /// Raises general 0 and every tank equipped to it by one level, each capped at
    /// GameData.MAXLEVEL. Each entry is copied out, changed and written back so the list holds the
    /// new value.
    /// </summary>
    public void raise_unit_level()
    {
        UserData.GeneralData general = UserData.generals[0];
        general.level++;
        if (general.level > GameData.MAXLEVEL)
        {
            general.level = GameData.MAXLEVEL;
        }
        int length = general.equippedSaveData.Count;
        for (int i = 0; i < length; i++)
        {
            UserData.TankSaveData tank = general.equippedSaveData[i];
            tank.level++;
            if (tank.level > GameData.MAXLEVEL)
            {
                tank.level = GameData.MAXLEVEL;
            }
            general.equippedSaveData[i] = tank;
        }
        UserData.generals[0] = general;
        initialize_deck_view();
    }

    /// <summary>
    /// Mirror of raise_unit_level: lowers the same values, with a floor of 1.
    /// </summary>
    public void decrease_unit_level()
    {
        UserData.GeneralData general = UserData.generals[0];
        general.level--;
        if (general.level < 1)
        {
            general.level = 1;
        }
        int length = general.equippedSaveData.Count;
        for (int i = 0; i < length; i++)
        {
            UserData.TankSaveData tank = general.equippedSaveData[i];
            tank.level--;
            if (tank.level < 1)
            {
                tank.level = 1;
            }
            general.equippedSaveData[i] = tank;
        }
        UserData.generals[0] = general;
        initialize_deck_view();
    }

    private void Start()
    {
        initialize_deck_view();
    }
}
