/*
 * Shows confirmation popups through one instance that registers itself as CurrentInstance in
 * Start. Each overload fills either the two-button PopupWindow or the one-button PopupWindowSingle
 * with a message and callbacks, and those windows run the callbacks when a button is pressed.
 */
using UnityEngine;

public delegate void PopupCB();

public class PopupManager : MonoBehaviour
{
    private static PopupManager curInstance;

    public PopupWindow windowDisplay;
    public PopupWindowSingle windowDisplaySingle;

    /// <summary>
    /// Holds whichever instance ran Start last, and stays null until one has.
    /// </summary>
    public static PopupManager CurrentInstance
    {
        get { return curInstance; }
    }

    public void DisplayPopup(string msg, PopupCB confirmCB, PopupCB rejectCB)
    {
        // A missing reject callback is replaced by the no-op EmptyPopupCB, so the window's cancel
        // handler always has something to invoke.
        if(rejectCB == null)
        {
            windowDisplay.InitWindow(msg, confirmCB, EmptyPopupCB);
        }
        else
        {
            windowDisplay.InitWindow(msg, confirmCB, rejectCB);
        }
        
    }

    public void DisplayPopup(string msg, PopupCB confirmCB)
    {
        windowDisplaySingle.InitWindow(msg, confirmCB);
    }

    public void DisplayPopup(string msg)
    {
        windowDisplaySingle.InitWindow(msg, EmptyPopupCB);
    }

    public void DisplayPopup(string msg, PopupCB confirmCB, PopupCB rejectCB, GameObject thing)
    {
        windowDisplay.InitWindow(msg, confirmCB, rejectCB);
        thing.transform.SetParent(windowDisplay.transform);
        thing.transform.localPosition = new Vector3(1f, 1f, 1f);
        thing.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void EmptyPopupCB()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        curInstance = this;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
