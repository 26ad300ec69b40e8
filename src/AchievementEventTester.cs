/*
 * Exercises the event service directly in the editor with a WCF client of its own, without the
 * threaded channels of MainNetworkManager. On Start it fetches event data for the fixed user
 * "EDITOR_TEST" into its own static fields and then sends twenty progress updates, logging each
 * raw reply. Each call blocks until the server answers.
 */
using UnityEngine;

public class AchievementEventTester : MonoBehaviour {

    private ArmorBlitzServerServicesClient serviceClient;

    /// <summary>
    /// Re-initializes the server endpoint on every read before returning the URL.
    /// </summary>
    private string serverIPAddress { get { WCFServerConnection.InitializeServerEP(); return WCFServerConnection.inputURL; } }

    private static GDEventInfo eventInfo;
    private static GDEventTracker eventTracker;

    public static GDEventInfo EventInfo
    {
        get { return eventInfo; }
    }

    public static GDEventTracker EventTracker
    {
        get { return eventTracker; }
    }

    void test_data_fetching() {
        ServerRequestData request = new ServerRequestData("EVENT","eventInfoForUser");
        request.SetData("userID", "EDITOR_TEST");

        // Synchronous call; the frame waits for the server reply.
        string ret = serviceClient.SendServerRequest(request.ToString());
        Debug.Log("Server return value: " + ret);

        ServerResponseData response = new ServerResponseData(ret);

        if (response.GetResponseResult()) {
            Debug.Log(response.GetJSONData()["resultMsg"]["events"][0]["eventInfo"].ToString());

            eventInfo = new GDEventInfo(response.GetJSONData()["resultMsg"]["events"][0]["eventInfo"].ToString());
            eventTracker = new GDEventTracker(response.GetJSONData()["resultMsg"]["events"][0]["userInfo"].ToString());

            Debug.Log("Data fetch test success!");
        }
    }

    void test_data_update() {
        // Twenty requests of 250 each add 5000 in total to the SCORE_REQUIREMENT condition.
        for (int ctr = 0; ctr < 20; ctr++) {
            ServerRequestData request = new ServerRequestData("EVENT", "logEventProgress");

            SimpleJSON.JSONNode updateParam = new SimpleJSON.JSONClass();
            updateParam["conditionID"] = "SCORE_REQUIREMENT";
            updateParam["increValue"] = (250).ToString();

            // Set by hand because this path does not go through SendNetworkRequest, which would
            // otherwise add the user ID.
            request.SetData("userID", "EDITOR_TEST");
            request.SetData("updateRequest", updateParam);

            string ret = serviceClient.SendServerRequest(request.ToString());
            Debug.Log(ret);
        }
    }

	// Use this for initialization
	void Start () {
        // The client must exist before the two tests run, and fetching runs before updating.
        serviceClient = new ArmorBlitzServerServicesClient(new System.ServiceModel.BasicHttpBinding(), new System.ServiceModel.EndpointAddress(serverIPAddress));

        test_data_fetching();
        test_data_update();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
