/*
 * Stores a text note and an ability index, with no logic.
 */
using UnityEngine;

public class AbilityPopupActivator : MonoBehaviour {

	public string whatThisDoes;
	public int abilityRef;

}
