/*
 * Plays the upgrade sequence started by UpgradeScreen.kill_cards. initialize_cards stores the
 * bar's start and end ratios and levels, resets the level-up effects and starts SpawnCards. Each
 * consumed tank's card pops and flies via FlyToCenter into the center piece. The first card to
 * arrive shakes the piece and starts MoveXPBar unless a tap already did. speed_up is the tap
 * handler, and barMoving, XPBarMoved and tapCount are shared between it and the coroutines so the
 * bar runs only once and the screen closes only after it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradingAnimation : MonoBehaviour {
    //Particle stuff
    public float cardAcceleration;

    /// <summary>
    /// The largest per-axis offset used by Shake while the damper is at full strength.
    /// </summary>
    public float shakeMagnitude;

    public ObjectScalePopper popper;

    //Bar stuff
    float startRatio;
    float endRatio;

    int startLevel;
    int endLevel;

    /// <summary>
    /// Set when MoveXPBar finishes. Closing is allowed only once this is true, and initialize_cards
    /// resets it.
    /// </summary>
    bool XPBarMoved = false;
    public GameObject particleCardSpawn;
    public GameObject particleStars;

    public GameObject particleLevelup;

    public AudioSource sfxLevel;

    public Image mainPortrait;

    /// <summary>
    /// SpawnCards uses cards[i] for list entry i, so the pool needs at least as many objects as
    /// tanks consumed in one upgrade, which UpgradeScreen caps at 10.
    /// </summary>
    public List<GameObject> cards;
    public GameObject centerPiece;
    public CustomBarModifier bar;

    public TextMeshProUGUI levelText;

	public GameObject levelUp;

    bool barMoving = false;
    Vector3 originalScale;
    Vector3 centerPiecePos;
    /// <summary>
    /// Becomes 1 when a tap starts the bar or when MoveXPBar ends. While it is 0 and the bar is
    /// already moving, taps do nothing.
    /// </summary>
    int tapCount;

    public UpgradeScreen upgradeScreen;
    List<UserData.TankSaveData> killList = new List<UserData.TankSaveData>();

    public void initialize_cards(UserData.TankSaveData mainCard, List<UserData.TankSaveData> list, 
        float startRatioIn, float endRatioIn, int startLevelIn, int endLevelIn){
        startRatio =startRatioIn;
        endRatio = endRatioIn;
        startLevel =startLevelIn;
        endLevel = endLevelIn;
		
		barMoving = false;

        particleLevelup.SetActive(false);
		levelUp.SetActive(false);
        
        UnitData tankData = UnitDictionary.unitDictionaryRef.get_unit_data(mainCard.tankID);
        levelText.text = "Lv. " + mainCard.level;
        mainPortrait.sprite = tankData.TankPortraitXL;
        // FlyToCenter pops the portrait from this stored scale rather than its current one, and
        // Shake always returns the piece to centerPiecePos.
        originalScale = mainPortrait.transform.localScale;
        centerPiecePos = centerPiece.transform.position;

        bar.update_bar(startRatio);
        
        XPBarMoved = false;
        this.gameObject.SetActive(true);
        StartCoroutine(SpawnCards(list));
    }

    /// <summary>
    /// The first tap starts the bar early if no card has done so yet. A tap after the bar has
    /// finished hides the animation and rebuilds the upgrade screen.
    /// </summary>
    public void speed_up(){
        if(tapCount == 0 && !barMoving){
            barMoving = true;
            StartCoroutine(MoveXPBar());

            tapCount += 1;
        } else if (tapCount > 0 && XPBarMoved){
            tapCount = 0;
            this.gameObject.SetActive(false);
			
			//Back to upgradeSCreen
			upgradeScreen.reinitialize_screen();
        }
    }

    /// <summary>
    /// Launches one card every 0.1 s, then hides any pool cards left over from a larger earlier
    /// upgrade.
    /// </summary>
    IEnumerator SpawnCards(List<UserData.TankSaveData> list){
        int i = 0;
        while(i < list.Count){
            //Setup fly objects
            cards[i].SetActive(true);
            cards[i].GetComponent<UpgradeSmallDisplay>().initialize_card(list[i]);

            //Spawn card prefabs
            Instantiate(particleCardSpawn, cards[i].transform.position, Quaternion.identity);

            //Initialize popper
            popper.start_pop(cards[i], cards[i].transform.localScale, 1.4f, 0.5f);

            //Gotta do this after instantiating
            StartCoroutine(FlyToCenter(cards[i]));

            yield return new WaitForSeconds(0.1f);
            i += 1;
        }
        for(int k = i; k < cards.Count; k++){
            cards[k].SetActive(false);
        }

        yield return null;
    }

    /// <summary>
    /// Advances 0.5 per second, so a full bar takes 2 s. When the bar passes 1 it wraps to 0 and
    /// the level jumps straight to endLevel, so several level-ups show as a single wrap. Example:
    /// 0.8 at level 3 to 0.2 at level 5 fills to 1, shows level 5, then fills to 0.2. If endLevel
    /// is MAXLEVEL, the loop stops right after the wrap with the bar empty.
    /// </summary>
    IEnumerator MoveXPBar(){
        //Store speed
        float progressBarSpeed = 0.5f;
        float currentRatio = startRatio;
        int currentLevel = startLevel;

        //Raise tank bar towards final ratio
        while((currentRatio < endRatio || currentLevel < endLevel) && 
            XPBarMoved == false && currentLevel < GameData.MAXLEVEL){
            //Apply speed
            currentRatio += progressBarSpeed * Time.deltaTime;

            if(currentRatio >= 1f){
                //Clamp the current ratio set back to the beginning of the bar
                currentRatio = 0f;

                //Clamp level up as well
                currentLevel = endLevel;

                sfxLevel.Play();

				levelUp.SetActive(true);

                particleLevelup.SetActive(true);
                
                //Pop the level number
                popper.start_pop(levelText.gameObject, levelText.gameObject.transform.localScale, 1.3f, 0.5f);
                popper.start_pop(bar.gameObject, bar.gameObject.transform.localScale, 1.3f, 0.5f);
				popper.start_pop(levelUp, levelUp.transform.localScale, 3f, 0.5f);

                //Update the text
                levelText.text = "Lv. " + endLevel;
            }
            
            //Update the bar
            bar.update_bar(currentRatio);
            
            yield return new WaitForEndOfFrame();
        }

        // Lets the next tap in speed_up close the animation.
        tapCount += 1;

        XPBarMoved = true;
        yield return null;
    }

    /// <summary>
    /// After a random delay of up to 0.5 s, the card moves toward the center piece plus a random
    /// integer offset of -1 to 1 on x and y. The lerp factor t^cardAcceleration grows every frame
    /// until it passes 1 and snaps the card. Only x is tested against a 0.2 window. The card is
    /// then hidden and the center piece shaken, and its position is restored so the object can be
    /// reused.
    /// </summary>
    IEnumerator FlyToCenter(GameObject subject){
        float t = 0.3f;
        float delay = Random.Range(0f, 0.5f);

        //Original position of tank to return to
        Vector3 originalPos = subject.transform.position;

        //Offset to return to
        Vector3 offset = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), 0f);

        //Add delay for overflow
        yield return new WaitForSeconds(delay);

        //Fade screen out
        StartCoroutine(FadeScreenOut(
            3f, subject.GetComponent<CanvasGroup>()
        ));

        //Play sound
        subject.GetComponent<AudioSource>().PlayDelayed(2.4f);
        
        //While the card is not touching the middle
        while(subject.transform.position.x <= (centerPiece.transform.position + offset).x - 0.2f
        || subject.transform.position.x >= (centerPiece.transform.position + offset).x + 0.2f){
            //Keep adding towards the cube aspect
            t +=  Time.deltaTime * (Time.timeScale / 3f);
            subject.transform.position = Vector3.Lerp(subject.transform.position,
                (centerPiece.transform.position + offset), Mathf.Pow(t, cardAcceleration));
            yield return 0;
        }

        //Spawn particle
        Instantiate(particleStars, subject.transform.position, Quaternion.identity);
        
        //Turn off cube
        subject.SetActive(false);

        //Shake the center big piece
        StartCoroutine(Shake(centerPiece, 0.3f));

        //Update ratio bar as if the tank is eaten
        popper.start_pop(
            mainPortrait.gameObject, 
            originalScale, 
            1.1f, 
            0.5f);

        //Run if we're not moving the bar
        if(barMoving == false){
            barMoving = true;
            StartCoroutine(MoveXPBar());
        }

        subject.transform.position = originalPos;
        
        yield return null;
    }

    IEnumerator Shake(GameObject thing, float time)
    {
        float elapsed = 0f;
        Vector3 originalPos = centerPiecePos;
        
        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            
            // The damper stays at 1 for the first 75% of the time and then falls linearly to 0. At
            // 87.5% it gives 4 × 0.875 − 3 = 0.5, so the damper is 0.5.
            float percentComplete = elapsed / time;
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
            
            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= shakeMagnitude * damper;
            y *= shakeMagnitude * damper;
            
            thing.gameObject.transform.position = new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z);
            
            yield return null;
        }
        
        thing.gameObject.transform.position = originalPos;
    }
    
    /// <summary>
    /// Uses unscaled time, so the fade runs whatever the time scale. Alpha = 1 − (elapsed /
    /// fadeTime)², so 1.5 s of 3 s gives 0.75. After alpha drops below 0 the object is hidden and
    /// its alpha is reset to 1 for reuse.
    /// </summary>
    IEnumerator FadeScreenOut(float fadeTime, CanvasGroup menu){
		float startTime = Time.unscaledTime;
        float alpha = 1f;
		while(alpha >= 0f){
			float elapsed = Time.unscaledTime - startTime;
			alpha = 1f - Mathf.Pow((elapsed / fadeTime), 2);
			menu.alpha = alpha;
			yield return null;
		}
        menu.gameObject.SetActive(false);
        menu.alpha = 1f;
	}
}
