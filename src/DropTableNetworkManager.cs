/*
 * Requests drop-table results on the "DROPTABLE" channel and hands successful replies to a
 * caller's callback. Update retries registration every frame until InitializeNetworkFeature
 * succeeds, which it does not while no server URL is set; only then is CurInstance assigned. Both
 * request methods build a request and share get_drop_info, which polls each frame for the reply
 * and either calls the callback or shows the raw reply in a popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DropTableNetworkManager : MonoBehaviour {

    private static DropTableNetworkManager curInstance;

    public delegate void DropTableResponseHandle(ServerResponseData response);

	public DropTableNetworkManager()
	{
	}

    public static DropTableNetworkManager CurInstance
    {
        get { return curInstance; }
    }

    public void HandleItemDropEvent(string reqRawData)
    {
        ServerRequestData req = new ServerRequestData("DROPTABLE", "NONE");
    }

    public void HandleItemDropEvent(string tableID, SimpleJSON.JSONNode reqRawData, DropTableResponseHandle ResponseCB)
    {
        ServerRequestData req = new ServerRequestData("DROPTABLE", "NONE");
        // Sends the caller's parameters as a nested JSON object with method "NONE", unlike
        // GetItemDrop, which uses "TABLE_GET".
        req.SetData("dropParameter", reqRawData);
        req.SetData("tableID", tableID);

        StartCoroutine(get_drop_info(req, ResponseCB));
    }

    public void GetItemDrop(string tableID, DropTableResponseHandle ResponseCB)
    {
        ServerRequestData req = new ServerRequestData("DROPTABLE", "TABLE_GET");
        req.SetData("tableID", tableID);

        StartCoroutine(get_drop_info(req, ResponseCB));
    }

    IEnumerator get_drop_info(ServerRequestData req, DropTableResponseHandle ResponseCB)
    {
        ServerResponseData response = null;

        MainNetworkManager.networkManager.SendNetworkRequest(req);

        while (response == null) {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("DROPTABLE");

            yield return null;
        }

        // The callback runs only on success; on failure the reply text is shown to the player
        // instead.
        if (response.GetResponseResult()) {
            Debug.Log(response);

            ResponseCB(response);
        }
        else {
            PopupManager.CurrentInstance.DisplayPopup(response.ToString());
        }
    }

    private void initialize_manager()
    {
        // Returns false while no server URL is set, leaving curInstance null so the next frame
        // tries again.
        if (MainNetworkManager.networkManager.InitializeNetworkFeature("DROPTABLE"))
        {
            curInstance = this;

            Debug.Log("Network manager initialized!");
        }
    }

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {

        if (curInstance == null) {
            initialize_manager();
        }

	}
}
