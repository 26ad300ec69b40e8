/*
 * Holds the turret parent objects for players 1 and 3 on a field.
 */
using UnityEngine;


public class CombatFieldData : MonoBehaviour {
    public GameObject p1PlayerTurrets;
    public GameObject p3PlayerTurrets;
}
