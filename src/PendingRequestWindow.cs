/*
 * Rebuilds one PendingRequestDisplay for each entry in friendWindow.friendReqList and passes each
 * its list index. remove_slot deletes by that index, and the display calls
 * initialize_request_window right after, so every index matches the shorter list.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PendingRequestWindow : MonoBehaviour {

    public GameObject pendingReqWinPrefab;
    public GameObject displayHolder;

    public FriendWindow friendWindow;

    private void delete_existing_window() {
        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs.
        for(int i = 0; i < displayHolder.transform.childCount; i++) {
            Destroy(displayHolder.transform.GetChild(i).gameObject);
        }
	}
    
    public void initialize_request_window() {
		List<FriendWindow.LocalUserFriendData> requestList = friendWindow.friendReqList;
        int requestCount = requestList.Count;
        
        delete_existing_window();
        
        for(int i = 0; i < requestCount; i++) {
            GameObject fr_req_pend_window = Instantiate(pendingReqWinPrefab);
            fr_req_pend_window.transform.SetParent(displayHolder.transform);
            // Local position and scale are reset after parenting, so each row sits at the holder's
            // origin at unit scale.
            fr_req_pend_window.transform.localPosition = new Vector3(0f, 0f, 0f);
            fr_req_pend_window.transform.localScale = new Vector3(1, 1, 1);
            fr_req_pend_window.GetComponent<PendingRequestDisplay>().
            intialize_pending_fr_req_display(requestList[i], this, i);
		}
	}

    public void remove_slot(int slotRef) {
        friendWindow.friendReqList.RemoveAt(slotRef);
    }
}
