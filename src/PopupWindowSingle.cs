/*
 * A one-button popup: InitWindow shows a message and stores a callback, which ConfirmOption runs
 * after hiding the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupWindowSingle : MonoBehaviour
{
	public Button confirmButton;
	private PopupCB confirmCB;
	public Text msgDisplay;

	public void InitWindow(string msg, PopupCB confirmCBIn)
	{
		gameObject.SetActive(true);
		msgDisplay.text = msg;
		confirmCB = confirmCBIn;
	}

	public void ConfirmOption()
	{
		gameObject.SetActive(false);
		confirmCB();
	}
}
