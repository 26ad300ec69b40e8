/*
 * Fills a popup with the player's current oil, metal and currency next to the cost of the chosen
 * build type, each written as "have/needed".
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionNotEnoughResource : MonoBehaviour
{
	public Text oilReqDisplay;
	public Text metalReqDisplay;
	public Text currencyReqDisplay;

	/// <summary>
	/// REGULAR uses the REGBUILD costs and every other type falls to the ADVBUILD costs; for
	/// example 30 oil against a cost of 50 shows "30/50".
	/// </summary>
	public void initialize_window(ConstructionWindow.ConstructionType constType)
	{
		if (constType == ConstructionWindow.ConstructionType.REGULAR)
		{
			oilReqDisplay.text = UserData.oil.curResourceCount + "/" + GameData.REGBUILD_OIL_COST;
			metalReqDisplay.text = UserData.metal.curResourceCount + "/" + GameData.REGBUILD_METAL_COST;
			currencyReqDisplay.text = UserData.currency.curResourceCount + "/" + GameData.REGBUILD_CURRENCY_COST;
		}
		else
		{
			oilReqDisplay.text = UserData.oil.curResourceCount + "/" + GameData.ADVBUILD_OIL_COST;
			metalReqDisplay.text = UserData.metal.curResourceCount + "/" + GameData.ADVBUILD_METAL_COST;
			currencyReqDisplay.text = UserData.currency.curResourceCount + "/" + GameData.ADVBUILD_CURRENCY_COST;
		}
	}
}
