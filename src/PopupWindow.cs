/*
 * A two-button popup that shows a message and, when a button is pressed, hides itself and runs the
 * callback that InitWindow stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
    public Button confirmButton;
    private PopupCB confirmCB;
    public Button cencelWindow;
    private PopupCB cancelCB;
    public Text displayMsg;

    public void InitWindow(string msg, PopupCB confirmCBIn, PopupCB cancelCBIn)
    {
        gameObject.SetActive(true);
        confirmCB = confirmCBIn;
        cancelCB = cancelCBIn;
        displayMsg.text = msg;
    }

    public void ConfirmOption()
    {
        // Hiding first lets the callback reopen this window with a new InitWindow call.
        gameObject.SetActive(false);
        confirmCB();
    }

    public void CancelOption()
    {
        gameObject.SetActive(false);
        cancelCB();
    }
}
