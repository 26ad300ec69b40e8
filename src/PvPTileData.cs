/*
 * Keeps references to a briefing screen and the current combat data.
 */
using UnityEngine;

public class PvPTileData : MonoBehaviour {

	public BriefingScreen briefingScreen;

	public CombatData curCombatData;

	public void initialize_pvp_mode() {

	}

}
