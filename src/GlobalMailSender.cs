using UnityEngine;

//Mail to the player the first time the battle it sits on (a CombatData object) is won (CombatResultScreen.apply_rewards).
public class GlobalMailSender : MonoBehaviour
{
    public string mailTitle = "";
    public string mailMessage = "";
    public string itemContent = ""; //OIL, METAL, CURRENCY, CORES, BLUEPRINT, a unit ID or an item ID; empty for a message only
    /// <summary>
    /// The amount of itemContent sent; a message with no item has no use for it.
    /// </summary>
    public int itemQuantity;

    public void send_mail()
    {
        //the result screen saves right after the rewards
        MailBox.receive_mail(mailTitle, mailMessage, itemContent, itemQuantity, false);
    }
}
