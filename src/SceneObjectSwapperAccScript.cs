/*
 * Forwards UI button presses to the matching UIScreenSwapper screen-change method. Most handlers
 * then log the new screen name through AnalyticsScript. Each switch_to method is a direct wrapper
 * with no checks of its own. loading_screen_switch toggles the swapper's loading screen object
 * directly. switch_to_research_scene does not log a screen.
 */
using UnityEngine;

public class SceneObjectSwapperAccScript : MonoBehaviour {

    public UIScreenSwapper uiScreenSwapper;

	public void switch_to_army_scene()
    {
        uiScreenSwapper.initialize_army_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Army Screen");
    }

    public void switch_to_rmtScene(string windowOpt)
    {
        // windowOpt is passed through unchanged for the swapper to interpret.
        uiScreenSwapper.initialize_rmt_scene_swap(windowOpt);
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("RMT Screen");
    }

    public void switch_to_ov_screen()
    {
        uiScreenSwapper.initialize_ov_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Overworld Screen");
    }

    public void switch_to_factory_const()
    {
        uiScreenSwapper.initialize_factconst_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Factory Screen");
    }

    public void switch_to_combat_scene()
    {
        uiScreenSwapper.initialize_combat_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Combat Screen");
    }

    public void switch_to_upgrade(int deckCtr, int cardCtr, int prev)
    {
        // The deck, card and previous-screen values are passed through unchanged.
        uiScreenSwapper.initialize_upgrade_scene_swap(deckCtr, cardCtr, prev);
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Upgrade Screen");
    }

    public void switch_to_collection()
    {
        uiScreenSwapper.initialize_collection_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Collection Screen");
    }

    public void switch_to_recycle()
    {
        uiScreenSwapper.initialize_recycle_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Recycle Screen");
    }

    /// <summary>
    /// Only shows or hides the loading screen; no analytics event is sent.
    /// </summary>
    public void loading_screen_switch(bool val)
    {
        uiScreenSwapper.loadingScreen.gameObject.SetActive(val);
    }

    public void switch_to_friend_scene()
    {
        uiScreenSwapper.initialize_friend_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Friend Screen");
    }

    public void switch_to_scouting_scene()
    {
        uiScreenSwapper.initialize_scouting_scene_swap();
        AnalyticsScript.CurrentInstance.GALogCurrentScreen("Scouting Screen");
    }

    public void switch_to_research_scene()
    {
        uiScreenSwapper.initialize_research_scene_swap();
    }
}
