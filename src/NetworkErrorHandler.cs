/*
 * Shows an error panel once any code calls the static SetNetworkErr. Update then disables this
 * component to stop polling, and reattempt_connection clears the flag, asks WCFServerConnection to
 * reconnect and turns polling back on.
 */
using UnityEngine;
using UnityEngine.UI;
using Security;

public class NetworkErrorHandler : MonoBehaviour {
	private static bool networkErr=false;
	public GameObject networkErrDisplay;

    public static void SetNetworkErr()
	{
        Debug.Log("Network error");
        networkErr = true;
	}

	void Update()
	{
        if (networkErr)
		{
			enabled=false;
			networkErrDisplay.SetActive(true);
		}
	}

    public void reattempt_connection()
    {
        networkErr = false;
        WCFServerConnection.AttemptReconnection();
        enabled = true;
    }
}
