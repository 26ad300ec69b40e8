/*
 * Starts a server connection in Start with the inspector's address and port, then each frame
 * writes RequestServerAcc's static connection flags to a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectToServer : MonoBehaviour {

    public string ipAddress;
    public int port;

    public Text connectionStatusDisplay;

	// Use this for initialization
	void Start () {
        RequestServerAcc.establish_connection(ipAddress, port);
	}
	
	// Update is called once per frame
	void Update () {
	    // A false connectionStarted shows "Connection aborted!"; otherwise the completion and
	    // success flags choose between the attempting, success and failure messages, and the
	    // failure message adds the stored exception text.
	    if (RequestServerAcc.connectionStarted)
	    {
	        if (RequestServerAcc.connectionAttempedComplete)
	        {
                if (RequestServerAcc.connectionSuccess)
                {
                    connectionStatusDisplay.text = "Connection Success";
                }
                else
                {
                    connectionStatusDisplay.text = "Connection Failed! " + RequestServerAcc.exceptionMessage;
                }
	        }
	        else
	        {
                connectionStatusDisplay.text = "Attempting connection";
	        }
	    }
	    else
	    {
	        connectionStatusDisplay.text = "Connection aborted!";
	    }
	}
}
