/*
 * One friend card, set up in one of two modes. List mode keeps the delete button and slides in the
 * last-played panel. Battle mode hides the delete button and the login display and lets the player
 * borrow the friend's tank. Both modes look up the unit by tank ID to fill the sprites and text.
 * Deletion hands this card to FriendWindow.delete_popup; send_friend_delete_req then waits for the
 * server and reloads the friend data.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendDisplay : MonoBehaviour
{
	public Image unitType;
	public Image unitPortrait;
	public TMPro.TextMeshProUGUI userName;
	public Image unitRarity;
	public TMPro.TextMeshProUGUI unitName;
	public TMPro.TextMeshProUGUI levelDisplay;
    public TMPro.TextMeshProUGUI dateStamp;

	public Sprite[] tankTypeSprite;
	public Sprite[] raritySprite;
    

    public GameObject loginDisplay;
	public FriendWindow frWindow;
    public TransformSlider lastPlayedCanvas;

	public Button deleteButton;
	public Button friendSelection;

	/// <summary>
	/// Set only by initialize_friend_battle_display, so take_friend_to_battle needs that method to
	/// have run first.
	/// </summary>
	FriendWindow.LocalUserFriendData frDat;
	FriendTankRentWindow frTankWindow;

	public void initialize_friend_display(FriendWindow.LocalUserFriendData friendRawData, FriendWindow frWindowInput)
	{
		friendSelection.interactable = false;
		frWindow = frWindowInput;
		userName.text = friendRawData.userID;
        UnitData friendUnit = UnitDictionary.unitDictionaryRef.get_unit_data(friendRawData.tankID);
        // tankType is cast to int to index tankTypeSprite, and rarity 1 maps to raritySprite[0],
        // so both arrays must be ordered to match these values.
        unitType.sprite = tankTypeSprite[(int)friendUnit.myData.tankType];
		unitName.text = friendUnit.myData.unitName;
		unitPortrait.sprite = friendUnit.TankCardSprite;
		unitRarity.sprite = raritySprite[friendUnit.myData.rarity - 1];
        levelDisplay.text = friendRawData.tankLevel.ToString();
        dateStamp.text = friendRawData.lastLoginTime;

        lastPlayedCanvas.slide_in();
	}

	public void initialize_friend_battle_display(FriendWindow.LocalUserFriendData friendRawData, FriendTankRentWindow frTankRentWindowInput)
	{
		frDat = friendRawData;
		deleteButton.gameObject.SetActive(false);
		userName.text = friendRawData.userID;
        UnitData friendUnit = UnitDictionary.unitDictionaryRef.get_unit_data(friendRawData.tankID);
        unitType.sprite = tankTypeSprite[(int)friendUnit.myData.tankType];
        unitName.text = friendUnit.myData.unitName;
        unitPortrait.sprite = friendUnit.TankCardSprite;
        unitRarity.sprite = raritySprite[friendUnit.myData.rarity - 1];
        levelDisplay.text = friendRawData.tankLevel.ToString();
		frTankWindow = frTankRentWindowInput;
        loginDisplay.gameObject.SetActive(false);
        dateStamp.text = friendRawData.lastLoginTime;
	}

	public void take_friend_to_battle()
	{
		// Builds a tank save entry from the friend's tank ID and level and stores it in
		// PlayerLogic.friendTankData before the battle starts.
		PlayerLogic.friendTankData = UserData.create_new_tank(frDat.tankID, frDat.tankLevel);
		frTankWindow.start_battle_sequence();
	}

	public void initialize_delete_req()
	{
		frWindow.delete_popup(this);
	}
	public void send_friend_delete_req()
	{
		//Start coroutine
		StartCoroutine(delete_friend());
	}
	IEnumerator delete_friend()
	{
		// The name sent comes from the userName label, which both initializers fill with the
		// friend's userID.
		WCFServerConnection.DeleteFriendRequest(userName.text);
		// Polls once per frame until deleteID is null or empty, then waits one more frame before
		// flagging the list as modified and reloading it.
		while (!string.IsNullOrEmpty(WCFServerConnection.deleteID))
		{
			yield return null;
		}
		yield return null;
		//Reset the data
		FriendWindow.listModified = true;
		frWindow.initialize_friend_data();
	}
}
