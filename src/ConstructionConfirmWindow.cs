/*
 * Lets the player spend cores to skip a construction. set_construction_skip_window stores the slot
 * and the core cost, writes the prompt, and enables the button only if the player has enough
 * cores. confirm_construction_skip then removes the stored cost and finishes the stored slot. The
 * set call must come first, because confirm uses the values it cached.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ConstructionConfirmWindow : MonoBehaviour
{
    public ConstructionSlot constructionSlotRef;

    public Button skipUIPress;
    public TextMeshProUGUI skipConfirmWindowText;
    private int coreReqStore;

    public void set_construction_skip_window(ConstructionSlot constSlot, int coreSkipReq)
    {
        coreReqStore = coreSkipReq;

        skipConfirmWindowText.text = "Spend " + coreSkipReq + "           to \n complete construction?";
        constructionSlotRef = constSlot;

        // An equal count passes: holding 5 cores for a 5-core skip makes the button interactable.
        if (UserData.cores.curResourceCount >= coreSkipReq)
        {
            skipUIPress.interactable = true;
        }
        else
        {
            skipUIPress.interactable = false;
        }
    }

    public void confirm_construction_skip()
    {
        // This uses the cost cached by the last set call rather than a fresh value, and the
        // balance is not checked again here.
        UserData.cores.curResourceCount -= coreReqStore;
        constructionSlotRef.finish_construction();
    }
}
