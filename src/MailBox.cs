/*
 * Stores incoming mail in UserData.mailBoxData and builds the mailbox list from it.
 * initialize_mailbox clears the holder, then creates a MailBoxGiftSlotObj for each entry that fits
 * the current view and has a recognised item or drop-table type, passing each slot its list index.
 * Slots remove their entry by that index and then call initialize_mailbox again, so the list is
 * rebuilt after every collection. toggle_ui flips between the gift and message views and rebuilds.
 */
using UnityEngine;

public class MailBox : MonoBehaviour {

    public GameObject mailBoxGiftSlotObj;
    public GameObject mailBoxWindowHolder;

    public GameObject giftInstruction;
    public GameObject messageInstruction;
    public GameObject giftIcon;
    public GameObject messageIcon;

    int slotDisplayCtr;

    bool showGift = true;

    public static void receive_mail(MailBoxData inputData) {
	}

    //0: Tank Unlock
    //1: Item Unlock
    //2: Resource
    //3: Random Resource (Use only One string)
    //4: Drop Table (using original.)
    public static void receive_mail(string title, string msg, string item, int quantity, bool saveData) {
        // A year of 9999 is what the slot shows as "Never", so mail created here does not expire.
        MailBoxData newData = new MailBoxData {
            msgTitle = title,
            msgContent = msg,
            expDate = new System.DateTime(9999, 1, 1),
            itemContent = item,
            itemQuantity = quantity.ToString(),
            itemType = 0
        };

        UserData.mailBoxData.Add(newData);
                
        // Saves only when asked and when unlockAllTiles is off.
        if(!GameData.unlockAllTiles && saveData) {
            AmazonCognitoServices.SavePlayerData(true);            
		}
    }

    public static void receive_mail(MailBoxData mailData, bool saveData) {
        
        UserData.mailBoxData.Add(mailData);
        
        if (saveData) {
            AmazonCognitoServices.SavePlayerData(true);
        }
	}

    public void clear_window() {
        for(int i = 0; i < mailBoxWindowHolder.transform.childCount; i++) {
            Destroy(mailBoxWindowHolder.transform.GetChild(i).gameObject);
        }
	}

    public void get_all_mail_box() {
        // Goes from the last child down, so removing a higher list index does not shift the
        // indices held by slots still to be visited. Rebuilt slots are appended after the
        // originals, so GetChild(i) still reaches an original slot.
        for(int i = mailBoxWindowHolder.transform.childCount - 1; i >= 0; i--) {
            GameObject giftSlot = mailBoxWindowHolder.transform.GetChild(i).gameObject;
            giftSlot.GetComponent<MailBoxGiftSlotObj>().auto_collect_mail();
		}

        // The auto-collect passes save as false, so one save here covers every collected item.
        AmazonCognitoServices.SavePlayerData(true);
    }

    public bool check_valid_item(string inputData) {
        // Both lookups run before the fixed-ID checks. Five fixed IDs, any known unit and any
        // known item are valid.
        UnitData tankRef = UnitDictionary.unitDictionaryRef.get_unit_data(inputData);
        Item itemRef = ItemDictionary.curItemDictionary.find_item_by_ID(inputData);

        if(inputData == "OIL") {
            return true;
		}

        if(inputData == "METAL") {
            return true;
        }

        if(inputData == "CURRENCY") {
            return true;
        }

        if(inputData == "CORES") {
            return true;
        }

        if(inputData == "BLUEPRINT") {
            return true;
        }

        if(tankRef != null) {
            return true;
		}

        if(itemRef != null) {
            return true;
		}

        return false;
	}

    public void initialize_mailbox() {
        giftIcon.SetActive(false);
        messageIcon.SetActive(false);

        clear_window();

        slotDisplayCtr = 0;

        for(int i = 0; i < UserData.mailBoxData.Count; i++) {

            // Rewrites the stored ID in place so it matches the "CORES" checks in this class and
            // in the slot.
            if(UserData.mailBoxData[i].itemContent == "CORE") {
                UserData.mailBoxData[i].itemContent = "CORES";
			}

            // In the gift view only entries with item content pass; in the message view only
            // entries with empty item content pass.
            if(showGift != string.IsNullOrEmpty(UserData.mailBoxData[i].itemContent)) {
                //Check if it is an exception like OIL, METAL, CURRENCY 
				//Also check if its a tank data.
                if(check_valid_item(UserData.mailBoxData[i].itemContent) || UserData.mailBoxData[i].itemType == (int)GDEventEntry.REWARD_TYPE.DROPTABLE) {
                    Debug.Log("Mailbox obj created!");

                    GameObject giftSlot = Instantiate(mailBoxGiftSlotObj);
			        giftSlot.transform.SetParent(mailBoxWindowHolder.transform);
			        giftSlot.transform.localScale = new Vector3(1f, 1f, 1f);
			        // Sets the world position to zero after parenting; the layout group controls
			        // the final placement.
			        giftSlot.transform.position = new Vector3(0f, 0f, 0f);

			        giftIcon.SetActive(true);

                    // Counts the slots created, for the icon check below.
                    slotDisplayCtr++;
			        giftSlot.GetComponent<MailBoxGiftSlotObj>().initialize_gift_slot(i, UserData.mailBoxData[i], this);
                    continue;
				}
            }
		}

        if(showGift) {
            messageIcon.SetActive(false);
		}
        else {
			// In the message view, the gift icon shows when some entries got no slot. For example,
			// with 5 entries and 2 slots it is on.
			giftIcon.SetActive((UserData.mailBoxData.Count - slotDisplayCtr) > 0);
		}
    }

    public void toggle_ui() {
        showGift = !showGift;
        
        if(showGift) {
            giftInstruction.SetActive(true);
            messageInstruction.SetActive(false);        
		}
        else {
            messageInstruction.SetActive(true);
            giftInstruction.SetActive(false);        
		}
        
        initialize_mailbox();
    }
}
