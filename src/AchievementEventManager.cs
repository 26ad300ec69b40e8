/*
 * Builds the achievement list UI from event data held in static fields. Start takes the event info
 * and tracker from AchievementEventNetworkManager. DisplayUI then creates one prefab per entry in
 * each bucket of clearConditionDictionary and fills in its text, icons, reward count and a
 * progress fraction looked up from the tracker by conditionID. Each frame, Update hides the
 * progress bars whose world y falls outside the two boundary transforms and shows them again once
 * they are back inside. SetEventData and initialize_dummy_info are other ways to fill the same
 * static fields.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class AchievementEventManager : MonoBehaviour 
{
    public AchievementDisplay achievementPrefab;
    public GameObject grid;

    /// <summary>
    /// Created in Start before DisplayUI fills it, and walked every frame by Update to do bounds
    /// checks on each bar.
    /// </summary>
    private List<AchievementDisplay> entryDisplayList;

    /// <summary>
    /// Shared by every instance and read through the static properties; Start overwrites them with
    /// AchievementEventNetworkManager's values, which replaces anything set earlier by
    /// SetEventData.
    /// </summary>
    private static GDEventInfo eventInfo;
    private static GDEventTracker eventTracker;
    public Transform topBoundary;
    public Transform botBoundary;

    public static GDEventInfo EventInfo
    {
        get{
            return eventInfo;
        }
    }
    public static GDEventTracker EventTracker
    {
        get{
            return eventTracker;
        }
    }
    public static void SetEventData(GDEventInfo infoIn, GDEventTracker eventTrackerIn)
    {
        eventInfo = infoIn;
        eventTracker = eventTrackerIn;
    }

    void initialize_dummy_info()
    {
        eventInfo = new GDEventInfo();
        eventInfo.FillTestData();
        eventTracker = eventInfo.CreatePlayerTracker();
        Debug.Log("Player info initialization complete!");
    }
    void DisplayUI()
    {
        foreach (KeyValuePair<string, GDEventBucket> entry in eventInfo.clearConditionDictionary)
        {
            for (int i = 0; i < entry.Value.eventEntries.Count; i++)
            {
                AchievementDisplay display = Instantiate(achievementPrefab);
                entryDisplayList.Add(display);
                display.transform.SetParent(grid.transform);
                display.transform.localScale = new Vector3(1, 1, 1); // instantiate with 1,1,1 is buggy, so it has to be manually set

                display.title.text = entry.Value.eventEntries[i].title;
                display.description.text = entry.Value.eventEntries[i].description;

                display.icon.sprite = IconDictionary.CurInstance.GetIcon(entry.Value.eventEntries[i].catImgID);
                display.rewardIcon.sprite = IconDictionary.CurInstance.GetIcon(entry.Value.eventEntries[i].rewardID);

                // A reward value of zero or less hides the count label; GDEventEntry sets 0 for
                // every reward type except UNIT, ITEM and RESOURCE.
                if (entry.Value.eventEntries[i].rewardValue > 0)
                {
                    display.rewardCount.text = entry.Value.eventEntries[i].rewardValue.ToString();
                }
                else
                    display.rewardCount.gameObject.SetActive(false);

                // Needs the tracker to hold a bucket with this conditionID, which the
                // GDEventTracker(GDEventInfo) constructor creates for every distinct ID; Find
                // returns null when none matches.
                GDEventTrackerBucket trackerBucket = eventTracker.progressEntries.Find(x => x.conditionID == entry.Value.eventEntries[i].conditionID);
                int required = entry.Value.eventEntries[i].incReq;
                int current = trackerBucket.curValue;
                // Fill ratio of the bar; for example current 2 and required 5 give 0.4, and
                // current 4 over required 3 gives about 1.33 while the label below reads
                // "Complete!".
                display.bar.testVal = (float)current/(float)required;

                if (current < required)
                {
                    display.playersProgress.text = current.ToString() + "/" + required.ToString();
                }
                else
                    display.playersProgress.text = "Complete!";


            }
        }
    }

    void Start ()
	{
		
        entryDisplayList = new List<AchievementDisplay>();

        eventInfo = AchievementEventNetworkManager.EventInfo;
        eventTracker = AchievementEventNetworkManager.EventTracker;

        DisplayUI();
    }

    void Update()
    {
        for (int i = 0; i < entryDisplayList.Count; i++)
        {
            checkOutOfBounds(entryDisplayList[i].bar.gameObject);
        }
    }

    /// <summary>
    /// Compares world-space y against the two boundary transforms; the activeInHierarchy check
    /// makes sure SetActive(true) is only called on a bar that is not already shown.
    /// </summary>
    void checkOutOfBounds(GameObject thing)
    {
        if (thing.transform.position.y > topBoundary.position.y ||
           thing.transform.position.y < botBoundary.position.y)
        {
            thing.SetActive(false);
        }
        else if (!thing.activeInHierarchy)
        {
            thing.SetActive(true);
        }
    }

}
