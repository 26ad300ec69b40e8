/*
 * One pending friend request row. It shows the requester's ID, tank card and last login text, and
 * remembers its index in the parent's request list. Reject sends the rejection, then removes the
 * entry and rebuilds at once. Accept waits for the server's confirmation ID, and only a result of
 * 0 removes the entry and rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PendingRequestDisplay : MonoBehaviour {

	public TextMeshProUGUI userName;
    public TextMeshProUGUI dateDisplay;

    public SmallCardDisplay smallCardDisplay;

    public GameObject friendRequestFailedMsg;
    PendingRequestWindow parentWindow;
    int slotRef;

	public void intialize_pending_fr_req_display(FriendWindow.LocalUserFriendData frData, PendingRequestWindow parentWindowInput, int slotRefInput) {
        slotRef = slotRefInput;
        parentWindow = parentWindowInput;

        userName.text = frData.userID;

        Debug.Log(frData.tankID);
		smallCardDisplay.initialize_unit_card(UnitDictionary.unitDictionaryRef.get_unit_data(frData.tankID), frData.tankLevel, -2, 0);

        // lastLoginTime is shown as it is stored, with no date formatting.
        dateDisplay.text = frData.lastLoginTime;
    }
    
    public void reject_friend_data() {
        WCFServerConnection.RejectFriendRequest(userName.text);
        parentWindow.remove_slot(slotRef);
        parentWindow.initialize_request_window();
    }

    public void accept_friend_data() {
        StartCoroutine(accept_friend_request());
    }

    IEnumerator accept_friend_request() {
        WCFServerConnection.ConfirmFriendRequest(userName.text);
        
        // Polls once per frame until a confirmation ID arrives.
        while(string.IsNullOrEmpty(WCFServerConnection.friendConfirmID)) {
            yield return null;
        }

		if(WCFServerConnection.confirmResult == 0) {
            // Flags the friend list as changed after a successful accept.
            FriendWindow.listModified = true;
            parentWindow.remove_slot(slotRef);
            parentWindow.initialize_request_window();
        }
        else {
            // On failure the row stays in place, so the request can be tried again.
            Debug.Log("Friend accept failed with " + WCFServerConnection.confirmResult);
		}
    }
}
