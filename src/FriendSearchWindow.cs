/*
 * Sends a friend request for the typed name once it is known to be neither an existing friend nor
 * the player's own name. It then waits for the server result and opens the matching popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendSearchWindow : MonoBehaviour
{
	public Text nameInput;
	public GameObject userNotExistPopup;
	public GameObject userMaxFriendPopup;
	public GameObject unknownFailurePopup;
	public GameObject requestSuccessPopup;
    public GameObject friendExistsPopup;
    public GameObject friendUrSelfPopup;
	//listener to the user
	public FriendWindow friendWindowAcc;
	
	IEnumerator send_fr_request()
	{
		WCFServerConnection.SendFriendRequest(nameInput.text);
		// requestResult stays at -1 while the request is pending. A result of 0 opens the success
		// popup, 1 the max-friends popup, 2 the unknown-failure popup and 3 the user-not-found
		// popup; any other value opens nothing.
		while(WCFServerConnection.requestResult == -1)
		{
			yield return null;
		}

		if(WCFServerConnection.requestResult == 1)
		{
			userMaxFriendPopup.SetActive(true);
		}
		if(WCFServerConnection.requestResult == 2)
		{
			unknownFailurePopup.gameObject.SetActive(true);
		}
		if(WCFServerConnection.requestResult == 3)
		{
			userNotExistPopup.gameObject.SetActive(true);
		}
		if(WCFServerConnection.requestResult == 0)
		{
			requestSuccessPopup.SetActive(true);
		}
	}
	public void send_friend_request()
	{
        // Requires friendList to be non-null. The match is on exact userID text.
        if (friendWindowAcc.friendList.FindIndex(x => x.userID == nameInput.text) < 0 && UserData.userName != nameInput.text)
        {
            StartCoroutine(send_fr_request());
        }
        else if(UserData.userName == nameInput.text)
        {
            friendUrSelfPopup.SetActive(true);
        }
        else
        {
            friendExistsPopup.SetActive(true);
        }
	}
}
