/*
 * Shows the icon on start only when a friend request is available.
 */
using UnityEngine;

public class FriendIdentityIcon : MonoBehaviour {
    public GameObject displayIcon;

    void Start()
    {
        displayIcon.SetActive(WCFServerConnection.FRIEND_GetFriendReqAvailable());
    }
}
