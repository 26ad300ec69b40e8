/*
 * On release, sets the time scale back to 1 before loading the overworld scene, because time scale
 * is global and carries across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ExitBattleButton : Button {

    public override void OnPointerUp(PointerEventData eventData)
    {
        Time.timeScale = 1f;
        Application.LoadLevel("OverworldScene");
    }

}
