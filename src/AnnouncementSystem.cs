/*
 * Shows a once-a-day announcement window built from the static jsonFile, which must be filled
 * before Start runs. Start compares a day stamp saved under persistentDataPath with today. Unless
 * they match, it runs parse_announcement_json. That coroutine downloads each entry's image, adds
 * an AnnouncementEntry to grid for each successful download, and then opens the window while
 * disabling map movement. Closing the window re-enables the map. If the checkbox was ticked, it
 * also saves today's stamp, so the window is skipped until the UTC day changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

using SimpleJSON;

public class AnnouncementSystem : MonoBehaviour
{
    public bool windowClosed;
    public GameObject grid;
    public GameObject announcementEntry;

	public PopupHandler announcementsWindow;

    public static JSONNode jsonFile;
    private string cloudfrontURL = "http://announcements.example/";

    public bool doNotShowAgain;

    public MapMovementControl mapControl;


    private string fileName;


    // Use this for initialization
    void Start()
    {
        fileName = Application.persistentDataPath + "/AnnouncementShow.txt";
        if (CheckShowStatus())
        {
            ServerStatus status = new ServerStatus();
            StartCoroutine(parse_announcement_json());
        }
        else
        {
            // Marks the window closed when it is skipped, without ever opening it.
            windowClosed = true;
        }
    }

    public void toggle_checkbox()
    {
        doNotShowAgain = !doNotShowAgain;
    }

    public void activate_announcements()
    {
		announcementsWindow.ActivateObject();
        mapControl.enabled = false;
    }

    public void deactivate_announcements()
    {
        windowClosed = true;
        if(doNotShowAgain)
        {
            DontShowAgain();
        }
		announcementsWindow.DeactivateObject();
        mapControl.enabled = true;
    }
    

    IEnumerator parse_announcement_json()
    {
        int counter = 0;

        // Entries are read in index order until one whose imageID reads empty.
        while (!string.IsNullOrEmpty(jsonFile["announcement"][counter]["imageID"]))
        {
            string imageID = jsonFile["announcement"][counter]["imageID"].Value;
            string url = jsonFile["announcement"][counter]["url"].Value;
            
	        WWW downloader = new WWW(cloudfrontURL + imageID);
            yield return downloader;

            if (string.IsNullOrEmpty(downloader.error))
            {
                var texture = downloader.texture;
                GameObject instanceObj = Instantiate(announcementEntry);
                AnnouncementEntry announceEntry = instanceObj.GetComponent<AnnouncementEntry>();
                announceEntry.Init(texture, url);
                instanceObj.transform.SetParent(grid.transform);
                instanceObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            }
            else
            {
                // A failed download is logged and skipped; the counter still advances and the
                // window still opens afterwards.
                Debug.LogError(downloader.error + " while downloading " + cloudfrontURL + imageID); 
            }
            downloader.Dispose();
            counter += 1;
        }
        activate_announcements();
    }

    private bool CheckShowStatus()
    {
        if (File.Exists(fileName))
        {
            int day = System.Convert.ToInt32(File.ReadAllText(fileName));
            // The stamp is whole UTC days since DateTime's zero point, so a saved stamp suppresses
            // the window only for that same day; a non-numeric file makes Convert.ToInt32 throw.
            if (day != (int)(System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerDay))
            {
                return true;
            }
            return false;
        }
        return true;
    }

    private void DontShowAgain()
    {
        int currentDay = (int)(System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerDay);
        File.WriteAllText(fileName, currentDay.ToString());
    }
}
