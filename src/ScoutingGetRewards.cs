using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Animated reward screen shown after a scouting run. Amounts are copied from the handler in
/// initialize, and the handler's found-item list is emptied once the icons have been shown.
/// </summary>
public class ScoutingGetRewards : MonoBehaviour
{

    public PopupHandler     blackBG;
    public Image            fullPortrait;
    public TransformSlider  portraitSlider;
    public TransformSlider  oilObj;
    public TransformSlider  metalObj;
    public TransformSlider  currencyObj;
    public TransformSlider  coreObj;
    public TransformSlider  expObj;
    public TextMeshProUGUI  oilNum;
    public TextMeshProUGUI  metalNum;
    public TextMeshProUGUI  currencyNum;
    public TextMeshProUGUI  coreNum;
    public TextMeshProUGUI  expNum;
    public ObjectScalePopper[] itemObj;
    public AudioSource      victoryJingle;
    public AudioSource      woosh;
    public AudioSource      itemImpact;
    public TransformSlider  missionCompleteText;
    public GameObject       portraitParticles;
    public GameObject       itemParticles;

    private bool isBusy;
    private int oilAmt;
    private int metalAmt;
    private int currencyAmt;
    private int coreAmt;
    private int experienceAmt;

    public void initialize(ScoutingUnitHandler scoutInfo)
    {
        //Get the items found
        oilAmt = scoutInfo.totalOilFound;
        metalAmt = scoutInfo.totalMetalFound;
        currencyAmt = scoutInfo.totalCurrencyFound;
        coreAmt = scoutInfo.totalCoresFound;
        experienceAmt = scoutInfo.totalExperienceGain;

        //Set the main portrait image
        fullPortrait.sprite = scoutInfo.fullImage;

        //Get rid of the resource panel temporarily
        UIScreenSwapper.ResourceCanvasSwitchModify(false);

        //Start the initialization of the screen
        StartCoroutine(initialize_rewards(scoutInfo));
    }

    public void close_rewards()
    {
        // isBusy stays true for the whole opening and closing sequences, so a close request during
        // either is dropped, not queued.
        if (!isBusy)
        {
            StartCoroutine(close_screen());
        }
    }

	private IEnumerator initialize_rewards(ScoutingUnitHandler scoutInfo)
    {
        //Prevent the player from closing this early by clicking multiple times
        isBusy = true;

        //Bring up the black background
        blackBG.ActivateObject();

        //Wait until the background is set
        yield return new WaitForEndOfFrame();
        // The portrait waits for the background fade to finish so it never slides in over a
        // half-faded screen.
        while (blackBG.fadingIn || blackBG.fadingOut)
        {
            yield return null;
        }

        //Slide in the main portrait image
        portraitSlider.slide_in();

        //Turn on the mission completes header image
        missionCompleteText.slide_in();

        //Slide in the experience gained
        expObj.slide_in();

        //Start the number progression bars
        StartCoroutine(count_up_number(expNum, experienceAmt));

        //Play a waoosh sound
        woosh.Play();

        //Wait until the portrait image is done sliding in
        yield return new WaitForEndOfFrame();
        // The jingle and sparkles start only once the portrait has stopped moving, so the sparkles
        // spawn at its resting position.
        while (portraitSlider.slideIn || portraitSlider.slideOut)
        {
            yield return null;
        }

        //Play some nice victory music
        victoryJingle.Play();

        //Spawn some sparkles around the portrait image
        GameObject portraitStars = Instantiate(portraitParticles);
        portraitStars.transform.position = portraitSlider.transform.position;

        //Start sliding the items in one at a time
        oilObj.slide_in();
        StartCoroutine(count_up_number(oilNum, oilAmt));
        yield return new WaitForSeconds(.3f);
        metalObj.slide_in();
        StartCoroutine(count_up_number(metalNum, metalAmt));
        yield return new WaitForSeconds(.3f);
        currencyObj.slide_in();
        StartCoroutine(count_up_number(currencyNum, currencyAmt));
        yield return new WaitForSeconds(.3f);
        coreObj.slide_in();
        StartCoroutine(count_up_number(coreNum, coreAmt));
        yield return new WaitForSeconds(.2f);

        //Make the item icons visible
        for (int i = 0; i < scoutInfo.itemsFoundList.Count; i++)
        {
            // itemObj needs at least as many entries as itemsFoundList, since both are indexed by
            // the same i.
            itemObj[i].gameObject.SetActive(true);
            itemObj[i].GetComponent<Image>().sprite = scoutInfo.itemsFoundList[i];
            itemObj[i].start_pop(itemObj[i].gameObject, itemObj[i].transform.localScale, 1.1f, .3f);
            //Display found item particle
            GameObject itemFlash = Instantiate(itemParticles);
            itemFlash.transform.position = itemObj[i].transform.position;
            itemImpact.Play();
            yield return new WaitForSeconds(.3f);
        }

        //Clear the list for future use
        scoutInfo.itemsFoundList.Clear();

        //Allow the player to close this if needed
        isBusy = false;

        yield return null;
    }

    private IEnumerator close_screen()
    {
        isBusy = true;

        //Make sure all the item buttons are down
        for (int i = 0; i < itemObj.Length; i++)
        {
            // Only visible icons are hidden, each with a 0.05s gap, so a run with no items goes
            // straight to sliding out.
            if (itemObj[i].gameObject.activeSelf)
            {
                itemObj[i].gameObject.SetActive(false);
                yield return new WaitForSeconds(.05f);
            }
        }

        //Slide out the other items
        coreObj.slide_out();
        yield return new WaitForSeconds(.2f);
        currencyObj.slide_out();
        yield return new WaitForSeconds(.2f);
        missionCompleteText.slide_out();
        portraitSlider.slide_out();
        expObj.slide_out();
        metalObj.slide_out();
        yield return new WaitForSeconds(.2f);
        oilObj.slide_out();
        yield return new WaitForSeconds(.2f);

        //Clear the blackbackground out
        blackBG.DeactivateObject();

        //Wait until the BG is gone
        while (blackBG.fadingIn || blackBG.fadingOut)
        {
            yield return null;
        }

        // isBusy clears only after the fade ends, so a new close cannot start while the background
        // is still animating.
        isBusy = false;

        //Bring back the resource panel
        UIScreenSwapper.ResourceCanvasSwitchModify(true);
    }

    private IEnumerator count_up_number(TextMeshProUGUI textObj, int total)
    {
        // The count-up takes at most about 100 frames. For total 250 the step is 3, so 84 frames
        // reach 252. A total of 0 or less gives no steps and shows the total directly.
        int increment = Mathf.CeilToInt((float)total / 100f);
        int currNum = 0;
        while(currNum < total)
        {
            currNum += increment;
            textObj.text = currNum.ToString();
            yield return new WaitForEndOfFrame();
        }

        // The last step can overshoot, so the exact total is written at the end.
        currNum = total;
        textObj.text = currNum.ToString();
        yield return null;
    }
}
