/*
 * Prepares the build options panel. It writes the regular build costs as "x" followed by the
 * amount, then tints all six cost labels with one of two inspector colors. Each color depends on
 * whether the player's stock of that resource covers the regular or the advanced cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionOptionsWindow : MonoBehaviour

{
	/// <summary>
	/// Used when the count is at least the cost; notEnoughResource is used when it is strictly
	/// below.
	/// </summary>
	public Color resourceRequireMet;
	public Color notEnoughResource;

	//regularBuildResources
	public Text regOilReq;
	public Text regMetalReq;
	public Text regCurrencyReq;
	//advanceBuildResource
	public Text advOilReq;
	public Text advMetalReq;
	public Text advCurrencyReq;

	/// <summary>
	/// The test is strict less-than, so a stock equal to the cost counts as met: 50 oil against a
	/// cost of 50 shows resourceRequireMet. Only the colors of the advanced labels change here, not
	/// their text.
	/// </summary>
	public void initialize_construction_options_window()
	{
		//Set the values of the different resource.
		regOilReq.text = "x" + GameData.REGBUILD_OIL_COST.ToString();
		regMetalReq.text = "x" + GameData.REGBUILD_METAL_COST.ToString();
		regCurrencyReq.text = "x" + GameData.REGBUILD_CURRENCY_COST.ToString();
		//if you don't have enough, change text color
		if (UserData.oil.curResourceCount < GameData.REGBUILD_OIL_COST)
		{
			regOilReq.color = notEnoughResource;
		}
		else
		{
			regOilReq.color = resourceRequireMet;
		}
		if (UserData.metal.curResourceCount < GameData.REGBUILD_METAL_COST)
		{
			regMetalReq.color = notEnoughResource;
		}
		else
		{
			regMetalReq.color = resourceRequireMet;
		}
		if (UserData.currency.curResourceCount < GameData.REGBUILD_CURRENCY_COST)
		{
			regCurrencyReq.color = notEnoughResource;
		}
		else
		{
			regCurrencyReq.color = resourceRequireMet;
		}
		//advanceneeds
		if (UserData.oil.curResourceCount < GameData.ADVBUILD_OIL_COST)
		{
			advOilReq.color = notEnoughResource;
		}
		else
		{
			advOilReq.color = resourceRequireMet;
		}
		if (UserData.metal.curResourceCount < GameData.ADVBUILD_METAL_COST)
		{
			advMetalReq.color = notEnoughResource;
		}
		else
		{
			advMetalReq.color = resourceRequireMet;
		}
		if (UserData.currency.curResourceCount < GameData.ADVBUILD_CURRENCY_COST)
		{
			advCurrencyReq.color = notEnoughResource;
		}
		else
		{
			advCurrencyReq.color = resourceRequireMet;
		}
	}
}
