/*
 * Calls the server's LogInUser once at Start and logs the time it returns next to the local UTC
 * time. The first call uses a fixed name and logs the raw string. The second call uses the stored
 * user email and parses the reply as ISO 8601.
 */
using System.ServiceModel;
using System.Diagnostics;

using UnityEngine;

public class TimeTester : MonoBehaviour {

    /// <summary>
    /// Each read calls InitializeServerEP first, so inputURL is set up before it is returned.
    /// </summary>
    private static string liveBuildURL { get { WCFServerConnection.InitializeServerEP(); return WCFServerConnection.inputURL; } }

    /// <summary>
    /// Formats UTC to whole seconds with a literal T and no zone suffix, the same pattern used when
    /// logging the parsed server time.
    /// </summary>
    private string returnTime(){
        return System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");
    }

	void Start () {
        ArmorBlitzServerServicesClient client = new ArmorBlitzServerServicesClient(new BasicHttpBinding(), new EndpointAddress(liveBuildURL));
        string rawTime = client.LogInUser("Test", System.DateTime.UtcNow);
        UnityEngine.Debug.Log("Returned raw time string: " + rawTime);
        System.DateTime serverTime = CustomTimeManager.ParseISO8601Time(client.LogInUser(UserData.userEmail, System.DateTime.UtcNow));
        UnityEngine.Debug.Log("Parsed server time: " + serverTime.ToString("yyyy-MM-ddTHH:mm:ss"));

        UnityEngine.Debug.Log("Current local UTC time: " + returnTime());


    }

    // Update is called once per frame
    void Update () {
		
	}
}
