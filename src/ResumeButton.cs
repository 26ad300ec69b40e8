/*
 * On release, restores the time scale to the battle speed held by AutoCombatToggleButton, clears
 * the global paused flag and hides the button's grandparent object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResumeButton : Button {

    public override void OnPointerUp(PointerEventData eventData)
    {
        Time.timeScale = AutoCombatToggleButton.battleSpeed;
        UserData.gamePaused = false;
        transform.parent.parent.gameObject.SetActive(false);
    }

    private IEnumerator resumeFrameDelay()
    {
        yield return null;
        yield return null;
        UserData.gamePaused = false;
    }
}
