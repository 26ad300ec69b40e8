/*
 * Holds inspector-assigned canvas references for the battle UI: a status, portrait and info bundle
 * for players 1 and 3, two ability slots and a card spawn point.
 */
using UnityEngine;
using UnityEngine.UI;


public class CanvasBattleLibrary : MonoBehaviour {

    [System.Serializable]
    public struct PlayerInfoData
    {
        public GeneralStatusWindow generalStatus;
        public Image generalImage;
        public PlayerInfoDisplay playerInfo;
    };

    // general variables
    public PlayerInfoData p1Info;
    public GeneralAbilityUse abilitySlot0;
    public GeneralAbilityUse abilitySlot1;

    // card drag n drop variables
    public GameObject cardSpawnPos;

    public PlayerInfoData p3Info;

}
