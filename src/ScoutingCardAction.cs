using UnityEngine;

//Added to the small cards of the scouting tank selection (ScoutingTankSelection.CardInitCB, button type 2):
//pressing a card puts that reserve tank into the scouting slot being filled, ready to be deployed.
public class ScoutingCardAction : MonoBehaviour
{
    [HideInInspector]
    public ScoutingTankSelection scoutTankSelectionRef;

    public void run_button_action()
    {
        ScoutingUnitHandler scoutSlot = scoutTankSelectionRef.scoutingUnitHandlerRef;
        int cardCtr = GetComponent<SmallCardDisplay>().cardCtr;

        //The slot remembers which reserve tank it holds; deploy_card removes that one from the reserve
        scoutSlot.cardCtr = cardCtr;
        scoutSlot.update_state((int)GameData.ScoutingState.CONFIRMED);
        scoutSlot.initialize_unit_card(scoutSlot.scoutingSystemRef, scoutSlot.scoutSlot, UserData.tankList[cardCtr]);
    }
}
