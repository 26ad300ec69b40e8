/*
 * Each time the object is enabled, it spawns one loading-screen prefab picked at random as its
 * child and replaces any earlier one. Disabling the object destroys the spawned one.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class LoadingScreen : MonoBehaviour {
    
    public GameObject[] loadingScreenData;
    public GameObject loadingProgress;
    public GameObject blackBanner;
    public Image mainBGLoadingScreen;
    public Image tipIcon;
    public TextMeshProUGUI tipTitle;
    public TextMeshProUGUI tipSentence;

    public GameObject curLoadingWindow;

    int screenIndex;

    public void initialize_loading_screen() {
        if(curLoadingWindow != null) {
            Destroy(curLoadingWindow);
		}
        
        // The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can be
        // picked. The array needs at least one entry.
        screenIndex = Random.Range(0, loadingScreenData.Length);
        Debug.Log("Loading screen to initialize: " + loadingScreenData[screenIndex].name);
        curLoadingWindow = Instantiate(loadingScreenData[screenIndex]);
        curLoadingWindow.transform.SetParent(gameObject.transform);
	}

    void OnEnable() {
        initialize_loading_screen();
	}

    private void OnDisable() {
        if(curLoadingWindow != null) {
            Destroy(curLoadingWindow);
        }
	}
}
