/*
 * Shows an ability's charges and cooldown overlay: initialize_ability_display stores the maximum
 * charges and the cost text, update_CD_bar sets the blocker's fill and the charge label, and
 * disable_button hides these widgets and turns the component off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class AbilityCoolDownTracker : MonoBehaviour
{
    public Image colorBlocker;

    public TextMeshProUGUI cdDisplay;

    int maxUseCtr;
    public TextMeshProUGUI costDisplay;

    public ObjectScalePopper popper;


    public void initialize_ability_display(int maxUseCtrInput, float cost, Sprite uiSprite)
    {
        maxUseCtr = maxUseCtrInput;
        costDisplay.text = cost.ToString();
    }

    public void disable_button()
    {
        cdDisplay.gameObject.SetActive(false);
        costDisplay.transform.parent.gameObject.SetActive(false);
        colorBlocker.gameObject.SetActive(false);
        this.enabled = false;
    }


    
   
    public void update_CD_bar(float ratio, int usageCtr)
    {

        // A full ratio with charges left is clamped to 1, which empties the blocker. With no
        // charges the ratio is forced to 0 and the count shows, so ratio 0.4 with usageCtr 0 gives
        // fillAmount 1.
        if (ratio >= 1f && usageCtr > 0)
        {
            ratio = 1f;
        }
        else if (usageCtr <= 0)
        {
            ratio = 0f;
            cdDisplay.gameObject.SetActive(true);
        }

        colorBlocker.fillAmount = 1.0f - ratio;
        cdDisplay.text = "Charges: " + usageCtr + "/" + maxUseCtr;
    }
}
