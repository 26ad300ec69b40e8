using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;


public class RepairAllCardButton : MonoBehaviour {

    private int totalCurrencyCost;
    private int totalMetalCost;

    public GameObject repairConfirmWindow;
    public Button confirmRepairButton;

    public TextMeshProUGUI currencyResourceDisplay;
    public TextMeshProUGUI metalResourceDisplay;

    public AudioSource repairSound;

    /// <summary>
    /// Metal cost scales the unit's base metal repair cost by hp at its level over hp at max level.
    /// It then scales that by the share of the 600-second repair still left. Developer builds
    /// repair for free.
    /// </summary>
    public static int get_repair_metal_cost(UnitData tankUnitData, UserData.TankSaveData tankSaveData)
    {
        if (AmazonCognitoServices.developerBuild)
        {
            return 0;
        }

        //Get Max Health of the tank
        BaseUnitStat.UnitStats curHPScaling = tankUnitData.myData.unitScalingStat.get_scale_stat(tankSaveData.level);
        //We need to find max health of the tank we're trying to repairCost
        BaseUnitStat.UnitStats maxHPScaling = tankUnitData.myData.unitScalingStat.get_scale_stat(GameData.MAXLEVEL);

        //Adjust the repairCost based on the ratio of cur health to max health
        int finalRepairCost = (int)(((float)curHPScaling.hp / (float)maxHPScaling.hp) * tankUnitData.myData.repairCostMetal);

        //This is the difference between the Repair Finish Time and the Current UTC Time
        //This might not work even though we empirically test it against the time it takes to fix a tank.
        TimeSpan repairTimeRemaining = CustomTimer.convert_to_system_struct(tankSaveData.repairFinishedTime) - CustomTimeManager.CurInstance.GetUTCTime();

        //now we have a ratio value that's based on time remaining in repair. Tanks repair on a 10 minute (600 seconds) timer.
        //Integer Division Precaution - We don't really need to become exact.
        return (int)(finalRepairCost * repairTimeRemaining.TotalSeconds/600.0);
    }

    /// <summary>
    /// Same formula as the metal cost, using repairCostCredit. Example: hp 500 at level against
    /// 1000 at max, with a base of 200, gives 100. With 300 seconds left the result is 50. The int
    /// casts truncate toward zero.
    /// </summary>
    public static int get_repair_currency_cost(UnitData tankUnitData, UserData.TankSaveData tankSaveData)
    {
        if (AmazonCognitoServices.developerBuild)
        {
            return 0;
        }

        //Get Max Health of the tank
        BaseUnitStat.UnitStats curHPScaling = tankUnitData.myData.unitScalingStat.get_scale_stat(tankSaveData.level);
        //We need to find max health of the tank we're trying to repairCost
        BaseUnitStat.UnitStats maxHPScaling = tankUnitData.myData.unitScalingStat.get_scale_stat(GameData.MAXLEVEL);

        //Adjust the repairCost based on the ratio of cur health to max health
        int finalRepairCost = (int)(((float)curHPScaling.hp / (float)maxHPScaling.hp) * tankUnitData.myData.repairCostCredit);

        //This is the difference between the Repair Finish Time and the Current UTC Time
        //This might not work even though we empirically test it against the time it takes to fix a tank.
        TimeSpan repairTimeRemaining = CustomTimer.convert_to_system_struct(tankSaveData.repairFinishedTime) - CustomTimeManager.CurInstance.GetUTCTime();

        //now we have a ratio value that's based on time remaining in repair. Tanks repair on a 10 minute (600 seconds) timer.
        //Integer Division Precaution - We don't really need to become exact.
        return (int)(finalRepairCost * repairTimeRemaining.TotalSeconds / 600.0);
    }

    /// <summary>
    /// Totals restart from zero on each call, so reopening the window recomputes rather than
    /// accumulates. Only destroyed tanks in the main deck count.
    /// </summary>
    public void repair_all_card()
    {
        totalCurrencyCost = 0;
        totalMetalCost = 0;

        for (int i = 0; i < UserData.generals[UserData.mainDeckNum].equippedSaveData.Count; i++)
        {
            if (UserData.generals[UserData.mainDeckNum].equippedSaveData[i].tankDestroyed)
            {
                //Get the tank Data to calculate repair cost.
                UserData.TankSaveData tankSaveData = UserData.generals[UserData.mainDeckNum].equippedSaveData[i];
                UnitData tankData = UnitDictionary.unitDictionaryRef.get_unit_data(tankSaveData.tankID);

                //Calculate total repair cost
                totalCurrencyCost += get_repair_currency_cost(tankData, tankSaveData);
                totalMetalCost += get_repair_metal_cost(tankData, tankSaveData);
            }            
        }
        enable_repair_options();
    }

    /// <summary>
    /// Red marks a resource the player cannot cover. Confirm stays disabled unless both are
    /// covered.
    /// </summary>
    private void enable_repair_options()
    {
        currencyResourceDisplay.text = "-" + totalCurrencyCost;
        metalResourceDisplay.text = "-" + totalMetalCost;

        if (UserData.currency.curResourceCount < totalCurrencyCost)
        {
            currencyResourceDisplay.color = Color.red;
        }
        else
        {
            currencyResourceDisplay.color = Color.white;
        }

        if (UserData.metal.curResourceCount < totalMetalCost)
        {
            metalResourceDisplay.color = Color.red;
        }
        else
        {
            metalResourceDisplay.color = Color.white;
        }

        confirmRepairButton.interactable = (UserData.metal.curResourceCount >= totalMetalCost && UserData.currency.curResourceCount >= totalCurrencyCost);

        repairConfirmWindow.SetActive(true);
    }

    //callback when the confirm button is hit
    public void confirm_repair()
    {
        //This only makes sense if the player has enough currency and has a 
        //reasonable amount of repair that has not completed.
        UserData.metal.curResourceCount -= totalMetalCost;
        // Deducts the totals stored by repair_all_card. They are not recomputed here, so time
        // passing between opening and confirming does not change the price.
        UserData.currency.curResourceCount -= totalCurrencyCost;

        //Finally go through and actually repair the tank!
        for (int i = 0; i < UserData.generals[UserData.mainDeckNum].equippedSaveData.Count; i++)
        {
            if (UserData.generals[UserData.mainDeckNum].equippedSaveData[i].tankDestroyed)
            {
                // Storing tempTank back at index i is what updates the list entry when
                // TankSaveData is a struct.
                UserData.TankSaveData tempTank = UserData.generals[UserData.mainDeckNum].equippedSaveData[i];
                tempTank.tankDestroyed = false;
                UserData.generals[UserData.mainDeckNum].equippedSaveData[i] = tempTank;
            }

        }

        repairSound.Play();

        // Saves once, after the deduction and every repair are applied.
        AmazonCognitoServices.SavePlayerData(true);

        repairConfirmWindow.SetActive(false);
    }
}
