/*
 * Ends a battle: it cleans up combatScript, which CombatInitializer assigns, resets Time.timeScale
 * to 1, then calls switch_to_ov_screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ExitCombatFunction : MonoBehaviour {

    public EventSystem eventSystem;
    public GameObject loadingScreen;
    public SceneObjectSwapperAccScript sceneSwapper;

    public CombatBaseScript combatScript;

    public void exit_battle(){
        combatScript.clean_up_combat();

        Time.timeScale = 1;
        sceneSwapper.switch_to_ov_screen();
    }

	
}
