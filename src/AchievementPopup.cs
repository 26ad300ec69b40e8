/*
 * Queues achievement banners and shows them one at a time by sliding a banner canvas between two
 * scene positions. Any code can enqueue through the static create_popup or CreatePopup, and each
 * frame Update starts the next popup only while none is showing. show_popup sets
 * currentlyDisplaying, fills the icon and texts from the dequeued entry and starts slide_down,
 * which chains into slide_up; only the end of slide_up clears the flag. Start must have captured
 * both positions before the first slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using SimpleJSON;

public class AchievementPopup : MonoBehaviour {

    public struct Popup
    {
        public Sprite icon;
        public string title;
        public string desc;
    }

    /// <summary>
    /// Static, so every instance shares it and callers can enqueue without a reference to one.
    /// </summary>
    public static Queue<Popup> popupQueue = new Queue<Popup>();

    public Image displayIcon;
    public TextMeshProUGUI displayTitle;
    public TextMeshProUGUI displayDesc;
    

    /// <summary>
    /// True from show_popup until slide_up finishes, which keeps a second popup from starting
    /// mid-slide.
    /// </summary>
    private bool currentlyDisplaying;

    public GameObject bannerCanvas;
    private Vector3 originalPosition;
    private Vector3 newPosition;
    public GameObject newPositionObject;
    public float slideDuration;

    // Use this for initialization
    void Start ()
    {
        originalPosition = bannerCanvas.transform.position;
        newPosition = newPositionObject.transform.position;
    }

    // Update is called once per frame
    void Update ()
    {
		if(popupQueue.Count > 0 && currentlyDisplaying == false)
        {
            Debug.Log("Showing popup");
            show_popup();
        }
	}

    public static void create_popup(Sprite icon, string title, string desc)
    {
        Popup pop = new Popup();
        pop.icon = icon;
        // The shown title always carries this prefix; CreatePopup does not add it.
        pop.title = "Mission Complete: " + title;
        pop.desc = desc;
        
        popupQueue.Enqueue(pop);
    }

    // Static function to create a popup from a jsonData node
    public static void CreatePopup(JSONNode jsonData)
    {
        // Responses whose success flag is false are dropped without a popup.
        if (jsonData["success"].AsBool)
        {
            Popup pop = new Popup();
            // Hardcoded icon, since there's no spritesheet for achievement icon yet
            pop.icon = IconDictionary.CurInstance.GetIcon("achievement_fallback");
            pop.title = (string)jsonData["title"];
            pop.desc = (string)jsonData["description"];

            popupQueue.Enqueue(pop);
        }
    }
    private void assign_display_data()
    {
        Popup display = popupQueue.Dequeue();
        displayIcon.sprite = display.icon;
        displayTitle.text = display.title;
        displayDesc.text = display.desc;
    }

    private void show_popup()
    {
        currentlyDisplaying = true;
        assign_display_data();
        StartCoroutine(slide_down());
    }
    IEnumerator slide_down()
    {
        float t = 0f;
        while (t < 1.0f)
        {
            // At timeScale 1 the slide lasts slideDuration seconds: with 0.5 and 0.02 s frames, t
            // rises 0.04 per frame, about 25 frames, and Lerp clamps the overshoot so the banner
            // ends on the target.
            t += Time.deltaTime * (Time.timeScale / slideDuration);
            bannerCanvas.transform.position = Vector3.Lerp(originalPosition, newPosition, t);
            yield return 0;
        }

        yield return new WaitForSeconds(2.5f);
        StartCoroutine(slide_up());
    }

    IEnumerator slide_up()
    {
        float t = 0f;
        while (t < 1.0f)
        {
            t += Time.deltaTime * (Time.timeScale / slideDuration);
            bannerCanvas.transform.position = Vector3.Lerp(newPosition, originalPosition, t);
            yield return 0;
        }

        yield return new WaitForSeconds(0.1f);
        currentlyDisplaying = false;
    }
}
