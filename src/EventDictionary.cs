/*
 * Maps event IDs to per-language text assets gathered from chapter lists set in the inspector. The
 * lookup table is built lazily by whichever of Start or the public methods runs first, so queries
 * also work before Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDictionary : MonoBehaviour
{
    [Serializable]
    public struct EventData
    {
        public string eventID;
        public TextAsset engEventFile;
        public TextAsset korEventFile;
        /// <summary>
        /// The Chinese and Japanese fields are stored but not read by this class.
        /// </summary>
        public TextAsset chiEventFile;
        public TextAsset japEventFile;
    }

    [Serializable]
    public struct ChapterEventData
    {
        public List<EventData> overworldEvents;
        public List<EventData> combatEvents;
    }
    public List<ChapterEventData> eventList;
    private Dictionary<string, EventData> eventDictionary;

    void initialize_dictionary()
    {
        eventDictionary = new Dictionary<string, EventData>();
        for (int i = 0; i < eventList.Count; i++)
        {
            //Load overworld events first
            for (int j = 0; j < eventList[i].overworldEvents.Count; j++)
            {
                // Dictionary.Add throws on a repeated ID, so IDs must be unique across all
                // chapters and both lists.
                eventDictionary.Add(eventList[i].overworldEvents[j].eventID, eventList[i].overworldEvents[j]);
            }

            for (int j = 0; j < eventList[i].combatEvents.Count; j++)
            {
                eventDictionary.Add(eventList[i].combatEvents[j].eventID, eventList[i].combatEvents[j]);
            }
        }
    }

    void Start()
    {
        if (eventDictionary == null) initialize_dictionary();
    }

    public TextAsset get_event_data(string eventID)
    {
        if (eventDictionary == null) initialize_dictionary();

        // Only English and Korean are chosen; any other language falls back to the English file.
        if (UserData.curLanguage == UserData.LanguageSupported.ENG)
        {
            // An unknown ID throws KeyNotFoundException, so callers can test with
            // check_event_exists first.
            return eventDictionary[eventID].engEventFile;
        }else if (UserData.curLanguage == UserData.LanguageSupported.KOR)
        {
            Debug.Log("Retrieved KOR resource file!");
            return eventDictionary[eventID].korEventFile;
        }
        return eventDictionary[eventID].engEventFile;
    }

    public bool check_event_exists(string eventID)
    {
        if (eventDictionary == null) initialize_dictionary();

        return eventDictionary.ContainsKey(eventID);
    }

}
