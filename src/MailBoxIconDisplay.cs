/*
 * Each frame, shows the icon only while any mail is stored.
 */
using UnityEngine;

public class MailBoxIconDisplay : MonoBehaviour {

	public GameObject iconDisplay;

    void Update () {
		iconDisplay.SetActive(UserData.mailBoxData.Count > 0);
	}
}
