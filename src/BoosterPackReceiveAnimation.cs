/*
 * Reveals the cards from a booster pack one at a time. initialize_card_display stores the IDs,
 * disables the screen button, hides every slot, prepares one small card per ID and starts a
 * coroutine. The coroutine pops the card at the current index in, waits, and may hand the unit to
 * NewCardObtainedScreen. It waits while that screen is active, then starts itself again for the
 * next index. When the index reaches the count, the button is enabled again. Holder children and
 * smallCardDisplays are indexed in parallel, so both need at least as many entries as IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BoosterPackReceiveAnimation : MonoBehaviour {

    public Button boosterScreenButton;
    public GameObject cardHolder;
    public List<SmallCardDisplay> smallCardDisplays;
	string[] tanksObtained;

	public static bool unlockAnimationActive = false;
	bool animationStartSequence = false;

	/// <summary>
	/// Loops over the holder's child count but also indexes smallCardDisplays, so the list must be
	/// at least that long.
	/// </summary>
	void disable_all_card_display()
	{
		for (int i = 0; i < cardHolder.transform.childCount; i++)
		{
			cardHolder.transform.GetChild(i).gameObject.SetActive(false);
            smallCardDisplays[i].gameObject.SetActive(false);
		}
	}

	public void initialize_card_display(string[] tankObtainedID)
	{
		tanksObtained = tankObtainedID;
        boosterScreenButton.enabled = false;
		gameObject.SetActive(true);

		disable_all_card_display();

		int cardsUnlocked = tankObtainedID.Length;
		for(int i = 0; i < tankObtainedID.Length; i++)
		{
            cardHolder.transform.GetChild(i).gameObject.SetActive(true);
            // A deck index of -2 makes SmallCardDisplay show only the unit's static data and read
            // no save entry.
            smallCardDisplays[i].initialize_unit_card(UnitDictionary.unitDictionaryRef.get_unit_data(tankObtainedID[i]), 1, -2, 0);
            smallCardDisplays[i].GetComponent<Button>().enabled = false;
            // Disabling the component stops its per-frame Update from reading save data through
            // cardCtr 0.
            smallCardDisplays[i].enabled = false;
		}

		animationStartSequence = true;

		StartCoroutine(start_animation_sequence(0, cardsUnlocked));
	}

	/// <summary>
	/// Each step ends by starting a new coroutine for index + 1 rather than looping, so one card is
	/// handled per call.
	/// </summary>
	IEnumerator start_animation_sequence(int cardRefDisplay, int cardsUnlocked)
	{
		if(cardRefDisplay < cardsUnlocked)
		{
            smallCardDisplays[cardRefDisplay].gameObject.SetActive(true);

            smallCardDisplays[cardRefDisplay].transform.parent.GetComponent<ObjectScalePopper>().start_pop(
                smallCardDisplays[cardRefDisplay].transform.parent.gameObject,
                smallCardDisplays[cardRefDisplay].transform.parent.localScale,
                1.1f, 0.3f);
			
			// Waits the same 0.3 seconds passed to start_pop, so the pop finishes before any
			// new-card screen appears.
			float timer = 0.3f;
			while(timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if(!UserData.CheckTankObtained(tanksObtained[cardRefDisplay], true))
			{
				Debug.Log("Displaying: " + tanksObtained[cardRefDisplay]);
				NewCardObtainedScreen.unitObtainedData = UnitDictionary.unitDictionaryRef.get_unit_data(tanksObtained[cardRefDisplay]);
			}
			
			// Yields one frame before polling ScreenActive, so polling starts on the frame after
			// the assignment above.
			yield return null;

            while(NewCardObtainedScreen.ScreenActive)
            {
                yield return null;
            }

			StartCoroutine(start_animation_sequence(cardRefDisplay + 1, cardsUnlocked));
		}
		else
		{
            boosterScreenButton.enabled = true;
			animationStartSequence = false;
		}
	}

	void Start () 
	{
	}

	void Update () 
	{
	}
}
