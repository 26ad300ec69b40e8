/*
 * Animates an experience bar. start_level_up_effect shows the gain and sets the start ratio,
 * target and number of level-ups, then starts a coroutine. The coroutine raises the ratio by
 * barChangeRate per second. While level-ups remain, each time the ratio reaches 1 it resets to 0,
 * shows the level-up text and replays the effect. The loop ends when no level-ups remain and the
 * target is reached.
 */
using UnityEngine;
using System.Collections;
using TMPro;
public class SmallCardLevelUpEffect : MonoBehaviour
{
	private int levelUpCtr = 0;
	private float curLevelRatio = 0.0f;
	private float targetLevelRatio = 0.0f;

    public CustomBarModifier progressBar;
	public GameObject levelUpEffect;
	public float barChangeRate;
	public GameObject levelUpText;

	public TextMeshProUGUI expGainDisplay;

	IEnumerator experience_bar_progress()
	{
		// Example: start 0.8, target 0.3, one level-up. The bar fills to 1, wraps to 0, then runs
		// until it reaches at least 0.3.
		while (levelUpCtr > 0 || curLevelRatio < targetLevelRatio)
		{
			curLevelRatio += barChangeRate * Time.deltaTime;
			if (curLevelRatio >= 1.0f && levelUpCtr > 0)
			{
				CustomLogData.add_new_log("Start level up animation effect!");
				expGainDisplay.gameObject.SetActive(false);
				levelUpText.SetActive(true);
				curLevelRatio = 0.0f;
				levelUpCtr--;

				if (levelUpEffect != null)
				{
					levelUpEffect.SetActive(false);
					// Turning the object off and on again restarts it for each level gained.
					levelUpEffect.SetActive(true);
				}
			}

			progressBar.update_bar(curLevelRatio);

			yield return null;
		}

		// The last frame's step can pass the target, so the ratio is clamped back to it.
		if (curLevelRatio > targetLevelRatio)
		{
			curLevelRatio = targetLevelRatio;
			progressBar.update_bar(curLevelRatio);
		}
	}

	public void start_level_up_effect(int levelUpCtrIn, float initRatio, float targetRatio, int expGain)
	{
		expGainDisplay.gameObject.SetActive(true);
		expGainDisplay.text = "+" + expGain.ToString();

		levelUpCtr = levelUpCtrIn;
		curLevelRatio = initRatio;
		progressBar.update_bar(initRatio);
		targetLevelRatio = targetRatio;

		// The object must be active before StartCoroutine, since Unity cannot start coroutines on
		// inactive objects.
		gameObject.SetActive(true);

		StartCoroutine(experience_bar_progress());
	}
}
