/*
 * Loads and buys research-lab tanks over the "BLUE_PRINT" channel. Start registers the channel and
 * sets CurrentManager before it enables the lab initializer, so the initializer's requests find a
 * registered handler. GetBluePrintPlayerInfo and PurchaseCharacter each start a coroutine that
 * sends one request, polls each frame for the channel's reply and passes the raw reply JSON to the
 * callback, whether or not it reports success. If no server URL is set, registration returns false
 * and no handler exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResearchLabNetworkManager : MonoBehaviour
{
    private static ResearchLabNetworkManager currentManager;
    public static ResearchLabNetworkManager CurrentManager {
        get {
            return currentManager;
        }
    }

    public ResearchLabInitializer labInitializer;

    void RegisterNetworkProcess()
    {
        //If event channel is not registered yet, register the event channel for handling event data.
        MainNetworkManager.networkManager.InitializeNetworkFeature("BLUE_PRINT");
    }

    void DeregisterNetworkProcess()
    {
        MainNetworkManager.networkManager.RemoveNetworkHandler("BLUE_PRINT");
    }

    /// <summary>
    /// One delegate type serves both the tank list and the purchase reply.
    /// </summary>
    public delegate void HandleBluePrintDisplay(SimpleJSON.JSONNode response);
    public void GetBluePrintPlayerInfo(HandleBluePrintDisplay getBluePrintCB)
    {
        StartCoroutine(GettingPlayerBluePrintData(getBluePrintCB));
    }

    IEnumerator GettingPlayerBluePrintData(HandleBluePrintDisplay getBluePrintCB)
    {
        ServerResponseData response = null;

        // Sends no extra fields; SendNetworkRequest adds the user ID.
        ServerRequestData request = new ServerRequestData("BLUE_PRINT", "GetTanks");

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        while (response == null) {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("BLUE_PRINT");
            yield return null;
        }

        Debug.Log("Server response: " + response.ToString());

        getBluePrintCB(response.GetJSONData());

        yield break;
    }

    public void PurchaseCharacter(HandleBluePrintDisplay purchaseCharacterCB, int slotRef)
    {
        StartCoroutine(PurchasingCharacter(purchaseCharacterCB, slotRef));
    }

    IEnumerator PurchasingCharacter(HandleBluePrintDisplay purchaseCharacterCB, int slotRef)
    {
        ServerResponseData response = null;

        ServerRequestData request = new ServerRequestData("BLUE_PRINT", "BuyTank");

        // The slot index is sent as a string.
        request.SetData("slot", slotRef.ToString());

        MainNetworkManager.networkManager.SendNetworkRequest(request);

        while (response == null) {
            response = MainNetworkManager.networkManager.GetRequestReturnValue("BLUE_PRINT");
            yield return null;
        }

        Debug.Log("Server Response: " + response.ToString());

        // The purchase outcome is left to the callback, which receives failures too.
        purchaseCharacterCB(response.GetJSONData());
    }

	// Use this for initialization
	void Start () {
        // Must come before labInitializer is enabled; SendNetworkRequest looks up the handler by
        // channel ID.
        RegisterNetworkProcess();
        currentManager = this;

        labInitializer.enabled = true;
    }
	
	// Update is called once per frame
	void Update () {
	    
	}
}
