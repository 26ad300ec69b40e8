using UnityEngine;
using System.Collections.Generic;

using System.Threading;
using System;

public class MainNetworkManager : MonoBehaviour {

    //A network request processing manager class.
    //Main network manager will initialize network system and network handler as needed.
    //Network handler will handle network request from externa system, and store the request results into dictionary which could be used anytime.

    public static MainNetworkManager networkManager;

    //Dictionary could be accessed by multiple threads, so dictionary access should never be conflicting.
    static object dictionaryWriteLock = new object();

    /// <summary>
    /// Holds at most one unread reply per channel ID. GetRequestReturnValue removes a reply when it
    /// is read.
    /// </summary>
    private static Dictionary<string, ServerResponseData> retValueDictionary;

    //List of network handler for making requests to the server.
    //This process allows mutliple concurrent requests with different thread.
    List<NetworkHandler> networkHandleList;

    /// <summary>
    /// Overwrites any unread reply stored under the same id.
    /// </summary>
    public static void AddValueToDictionary(string id, string content)
    {
        lock (dictionaryWriteLock)
        {
            retValueDictionary[id] = new ServerResponseData(content);
        }
    }

    /// <summary>
    /// Returns null until a reply is stored, then hands it out once. Removing the entry also
    /// releases the handler thread that is waiting on that key.
    /// </summary>
    public ServerResponseData GetRequestReturnValue(string reqID)
    {
        if (retValueDictionary.ContainsKey(reqID))
        {
            lock (dictionaryWriteLock)
            {
                ServerResponseData ret = retValueDictionary[reqID];
                retValueDictionary.Remove(reqID);

                return ret;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false when no server URL is set. Otherwise returns true whether the channel was just
    /// added or already existed.
    /// </summary>
    public bool InitializeNetworkFeature(string networkID)
    {
        //Initialize network feature. Add a new network channel, and initialize new network handler that handles CDC functionalities
        //This function is mainly for making WCF requests, with transactions that require logging response after completion, which is managed by args.
        bool retVal = true;

        if (string.IsNullOrEmpty(WCFServerConnection.inputURL))
        {
            //Internet connection is not established. Don't make request.
            return false;
        }

        try
        {
            // One handler, and so one background thread, per channel ID.
            if (!CheckNetworkHandlerExists(networkID))
            {
                Debug.Log("NetworkID: " + networkID + " initialized");
                networkHandleList.Add(new NetworkHandler(networkID));
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            retVal = false;
        }

        return retVal;
    }

    public void RemoveNetworkHandler(string networkID)
    {
        // The channel must be registered. An unknown ID gives -1, and RemoveAt(-1) throws
        // ArgumentOutOfRangeException.
        networkHandleList.RemoveAt(networkHandleList.FindIndex(x => x.networkID == networkID));
    }

    /// <summary>
    /// Adds the given handlers without the duplicate-ID check that the string overload makes.
    /// </summary>
    public bool InitializeNetworkFeature(NetworkHandler[] customHandler)
    {
        if (string.IsNullOrEmpty(WCFServerConnection.inputURL))
        {
            //Internet connection is not established. Don't make request.
            return false;
        }

        bool retVal = true;
        for (int ctr = 0; ctr < customHandler.Length; ctr++)
        {
            networkHandleList.Add(customHandler[ctr]);
        }

        return retVal;
    }

    public bool CheckNetworkHandlerExists(string handlerID)
    {
        return (networkHandleList.FindIndex(x => x.networkID == handlerID) >= 0);
    }

    public void SendNetworkRequest(ServerRequestData request)
    {
        // The channel must be registered first. An unknown ID gives -1, and the list indexer
        // throws.
        int handlerIndex = networkHandleList.FindIndex(x => x.networkID == request.GetRequestID());

        // Overwrites any userID the caller set with the logged-in email.
        request.SetData("userID", UserData.userEmail);

        networkHandleList[handlerIndex].AddNetworkRequest(request);
    }

    public bool CheckActiveRequest()
    {
        for (int ctr = 0; ctr < networkHandleList.Count; ctr++)
        {
            if (networkHandleList[ctr].RequestActive())
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckActiveRequest(string requestID)
    {
        int networkHndlIndex = networkHandleList.FindIndex(x => x.networkID == requestID);

        if (networkHndlIndex >= 0)
        {
            return networkHandleList[networkHndlIndex].RequestActive();
        }

        return false;
    }

	// Use this for initialization
	void Start () {
        // networkManager is set last, after the dictionary and the list exist. Other components
        // wait for it to be non-null before they register channels.
        WCFServerConnection.InitializeServerEP();

        retValueDictionary = new Dictionary<string, ServerResponseData>();

        networkHandleList = new List<NetworkHandler>();

        networkManager = this;
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// One worker thread per channel, sending queued requests oldest first.
    /// </summary>
    public class NetworkHandler
    {
        ArmorBlitzServerServicesClient serverEP;

        /// <summary>
        /// The URL is captured when the handler is created.
        /// </summary>
        string serverURL = WCFServerConnection.inputURL;

        public string networkID;

        Thread requestHandleThread;
        List<ServerRequestData> currentNetworkRequest;

        public NetworkHandler(string networkIDInput)
        {
            networkID = networkIDInput;

            currentNetworkRequest = new List<ServerRequestData>();
            requestHandleThread = new Thread(HandleNetworkRequest);
            // A background thread, so it does not keep the process alive at exit.
            requestHandleThread.IsBackground = true;

            // The queue is empty when the thread starts, so the thread does not use serverEP
            // before it is assigned below.
            requestHandleThread.Start();

            serverEP = new ArmorBlitzServerServicesClient(new System.ServiceModel.BasicHttpBinding(), new System.ServiceModel.EndpointAddress(serverURL));
        }

        ~NetworkHandler()
        {
            while (requestHandleThread.IsAlive) { }
        }

        public virtual void AddNetworkRequest(ServerRequestData inputRequest)
        {
            currentNetworkRequest.Add(inputRequest);
        }

        public virtual void HandleNetworkRequest()
        {
            //No end conditions, since network system is closed only on Unity termination.
            while (true)
            {
                if (currentNetworkRequest.Count > 0)
                {
                    try
                    {
                        // The request stays at the head of the queue while it is being sent, so
                        // RequestActive reports true during the call.
                        ServerRequestData curRequest = currentNetworkRequest[0];

                        string response = serverEP.SendServerRequest(curRequest.ToString());

                        lock (MainNetworkManager.dictionaryWriteLock)
                        {
                            // Stored under the request's requestID, which is the channel ID.
                            MainNetworkManager.retValueDictionary[curRequest.GetRequestID()] = new ServerResponseData(response);                            
                        }

                        currentNetworkRequest.RemoveAt(0);

                        // Blocks this channel until the main thread takes the reply, so a later
                        // reply cannot overwrite an unread one.
                        while (MainNetworkManager.retValueDictionary.ContainsKey(curRequest.GetRequestID())) { }
                    }
                    catch (System.Exception e)
                    {
                        //Error on this network transaction. Remove the problematic transaction from the queue.
                        currentNetworkRequest.RemoveAt(0);
                        // A failed request stores no reply, so a coroutine polling for it keeps
                        // waiting.
                        Debug.LogError(e);
                    }
                }

                // Each pass handles at most one request and then sleeps 500 ms, so one channel
                // sends at most about two requests per second.
                Thread.Sleep(500);
            }
        }

        public bool RequestActive()
        {
            return (currentNetworkRequest.Count > 0);
        }
    }
}
