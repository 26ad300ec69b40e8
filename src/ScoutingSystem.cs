using UnityEngine;

/// <summary>
/// Builds one unit card per scouting slot when the screen starts.
/// </summary>
[RequireComponent(typeof(UIScreenSwapper))]
public class ScoutingSystem : MonoBehaviour {

    public ScoutingEventHandler scoutingEvents;
    public ScoutingJournal      scoutingJournal;
    public ScoutingTankSelection    tankSelect;
    public ScoutingGetRewards   scoutingRewards;
    public GameObject           scoutingDescription;
    public GameObject           scoutPrefab;
    public GameObject           scoutPrefabParent;

    public static int SCOUT_CURRENTSLOT;

    public CombatDrop table;

    private void Start()
    {
        // The current slot index is static, so it is reset each time this screen starts.
        SCOUT_CURRENTSLOT = 0;
        initialize_screen();
    }

    private void initialize_screen()
    {
        //Always have 1 slot that is free!
        if(UserData.scoutingList[0].state == (int)GameData.ScoutingState.NONE)
        {
            // Slot 0 is always usable, even if it has never been unlocked.
            UserData.scoutingList[0].state = (int)GameData.ScoutingState.AVAILABLE;
        }
       

        //Go through and instantiate all the cards
        for (int i = 0; i < GameData.MAX_SCOUTING_SLOT; i++)
        {

            //If a slot was confirmed but never deployed, make it available.
            if (UserData.scoutingList[i].state == (int)GameData.ScoutingState.CONFIRMED)
            {
                // A confirmed slot that never deployed goes back to available when the screen
                // loads.
                UserData.scoutingList[i].state = (int)GameData.ScoutingState.AVAILABLE;
            }

            // scoutingList needs at least MAX_SCOUTING_SLOT entries, because every index up to it
            // is read.
            GameObject newCard = Instantiate(scoutPrefab);

            //Set the parent of the new card object and a few other nice details
            newCard.transform.SetParent(scoutPrefabParent.transform);
            // Scale is reset because SetParent keeps the world scale.
            newCard.transform.localScale = new Vector3(1, 1, 1);

            //Initialize the object onto the screen according to our data
            newCard.GetComponent<ScoutingUnitHandler>().initialize_unit_card(this, i, UserData.scoutingList[i].tankData);
        }
        
    }
}
