/*
 * Polls every frame until UserData.gameStartSignal is set, then activates the overworld object and
 * disables itself so the polling stops.
 */
using UnityEngine;

public class OverworldStarter : MonoBehaviour {
    public GameObject overworldObj;

    void Update(){
        if(UserData.gameStartSignal == true){
            overworldObj.SetActive(true);
            this.enabled = false;
        }
    }
}
