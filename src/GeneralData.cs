using System.Collections.Generic;
using UnityEngine;

//Data of one general (lieutenant), sits on a general data object listed in GeneralDictionary.
//The object's name is the general's ID (UserData.GeneralData.generalID, DeckData.modifiedDeckData.genName).
public class GeneralData : MonoBehaviour
{
    public string generalName; //display name
    public Sprite GeneralSprite; //portrait (overworld, combat HUD, result screen)
    public Sprite GeneralFullBodySprite; //character selection, combat start animation

    public GameObject generalObject; //combat prefab with BaseGeneral, spawned at the player's general spawn point

    public List<AimActivationAbility> abilityList; //abilities this general can equip (UserData.GeneralData.equippedAbilityRef indexes it)
}
