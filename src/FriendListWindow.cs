/*
 * Shows the friend list held by FriendWindow four entries to a page. initialize_display_window
 * reads the list, shows the count against a cap of 20, works out the page count, and then shows
 * either the first page or the no-friends notice. The page buttons step curPageNumber and redraw.
 * Each redraw destroys the old cards and creates up to four new FriendDisplay cards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class FriendListWindow : MonoBehaviour
{
	public FriendWindow friendWindowAcc;

	public GameObject friendDisplayPrefab;
	public GameObject friendListHolder;

	public TextMeshProUGUI friendCountDisplay;
	public GameObject leftButtonObj, rightButtonObj;

    public GameObject noFriendDisplay;
	int curPageNumber;
	int maxPageCount = 1, friendCount;

    List<FriendWindow.LocalUserFriendData> frList;

	/// <summary>
	/// Hides the left arrow on the first page and the right arrow on the last page; with a single
	/// page both arrows are hidden.
	/// </summary>
	void set_pages()
	{
		if (curPageNumber == 0)
		{
			leftButtonObj.SetActive(false);
		}
		else
		{
			leftButtonObj.SetActive(true);
		}
		if (curPageNumber == maxPageCount - 1)
		{
			rightButtonObj.SetActive(false);
		}
		else
		{
			rightButtonObj.SetActive(true);
		}
	}

    public void initialize_display_window()
    {
		// An exception raised while building the list is reported to the server with the user's
		// name rather than passed on.
		try
		{
			empty_slot();
			//Initialize List
			frList = friendWindowAcc.friendList;
			//Get friend count
			if (frList != null)
			{
				friendCount = frList.Count;
			}
			else
			{
				friendCount = 0;
			}

			friendCountDisplay.text = "Friends: " + friendCount + "/20";
			if (friendCount >= 20)
			{
				friendCountDisplay.text += " (FULL)";
			}
			//Get max page
			curPageNumber = 0;
			// Integer division plus one for a partial page: 9 friends gives 2 + 1 = 3 pages, and 8
			// gives 2. With no friends the count is raised to 1 so that a page 0 still exists.
			maxPageCount = friendCount / 4;
			if (friendCount % 4 > 0 || friendCount == 0)
			{
				maxPageCount += 1;
			}
			Debug.Log(maxPageCount);
			//Update Page
			set_pages();
			//Display tanks while looping 4 times.
			if (friendCount > 0)
			{
                noFriendDisplay.SetActive(false);
                display_tank();
			}
            else
            {
                noFriendDisplay.SetActive(true);
            }
		}
		catch(Exception e)
		{
			WCFServerConnection.EXCEPTION_send_exception_msg(UserData.userName, "Exception while displaying shit.", e);
		}
    }

    void empty_slot()
    {
        for(int i = 0; i < friendListHolder.transform.childCount; i++)
        {
            Destroy(friendListHolder.transform.GetChild(i).gameObject);
        }
    }
    //display the friend element
    public void display_tank()
    {
        empty_slot();
		//Loop 4 times, each time starting from acc
        for(int i = 0, acc = curPageNumber * 4; acc < friendCount && i < 4; acc++, i++)
        {
			//Create friend display, and send appropritate data inside.
			GameObject friendDisp = Instantiate(friendDisplayPrefab);
			friendDisp.transform.SetParent(friendListHolder.transform);
			friendDisp.transform.localScale = new Vector3(1, 1, 1);
			friendDisp.GetComponent<FriendDisplay>().initialize_friend_display(frList[acc], friendWindowAcc);
        }
		//Update Page
		set_pages();
    }
    //decrease page index and display
    public void page_flip_left()
    {
        // Relies on set_pages hiding leftButtonObj on page 0 and rightButtonObj on the last page
        // to keep the index in range.
        curPageNumber--;
        display_tank();
    }
    //increase page index and display
    public void page_flip_right()
    {
        curPageNumber++;
        display_tank();
    }
}
