/*
 * On Start, registers the "DROPTABLE" channel, requests the DAILY_CALENDAR table and polls each
 * frame for the reply. On success it shows and fills the calendar window; on failure it logs the
 * reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GDLoginCalendarNetworkManager : MonoBehaviour {

    public GDLoginCalendarManager calendarDisplay;

    public TileController tileController;

    public IEnumerator initialize_window()
    {
        MainNetworkManager.networkManager.InitializeNetworkFeature("DROPTABLE");

        ServerRequestData req = new ServerRequestData("DROPTABLE", "TABLE_GET");
        req.SetData("tableID", "DAILY_CALENDAR");

        ServerResponseData retData = null;

        MainNetworkManager.networkManager.SendNetworkRequest(req);

        while (retData == null) {
            retData = MainNetworkManager.networkManager.GetRequestReturnValue("DROPTABLE");

            yield return null;
        }

        SimpleJSON.JSONNode jsonData = retData.GetJSONData();

        // Reads the success flag directly from the JSON, the same key GetResponseResult uses.
        if(jsonData["success"].AsBool) {
            calendarDisplay.gameObject.SetActive(true);
            calendarDisplay.Initialize(jsonData);
        }
        else {
            Debug.LogError("Failed!" + jsonData.ToString());
        }

        // Runs after both outcomes, so tile input is enabled even when the calendar fails to load.
        tileController.enabled = true;
    }

	// Use this for initialization
	void Start () {
        StartCoroutine(initialize_window());
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
