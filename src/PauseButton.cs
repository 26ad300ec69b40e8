/*
 * Pauses the game by setting the global paused flag, freezing the time scale at 0 and showing the
 * pause menu. This happens both when the button is released and when the application is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PauseButton : Button {

    public GameObject pauseMenu;

    public override void OnPointerUp(PointerEventData eventData)
    {
        UserData.gamePaused = true;
        Time.timeScale = 0;
        pauseMenu.SetActive(true);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            UserData.gamePaused = true;
            Time.timeScale = 0;
            pauseMenu.SetActive(true);
        }
    }
}
