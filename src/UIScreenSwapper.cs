using UnityEngine;
using System.Collections;

//Swaps the screen on display behind the transition doors:
//close the doors, take the current screen down, put the new one up, wait for it to load, open the doors.
//Every screen except the overworld is built fresh from its template on each visit (the screens set themselves up in Start).
public class UIScreenSwapper : MonoBehaviour {

	//Set by the screens when they are done setting up (ArmyEquipWindow, CollectionScreenInitialize, RecycleWindow, UpgradeScreen)
	public static bool loadingComplete;
	//Set by the TransitionDoors once they are closed
	public static bool doorOpenReady;

	public TransitionDoors transitionDoors;
	public LoadingScreen loadingScreen;

	//Screen roots. The overworld stays in the scene and is switched on and off; the others are templates.
	public GameObject overworldScreen;
	public GameObject armyScreen;
	public GameObject collectionScreen;
	public GameObject upgradeScreen;
	public GameObject recycleScreen;
	public GameObject factoryScreen;
	public GameObject rmtScreen;
	public GameObject friendScreen;
	public GameObject scoutingScreen;
	public GameObject researchScreen;
	public GameObject combatScreen;

	GameObject currentScreen;
	bool swapping;

	//Shows or hides the resource display (top left) on every ResourceDisplayController
	public static void ResourceCanvasSwitchModify(bool val){
		ResourceDisplayController.resourceDisplayControl = val;
		ResourceDisplayController[] controllers = FindObjectsOfType<ResourceDisplayController>();
		for(int i = 0; i < controllers.Length; i++){
			if(controllers[i].transform.childCount > 0){
				controllers[i].transform.GetChild(0).gameObject.SetActive(val);
			}
		}
	}

	public void initialize_ov_scene_swap(){
		start_swap(overworldScreen, true, null);
	}

	public void initialize_army_scene_swap(){
		start_swap(armyScreen, true, screen => screen.GetComponentInChildren<ArmyEquipWindow>() != null);
	}

	public void initialize_collection_scene_swap(){
		start_swap(collectionScreen, true, screen => screen.GetComponentInChildren<CollectionScreenInitialize>() != null);
	}

	public void initialize_recycle_scene_swap(){
		start_swap(recycleScreen, true, screen => screen.GetComponentInChildren<RecycleWindow>() != null);
	}

	public void initialize_upgrade_scene_swap(int deckCtr, int cardCtr, int prev){
		start_swap(upgradeScreen, true, screen => {
			UpgradeScreen upgrade = screen.GetComponentInChildren<UpgradeScreen>();
			if(upgrade == null){
				return false;
			}
			upgrade.initialize_cards(deckCtr, cardCtr, prev);
			return true;
		});
	}

	public void initialize_factconst_scene_swap(){
		start_swap(factoryScreen, true, screen => {
			ConstructionWindow factory = screen.GetComponentInChildren<ConstructionWindow>(true);
			if(factory != null){
				factory.initialize_window();
			}
			return false;
		});
	}

	public void initialize_rmt_scene_swap(string windowOpt){
		start_swap(rmtScreen, true, null);
	}

	public void initialize_friend_scene_swap(){
		start_swap(friendScreen, true, null);
	}

	public void initialize_scouting_scene_swap(){
		start_swap(scoutingScreen, true, null);
	}

	public void initialize_research_scene_swap(){
		start_swap(researchScreen, true, null);
	}

	public void initialize_combat_scene_swap(){
		start_swap(combatScreen, false, null);
	}

	//A swap cut short (this object switched off) must not block the next one
	void OnDisable(){
		swapping = false;
	}

	//screenLoader: starts the new screen's loading, true if the screen will set loadingComplete itself
	void start_swap(GameObject screen, bool showResources, System.Func<GameObject, bool> screenLoader){
		if(swapping){
			return;
		}
		swapping = true;
		StartCoroutine(swap_screen(screen, showResources, screenLoader));
	}

	IEnumerator swap_screen(GameObject screen, bool showResources, System.Func<GameObject, bool> screenLoader){
		//Close the doors
		doorOpenReady = false;
		if(transitionDoors != null){
			transitionDoors.close_doors();
			while(!doorOpenReady){
				yield return null;
			}
		}

		if(loadingScreen != null){
			loadingScreen.gameObject.SetActive(true);
		}

		//Take the current screen down and put the new one up
		loadingComplete = false;
		if(currentScreen != null){
			Destroy(currentScreen);
			currentScreen = null;
		}
		if(overworldScreen != null){
			overworldScreen.SetActive(screen == overworldScreen);
		}

		bool screenLoads = false;
		if(screen != null && screen != overworldScreen){
			currentScreen = Instantiate(screen);
			currentScreen.name = screen.name;
			currentScreen.transform.SetParent(screen.transform.parent, false);
			currentScreen.SetActive(true);
			if(screenLoader != null){
				try {
					screenLoads = screenLoader(currentScreen);
				} catch(System.Exception e) {
					Debug.LogError(e);
				}
			}
		}
		ResourceCanvasSwitchModify(showResources);

		//Wait for the screen to finish loading
		if(!screenLoads){
			loadingComplete = true;
		}
		while(!loadingComplete){
			yield return null;
		}

		if(loadingScreen != null){
			loadingScreen.gameObject.SetActive(false);
		}

		//Open the doors
		if(transitionDoors != null){
			transitionDoors.open_doors();
			while(transitionDoors.closed){
				yield return null;
			}
		}
		swapping = false;
	}
}
