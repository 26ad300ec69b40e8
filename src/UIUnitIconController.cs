/*
 * Moves icons along a row of slots. Every sixth frame, the first icon waiting in the static
 * iconReader queue enters slot 0 if that slot is empty. Each frame, one slot index from 0 to 5 is
 * checked, and its icon moves to the next slot if that slot is empty. iconAnimation needs at least
 * 7 entries, because index curSlotCheck + 1 reaches 6.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUnitIconController : MonoBehaviour
{

    [System.Serializable]
    public struct UIUnitIconTracker
    {
        public GameObject objectHolder;
        public UIUnitIconAnimation animationScript;
    }

    /// <summary>
    /// Shared queue of icons waiting to enter; a null entry is removed without filling the slot.
    /// </summary>
    public static List<GameObject> iconReader = new List<GameObject>();

    public UIUnitIconTracker[] iconAnimation;

    void Start()
    {
    }

    private int curSlotCheck;
    void Update()
    {
        // The counter reaches 6 only at the start of a frame, so the indices checked below run
        // from 0 to 5.
        if(curSlotCheck >= 6)
        {
            curSlotCheck = 0;

            // Slot 0 is filled only when it is empty, and at most one queued icon is taken per
            // sweep.
            if (iconReader.Count > 0 && iconAnimation[0].animationScript == null)
            {
                if (iconReader[0] != null)
                {
                    iconAnimation[0].animationScript = iconReader[0].GetComponent<UIUnitIconAnimation>();
                    iconAnimation[0].animationScript.update_unit_position(iconAnimation[0].objectHolder.transform.position);
                }

                iconReader.RemoveAt(0);
            }
        }

        if (iconAnimation[(curSlotCheck + 1)].animationScript == null && iconAnimation[curSlotCheck].animationScript != null)
        {
            iconAnimation[curSlotCheck].animationScript.update_unit_position(iconAnimation[(curSlotCheck + 1)].objectHolder.transform.position);
            // The animation reference moves with the icon, so the slot it left counts as empty
            // from the next check on.
            iconAnimation[curSlotCheck + 1].animationScript = iconAnimation[curSlotCheck].animationScript;
            iconAnimation[curSlotCheck].animationScript = null;
        }

        curSlotCheck++;
    }
}
