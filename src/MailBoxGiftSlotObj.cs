/*
 * One mailbox row. initialize_gift_slot stores the entry, its index in UserData.mailBoxData and
 * the owning MailBox, fills in the texts and picks an icon. collect_mail_item runs its grant logic
 * once per slot. Units go through a coroutine that waits for the save to finish, items and the
 * five resource IDs are granted directly, and drop-table mail asks DropTableNetworkManager and
 * grants the reply in DelayedDropObtained. Each grant removes the entry at the stored index and
 * has the parent rebuild all its slots, which replaces this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class MailBoxGiftSlotObj : MonoBehaviour {

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI msgText;
    public TextMeshProUGUI expDateText;
    public TextMeshProUGUI itemAmount;
    public Image itemIconDis;

    public Sprite oilSpriteRef;
    public Sprite metalSpriteRef;
    public Sprite currencySpriteRef;
    public Sprite coreSpriteRef;
    public Sprite blueSpriteRef;

    MailBox parentWindow;
    int slotCtr;
    string itemID;
    int itemQuantity;
    MailBoxData dataHolder;
    /// <summary>
    /// Set after the first collect attempt even when nothing was granted, so later presses on this
    /// slot do nothing.
    /// </summary>
    bool buttonPressed;

    public void initialize_gift_slot(int inSlotCtr, MailBoxData inputData, MailBox window) {
        dataHolder = inputData;
        parentWindow = window;
        slotCtr = inSlotCtr;
        
        titleText.text = inputData.msgTitle;
        msgText.text = inputData.msgContent;
        
        expDateText.text = "Expires: ";
        
        // Convert.ToInt32 gives 0 for null and throws on text that is not numeric.
        itemQuantity = System.Convert.ToInt32(inputData.itemQuantity);
        itemAmount.text = inputData.itemQuantity; 

        // A year of 9999 means the mail never expires.
        if(inputData.expDate.Year == 9999) {
            expDateText.text += "Never";            
		}
        else {
            // The date and time are formatted with the current culture's short patterns.
            expDateText.text += inputData.expDate.ToShortDateString() + " " + inputData.expDate.ToShortTimeString();
		}

        itemID = inputData.itemContent;

        if (inputData.itemType != (int)GDEventEntry.REWARD_TYPE.DROPTABLE) {
            // Unit and item lookups rank after the fixed resource IDs. If nothing matches, the
            // sprite set on the prefab stays.
            UnitData tankRef = UnitDictionary.unitDictionaryRef.get_unit_data(inputData.itemContent);
            Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(inputData.itemContent);

            if (inputData.itemContent == "OIL") {
                itemIconDis.sprite = oilSpriteRef;
            }
            else if (inputData.itemContent == "METAL") {
                itemIconDis.sprite = metalSpriteRef;
            }
            else if (inputData.itemContent == "CURRENCY") {
                itemIconDis.sprite = currencySpriteRef;
            }
            else if (inputData.itemContent == "CORES") {
                itemIconDis.sprite = coreSpriteRef;
            }
            else if (inputData.itemContent == "BLUEPRINT") {
                itemIconDis.sprite = blueSpriteRef;
            }
            else if (tankRef != null) {
                itemIconDis.sprite = tankRef.TankFaceSprite;
            }
            else if (itemRef != null) {
                itemIconDis.sprite = itemRef.itemSprite;
            }
        }
        else {
            // Drop-table mail gets its icon straight from IconDictionary by its item ID.
            itemIconDis.sprite = IconDictionary.CurInstance.GetIcon(inputData.itemContent);
        }
    }

    public void remove_reference(bool save) {
        // Rebuilding creates every slot again from mailBoxData, so each slot's stored index
        // matches the list after a removal.
        parentWindow.initialize_mailbox();
    }

    /// <summary>
    /// The quantity value is used as the unit's level. The entry is removed before the tank is
    /// added, and the "ingenuity" achievement is logged only when the add reports success.
    /// </summary>
    IEnumerator display_tank_window(string unitID, int level, bool save) {
        UserData.mailBoxData.RemoveAt(slotCtr);

        Debug.Log("Save flag: " + save);
        if (UserData.add_tank_to_collection(UserData.create_new_tank(unitID, level), false, save, save))
        {
            AchievementsLogNetworkManager.CurrentManager.LogPlayerAchievement("ingenuity", "1");
        }

        // Waits until any save in progress has finished before rebuilding the window.
        while(WCFServerConnection.SaveInProgress) {
            yield return null;
		}
        
        remove_reference(false);
    }

    public void collect_mail_item(bool save) {
        if(!buttonPressed) { 
            Debug.Log("Collecting: " + dataHolder.itemType);
            if (dataHolder.itemType != (int)GDEventEntry.REWARD_TYPE.DROPTABLE)
            {
                UnitData tankRef = UnitDictionary.unitDictionaryRef.get_unit_data(itemID);
                Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(itemID);

                if (tankRef != null)
                {
                    // For unit mail, the stored quantity becomes the tank level.
                    StartCoroutine(display_tank_window(itemID, itemQuantity, save));
                }
                else if (itemRef != null)
                {
                    UserData.mailBoxData.RemoveAt(slotCtr);
                    UserData.add_item(UserData.create_new_item(itemRef));
                    UIAnimatorQueue.AddToQueue(new UIAnimatorQueue.UIAnimationObject(itemRef.itemSprite, "New Item!", itemRef.itemName));
                    remove_reference(false);
                    // The item path saves whatever the save argument is.
                    AmazonCognitoServices.SavePlayerData(true);
                }
                else if (itemID == "OIL")
                {
                    add_resource(UserData.ResourceType.Oil, itemQuantity, save);
                }
                else if (itemID == "METAL")
                {
                    add_resource(UserData.ResourceType.Metal, itemQuantity, save);
                }
                else if (itemID == "CURRENCY")
                {
                    add_resource(UserData.ResourceType.Currency, itemQuantity, save);
                }
                else if (itemID == "CORES")
                {
                    add_resource(UserData.ResourceType.Cores, itemQuantity, save);
                }
                else if (itemID == "BLUEPRINT")
                {
                    add_resource(UserData.ResourceType.Blueprints, itemQuantity, save);
                }
            }
            else
            {
                if (DropTableNetworkManager.CurInstance != null)
                {
                    // The reply arrives later in DelayedDropObtained, which removes the entry
                    // itself.
                    DropTableNetworkManager.CurInstance.GetItemDrop(itemID, DelayedDropObtained);
                }
                else
                {
                    Debug.LogError("Null drop table!");
                }
            }

            buttonPressed = true;
		}
	}

    public void DelayedDropObtained(ServerResponseData response)
    {
        //Decode all dropped object information here.
        SimpleJSON.JSONNode data = response.GetJSONData();
        if (data["success"].AsBool)
        {
            int rewardType = data["resultMsg"]["itemReward"]["itemType"].AsInt;

            //Get ID
            string rewardID = data["resultMsg"]["itemReward"]["itemID"].Value;

            int minRange = 0;
            int maxRange = 0;
            int quantity = 0;

            // The integer Random.Range excludes its maximum, so min 5 and max 10 give a value from
            // 5 to 9.
            if (rewardType == (int)GDEventEntry.REWARD_TYPE.UNIT || rewardType == (int)GDEventEntry.REWARD_TYPE.RESOURCE)
            {
                minRange = data["resultMsg"]["itemReward"]["minValue"].AsInt;
                maxRange = data["resultMsg"]["itemReward"]["maxValue"].AsInt;

                if(minRange == maxRange)
                {
                    quantity = minRange;
                }
                else
                {
                    quantity = UnityEngine.Random.Range(minRange, maxRange);
                }
            }

            //Add unit of type determined in objects.
            if (rewardType == (int)GDEventEntry.REWARD_TYPE.UNIT)
            {
                Debug.Log("Adding unit of level " + quantity);
                // A unit reward uses the rolled quantity as its level and always saves.
                StartCoroutine(display_tank_window(rewardID, quantity, true));
            }
            else if (rewardType == (int)GDEventEntry.REWARD_TYPE.ITEM)
            {
                UserData.mailBoxData.RemoveAt(slotCtr);
                Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(rewardID);
                UserData.add_item(UserData.create_new_item(itemRef));
                UIAnimatorQueue.AddToQueue(new UIAnimatorQueue.UIAnimationObject(itemRef.itemSprite, "New Item!", itemRef.itemName));
                remove_reference(false);
                AmazonCognitoServices.SavePlayerData(true);
            }
            else if (rewardType == (int)GDEventEntry.REWARD_TYPE.RESOURCE)
            {
                // Resource quantity is rolled again over the same range, replacing the first roll.
                quantity = minRange;

                if(minRange != maxRange)
                {
                    quantity = UnityEngine.Random.Range(minRange, maxRange);
                }

                if (rewardID == "OIL")
                {
                    add_resource(UserData.ResourceType.Oil, quantity, true);
                }
                else if (rewardID == "METAL")
                {
                    add_resource(UserData.ResourceType.Metal, quantity, true);
                }
                else if (rewardID == "CURRENCY")
                {
                    add_resource(UserData.ResourceType.Currency, quantity, true);
                }
                else if (rewardID == "CORES")
                {
                    add_resource(UserData.ResourceType.Cores, quantity, true);
                }
                else if (rewardID == "BLUEPRINT")
                {
                    add_resource(UserData.ResourceType.Blueprints, quantity, true);
                }
            }
        }
        else
        {
            Debug.LogError("Item retrieval failed!");
        }
    }

    //This function is only executed when all the mail in the mail box is gathered. 
    public void auto_collect_mail() {
        // Drop-table mail needs a server reply, so auto-collect skips it. It passes false so that
        // MailBox saves once at the end.
        if(dataHolder.itemType != (int)GDEventEntry.REWARD_TYPE.DROPTABLE) {
        	collect_mail_item(false);
		}
	}

    void add_resource(UserData.ResourceType resType, int itemQuantity, bool save) {
        // The entry is removed and the window rebuilt before the resource is added, and then the
        // game saves only if asked.
        UserData.mailBoxData.RemoveAt(slotCtr);
        remove_reference(false);
        UserData.add_resource(resType, itemQuantity, true);
        if (save) {
            AmazonCognitoServices.SavePlayerData(true);
        }
    }
}
