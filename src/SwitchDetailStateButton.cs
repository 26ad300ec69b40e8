/*
 * On release, toggles the global detailed-data option, saves the user options and relabels the
 * first child's text. The label names the action the next press will take, so it reads "Detailed
 * Info Off" while details are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SwitchDetailStateButton : Button {

    private TextMeshProUGUI buttonUI;

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (UserData.detailedData)
        {
            UserData.detailedData = false;
            buttonUI.text = "Detailed Info On";
        }
        else
        {
            UserData.detailedData = true;
            buttonUI.text = "Detailed Info Off";
        }

        UserData.save_user_option();
    }

    private void Start()
    {
        // Setting the label from the stored option makes it correct before the first press.
        buttonUI = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        if (UserData.detailedData)
        {
            buttonUI.text = "Detailed Info Off";
        }
        else
        {
            buttonUI.text = "Detailed Info On";
        }
    }
}
