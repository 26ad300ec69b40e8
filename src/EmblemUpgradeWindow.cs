/*
 * Runs an upgrade attempt on the item shown in an ItemPopup. initialize copies the popup's image,
 * name and visible stats, colors the tier markers, and works out the cost and success chance.
 * upgrade_attempt spends the cost, rolls, and starts charge_bar. charge_bar records the result,
 * waits for the save, then animates a bar that either fills or is handed to uncharge_bar partway.
 * Failure stacks in UserData raise the next chance until a success resets them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EmblemUpgradeWindow : MonoBehaviour
{
    public Image itemImage;
    public Text itemName;

    public TextMeshProUGUI playerCurrency;

    public TextMeshProUGUI[] statDisplay;
    public Image[] upgradeTier;

    public Button upgradeButton;

    public TextMeshProUGUI upgradeChanceText;
    public TextMeshProUGUI upgradeCostText;

    public Image chargingBar;
    public GameObject particleSuccess;

    public AudioSource chargingUpSound;
    public AudioSource successSound;
    public AudioSource failureSound;

    public Color upgradeAchievedColor;
    public Color notAchievedColor;

    ItemPopup popupRef;
    int upgradeCost;
    int upgradeChance;

    UserData.ItemData itemInfoRef;

    /// <summary>
    /// Base success percent for each upgrade count, indexed by the item's current upgradeCount.
    /// </summary>
    public int[] successRates = new int[GameData.ITEM_UPGRADE_MAX];

    public void initialize(UserData.ItemData itemData, ItemPopup popupRefIn)
    {

        popupRef = popupRefIn;

        gameObject.SetActive(true);

        itemImage.sprite = popupRefIn.itemImageDisplay.sprite;
        itemName.text = popupRefIn.itemNameDisplay.text;

        // Markers below upgradeCount get the achieved color, so upgradeCount 3 fills markers 0, 1
        // and 2. Alpha is forced to 1 on the color fields themselves.
        for(int i = 0; i < upgradeTier.Length; i++)
        {
            if(itemData.upgradeCount > i)
            {
                upgradeAchievedColor.a = 1;
                upgradeTier[i].color = upgradeAchievedColor;
            }
            else
            {
                notAchievedColor.a = 1;
                upgradeTier[i].color = notAchievedColor;
            }
        }

        // Copies each stat line index by index, so this window needs at least as many stat fields
        // as the popup.
        for(int i = 0; i < popupRefIn.statDisplay.Length; i++)
        {
            if(popupRefIn.statDisplay[i].gameObject.activeSelf)
            {
                statDisplay[i].gameObject.SetActive(true);
                statDisplay[i].text = popupRefIn.statDisplay[i].text;
            }
            else
            {
                statDisplay[i].gameObject.SetActive(false);
            }
        }

        chargingBar.fillAmount = 0;

        // Counts of 15 or more show Maxed and disable the button; below that, the button needs
        // enough currency.
        if(itemData.upgradeCount > 14)
        {
            upgradeCostText.text = "Maxed";
            upgradeButton.interactable = false;
        }
        else
        {
            upgradeCost = get_upgrade_cost(itemData);
            upgradeChance = get_upgrade_chance(itemData);

            upgradeCostText.text = upgradeCost.ToString();
            upgradeChanceText.text = upgradeChance.ToString() + "%";

            upgradeButton.interactable = UserData.currency.curResourceCount >= upgradeCost;
        }


    }

    int get_upgrade_cost(UserData.ItemData data)
    {
        // Truncated sum of three terms. For rarity 3 and upgradeCount 2: 2^(3/1.5) = 4, (3*2)^2 =
        // 36, and 3^2 * 22 = 198, for a total of 238.
        return (int)(Mathf.Pow(data.upgradeCount, data.itemRarity/1.5f) 
            + Mathf.Pow(data.itemRarity * 2, 2)
            + Mathf.Pow(data.itemRarity, 2) * (data.upgradeCount + 20));
    }

    int get_upgrade_chance(UserData.ItemData data)
    {
        // Each failure stack adds one point, so a base rate of 40 with 3 stacks gives 43.
        return successRates[data.upgradeCount] + UserData.itemFailStacks;
    }

    void update_item(UserData.ItemData itemData)
    {
        itemData.upgradeCount++;
    }

    //Success/Failure test
    public void upgrade_attempt()
    {
        if(itemInfoRef.itemRarity == 5 && itemInfoRef.upgradeCount == GameData.ITEM_UPGRADE_MAX)
        {
            return;
        }
        UserData.add_resource(UserData.ResourceType.Currency, -upgradeCost, true);
        upgradeButton.interactable = false;

        // Integer Random.Range excludes its upper bound, so the roll is 1 to 99. A chance of 43
        // succeeds on 43 of the 99 values, and a chance of 99 or more always succeeds.
        int upgradeTest = Random.Range(1, 100);

        // Stops any running bar animation before the new one starts.
        StopAllCoroutines();

        if(upgradeTest <= upgradeChance)
        {
            StartCoroutine(charge_bar(true));
        }
        else
        {
            GetComponent<ScreenShakeTrigger>().enabled = true;
            GetComponent<ScreenShakeTrigger>().activate_shake();
            StartCoroutine(charge_bar(false));
        }
    }


    void upgrade_success()
    {
        popupRef.upgrade_item_trigger();
    }

    /// <summary>
    /// The result is applied and saved before any animation. Success triggers the popup's upgrade
    /// and clears the stacks; failure adds a stack and draws failTimer between 1 and 2.5 seconds.
    /// On success failTimer stays 10, past the 3-second fill, so the bar always completes. On
    /// failure it cuts the fill short and hands off to uncharge_bar.
    /// </summary>
    IEnumerator charge_bar(bool upgradeResult)
    {
        //set the charging bar to zero first;
        chargingBar.fillAmount = 0;
        float timer = 0;
        float timerEnd = 3;
        float failTimer = 10;

        if (!upgradeResult)
        {
            UserData.itemFailStacks++;
            failTimer = Random.Range(1, 2.5f);
        }
        else
        {
            upgrade_success();
            UserData.itemFailStacks = 0;
        }

        AmazonCognitoServices.SavePlayerData(true);
        // The animation waits until the server save no longer reports a save in progress.
        while(WCFServerConnection.SaveInProgress)
        {
            yield return null;
        }

        chargingUpSound.Play();

        while(timer < timerEnd)
        {
            timer += Time.deltaTime;
            chargingBar.fillAmount = Mathf.Lerp(0, 1, timer / timerEnd);


            if(timer >= failTimer)
            {
                StartCoroutine(uncharge_bar());
                break;
            }

            yield return null;
        }

        if(upgradeResult)
        {
            chargingBar.fillAmount = 1;

            GameObject particleObj = Instantiate(particleSuccess);
            // Particles spawn over the item image at z -15.
            particleObj.transform.position = new Vector3(itemImage.transform.position.x, itemImage.transform.position.y, -15);

            successSound.Play();

            popupRef.reinitialize_popup();
        }

        yield return null;
    }

    /// <summary>
    /// Drains the bar from where it stopped to zero over 2 seconds with the failure sound, then
    /// refreshes the popup.
    /// </summary>
    IEnumerator uncharge_bar()
    {

        float timer = 0;
        float timerEnd = 2;
        float startingProgress = chargingBar.fillAmount;

        chargingUpSound.Stop();
        failureSound.Play();

        while (timer < timerEnd)
        {
            timer += Time.deltaTime;
            chargingBar.fillAmount = Mathf.Lerp(startingProgress, 0, timer / timerEnd);

            yield return null;
        }

        chargingBar.fillAmount = 0;

        popupRef.reinitialize_popup();
        yield return null;
    }

    private void Update()
    {
        // Refreshed every frame, so the cost deduction shows at once.
        playerCurrency.text = UserData.currency.curResourceCount.ToString();
    }
}
