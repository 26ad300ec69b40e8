using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Journal popup for one scouting slot: name, durability, resources and item slots found so far, a
/// rolling event log, and a display model of the tank.
/// </summary>
public class ScoutingJournal : MonoBehaviour
{
    public TextMeshProUGUI  nameText;
    public TextMeshProUGUI  durabilityText;
    public GameObject[]     itemSlots;
    public TextMeshProUGUI  oilAmt;
    public TextMeshProUGUI  metalAmt;
    public TextMeshProUGUI  currencyAmt;
    public TextMeshProUGUI  coreAmt;
    public GameObject       journalParent;
    public GameObject       journalEntryPrefab;
    public GameObject       modelParent;
    public ScrollRect       scrollRect;

    private ScoutingUnitHandler scoutingSlotRef;
    private int                 scoutSlotNum;
    private int                 currentMinutes;
    private int                 nextItemSlot;
    private List<GameObject>    journalEntries = new List<GameObject>();

    public void initialize_journal(ScoutingUnitHandler source)
    {
        scoutingSlotRef = source;

        //Clear any models and messages on the journal
        foreach (Transform child in modelParent.transform)
            Destroy(child.gameObject);

        // Destroy is deferred until the end of the frame. The list is cleared here so the 20-entry
        // cap counts only entries added from now on.
        foreach (Transform child in journalParent.transform)
            Destroy(child.gameObject);

        journalEntries.Clear();

        //Reset the item slot counter
        nextItemSlot = 0;

        //Start initializing necessary data on the screen
        scoutSlotNum = source.scoutSlot;
        nameText.text = source.normalName + "'s Journal";
        durabilityText.text = source.durability.text;

        //Activate the propper item slots
        activate_item_slots(source.tankType);

        //Do up all the items found from hunting so far
        oilAmt.text = source.totalOilFound.ToString();
        metalAmt.text = source.totalMetalFound.ToString();
        currencyAmt.text = source.totalCurrencyFound.ToString();
        coreAmt.text = source.totalCoresFound.ToString();

        //Get the relevant type of timer for the journal
        if (scoutingSlotRef.get_state() == (int)GameData.ScoutingState.DIED)
        {
            // A dead unit's timer stops at its time of death. Every other state uses minutes since
            // deploy.
            currentMinutes = scoutingSlotRef.minutesToDeath;
        }
        else if (scoutingSlotRef.get_state() == (int)GameData.ScoutingState.INJURED ||
            scoutingSlotRef.get_state() == (int)GameData.ScoutingState.RETURNING)
        {
            currentMinutes = scoutingSlotRef.minutesSinceDeploy;
        }
        else
        {
            currentMinutes = scoutingSlotRef.minutesSinceDeploy;
        }
        
        // Past events come from displayList whatever the state chosen above.
        display_recent_events(source.minutesSinceDeploy);

        //Setup the scroll rectangle
        scrollRect.velocity = new Vector2(0, 6000);

        //Set up the tank model
        UnitData tankData = UnitDictionary.unitDictionaryRef.get_unit_data(source.tankID);
        // The model always uses skin 0.
        GameObject tankModel = Instantiate(tankData.get_unit_skin(0));
        tankModel.transform.SetParent(modelParent.transform, false);
        tankModel.transform.position = modelParent.transform.position;
        tankModel.transform.rotation = new Quaternion(0, 0, 0, 0);

        //Taken from Hangar Behavior
        tankModel.GetComponent<CharacterBaseBehavior>().enabled = false;
        tankModel.GetComponent<DamageCalculator>().enabled = false;
        if (source.get_state() == (int)GameData.ScoutingState.INJURED ||
            source.get_state() == (int)GameData.ScoutingState.DIED)
        {
            // Injured or dead units idle. Others play the move loop scaled by their move speed
            // modifier.
            tankModel.GetComponent<CharacterAnimator>().play_animation_clip("idle",
            WrapMode.Loop, 0.1f);
        }
        else
        {
            tankModel.GetComponent<CharacterAnimator>().change_move_speed(tankData.myData.moveAnimationSpeedMod);
            tankModel.GetComponent<CharacterAnimator>().play_animation_clip("moveloop",
            WrapMode.Loop, 0.1f);
        }
    }

    /// <summary>
    /// Slot counts: type 2 gets 4, type 1 gets 3, all others get 2, the same limits
    /// check_open_itemslots applies. itemSlots needs 4 entries, and nextItemSlot must be reset
    /// before this runs.
    /// </summary>
    private void activate_item_slots(int tankType)
    {
        //Every type gets the first 2 item slots
        itemSlots[0].SetActive(true);
        itemSlots[1].SetActive(true);

        //Artillery and Scout types get 3 item slots
        if (tankType == 1 || tankType == 2)
            itemSlots[2].SetActive(true);
        else
            itemSlots[2].SetActive(false);

        //Only Scout Type get 4 item slots!
        if (tankType == 2)
            itemSlots[3].SetActive(true);
        else
            itemSlots[3].SetActive(false);

        //Icons are stored in the itemslots, so continue until you clear the item amount
        while (nextItemSlot < scoutingSlotRef.totalItemsFound)
        {
            // Child 0 of each slot is its item icon. One icon is shown per item found, in order.
            itemSlots[nextItemSlot++].transform.GetChild(0).gameObject.SetActive(true);
        }

        //Deactivate the rest of the item slots
        for(int i = nextItemSlot; i < 4; i++)
        {
            itemSlots[i].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private string get_clock_at(int minuteCount)
    {
        //Returns the time it'll be at X minutes in the future.
        TimeSpan minutesToAdd = TimeSpan.FromMinutes(minuteCount);
        // The deploy date of the slot is shifted by the given minutes and shown as a local short
        // time.
        return (CustomTimer.convert_to_system_struct(UserData.scoutingList[scoutSlotNum].dateDeployed) + minutesToAdd).ToLocalTime().ToShortTimeString();
    }

    /// <summary>
    /// Returns false once the bag for this tank type is full.
    /// </summary>
    private bool check_open_itemslots()
    {
        //Scout type gets 4 inventory slots
        if (scoutingSlotRef.tankType == 2 && scoutingSlotRef.totalItemsFound >= 4)
            return false;
        //Artillery gets 3 inventory slots
        else if (scoutingSlotRef.tankType == 1 && scoutingSlotRef.totalItemsFound >= 3)
            return false;
        //All other tank types get 2 inventory slots
        else if(scoutingSlotRef.tankType != 2 && scoutingSlotRef.tankType != 1 &&
            scoutingSlotRef.totalItemsFound >= 2)
            return false;

        return true;
    }

    private void check_journals()
    {
        //Remove oldest journal
        if(journalEntries.Count >= 20)
        {
            // The oldest entry goes before a new one is added, so at most 20 entries exist.
            Destroy(journalEntries[0]);
            journalEntries.RemoveAt(0);
        }
    }

    public void add_to_journal(ScoutingUnitHandler.JournalEntry newEvent)
    {
        check_journals();

        // Each entry reads "dd:hh:mm - text" followed by a colored suffix for its event type.
        GameObject newEntry = Instantiate(journalEntryPrefab);

        //Add timestamp
        newEntry.GetComponent<TextMeshProUGUI>().text = "<color=#FBB03B>" + string.Format("{0:dd\\:hh\\:mm}", newEvent.timeStamp) + "</color> - " + newEvent.content.text;

        //Add whatever type of event it was.

        if (newEvent.content.eventType == (int)GameData.ScoutingEventType.OIL)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=#b37700> +" + newEvent.content.amount + " Oil</color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.METAL)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=#3366ff> +" + newEvent.content.amount + " Metal</color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.CURRENCY)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=#ffdb4d> +" + newEvent.content.amount + " Currency</color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.CORE)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=#ff471a> +" + newEvent.content.amount + " Core</color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.ITEM)
        {
            //Check if there was an open itemslot when it was found (a full bag takes none).  If not, then don't show the text.

            if (newEvent.content.amount == 0)
            {
                // An item event with amount 0 means the item was found with a full bag.
                newEntry.GetComponent<TextMeshProUGUI>().text += " Unfortunately, I have no more room in my bag.";
            }
            else
            {
                newEntry.GetComponent<TextMeshProUGUI>().text += "<color=green> +" + newEvent.content.amount + " item</color>";
            }
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.HURT)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=red> -" + newEvent.content.amount + " DUR </color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.PERMAHURT)
        {
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=red> INJURED </color>";
        }
        else if (newEvent.content.eventType == (int)GameData.ScoutingEventType.DEADLY)
        {
            // For deadly events amount is a percentage of totalDur. For example, totalDur 200 and
            // amount 15 shows -30, with fractions truncated.
            newEntry.GetComponent<TextMeshProUGUI>().text += "<color=red> -" + ((int)((scoutingSlotRef.totalDur * newEvent.content.amount) / 100f)) + " DUR </color>";
        }

        // SetParent keeps world scale here, so local scale is reset to 1 afterwards.
        newEntry.transform.SetParent(journalParent.transform);
        newEntry.transform.localScale = new Vector3(1, 1, 1);
        journalEntries.Add(newEntry);
    }

    public void display_new_event(ScoutingUnitHandler.JournalEntry newEvent)
    {
        // Events with empty text are skipped, as are all events before a slot has been bound.
        if (newEvent.content.text != string.Empty && scoutingSlotRef != null)
        {
            add_to_journal(newEvent);
        }
    }

    private void display_recent_events(int currentMinuteTimer)
    {
        //Find the point where we went off of bonus time and plus 1 more
        int startTimer = currentMinuteTimer - 120;

        //Go through each of the events
        foreach (ScoutingUnitHandler.JournalEntry entry in scoutingSlotRef.displayList)
        {
            //Display the event on the journal
            display_new_event(entry);
            startTimer++;
        }
    }
}
