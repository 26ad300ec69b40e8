/*
 * Holds a list of IEventSystem implementations and passes an event info string to each one's
 * UpdateEventManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class GDEventNetworkManager : MonoBehaviour {

    private static GDEventNetworkManager curInstance;
    private bool initialized = false;

    /// <summary>
    /// The systems receive updates in list order.
    /// </summary>
    private List<ABEventSystem.IEventSystem> eventSystems;

    public static GDEventNetworkManager CurInstance
    {
        get { return curInstance; }
    }

    /// <summary>
    /// Exposes the flag read-only; nothing shown here sets it to true.
    /// </summary>
    public bool Initialized
    {
        get { return initialized; }
    }

    void initialize_event_systems()
    {
        List<ABEventSystem.IEventSystem> systems = new List<ABEventSystem.IEventSystem>();
    }

    void retrieve_current_event_data()
    {
        for (int ctr = 0; ctr < eventSystems.Count; ctr++) {

        }
    }

    void send_event_informations(string eventInfo)
    {
        string response = string.Empty;

        SimpleJSON.JSONNode returnEventInfo = SimpleJSON.JSON.Parse(response);

        for (int ctr = 0; ctr < eventSystems.Count; ctr++) {
            // The same unparsed string goes to every system.
            eventSystems[ctr].UpdateEventManager(eventInfo);
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
