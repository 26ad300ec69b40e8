/*
 * Drives the battle HUD's auto-deploy and speed buttons. A press on the main button either
 * switches deploy mode through PlayerLogic and relabels the button, or, while the static gate is
 * off, plays a two-step text animation that blocks further presses until it ends. The speed button
 * flips a static multiplier between 1 and 2 and writes it into Time.timeScale. Start applies the
 * stored speed and the current deploy label again, so a speed chosen earlier carries over to any
 * later instance of this button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using UnityEngine.UI;

public class AutoCombatToggleButton : MonoBehaviour
{
    /// <summary>
    /// Static gate: while false, a press only plays the text animation and deploy mode is left
    /// alone.
    /// </summary>
    public static bool autoButtonEnabled = false;
    public static float battleSpeed = 1;	//how fast we are - unreflective of save data

    public GameObject text1;
    public GameObject text2;

    public Image buttonImage;
    public UnityEngine.UI.Text buttonText;

    public TextMeshProUGUI battleSpeedButtonText;

    /// <summary>
    /// Cleared for the whole of start_text_display_process, so repeated presses cannot stack extra
    /// text copies.
    /// </summary>
    bool buttonAvailable = true;

    public void button_press_action()
    {
        if (autoButtonEnabled)
        {
            PlayerLogic.switch_unit_deploy();
            if (PlayerLogic.autoDeplayUnit)
            {
                buttonText.text = "Auto ON";
            }
            else
            {
                buttonText.text = "Auto OFF";
            }
        }
        else
        {
            if (buttonAvailable)
            {
                StartCoroutine(start_text_display_process());
            }
        }
    }


    IEnumerator start_text_display_process()
    {
        buttonAvailable = false;
        float animationCtr = 0;
        GameObject textHolder = Instantiate(text1);
        textHolder.transform.SetParent(transform);
        textHolder.transform.localPosition = new Vector3(0, 0, 0);
        textHolder.GetComponent<TextAlphaModifier>().initialize_mod_process();
        // The same counter is used for both waits, so text2 appears about 0.3 s after the press
        // and the button unlocks at about 0.8 s, measured in scaled time.
        while (animationCtr < 0.3)
        {
            animationCtr += Time.deltaTime;
            yield return null;
        }
        textHolder = Instantiate(text2);
        textHolder.transform.SetParent(transform);
        textHolder.transform.localPosition = new Vector3(0, 0, 0);
        textHolder.GetComponent<TextAlphaModifier>().initialize_mod_process();
        while (animationCtr < 0.8)
        {
            animationCtr += Time.deltaTime;
            yield return null;
        }
        buttonAvailable = true;
    }
    
    void Start()
    {
        if (PlayerLogic.autoDeplayUnit)
        {
            buttonText.text = "Auto ON";
        }
        else
        {
            buttonText.text = "Auto OFF";
        }
        Time.timeScale = battleSpeed;
        battleSpeedButtonText.text = "x" + battleSpeed;
    }

	public void toggle_battle_speed()
	{
		// Any value other than 1 or 2 is left unchanged, but it is still written to timeScale
		// below.
		if( battleSpeed == 1 )
		{
		    battleSpeed = 2;
		}
		else if( battleSpeed == 2 )
		{
		    battleSpeed = 1;
		}
		
		Time.timeScale = battleSpeed;
		battleSpeedButtonText.text = "x" + battleSpeed;       
	}
}
