/*
 * A MonoBehaviour that exposes one window initializer, which takes a tank's unit data and its save
 * record.
 */
using UnityEngine;
using TMPro;

public class ConstructionCardObtained : MonoBehaviour
{

    public void initialize_card_obtained_window(UnitData tankData, UserData.TankSaveData tankSaveData)
    {
    }
}
