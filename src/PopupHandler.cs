/*
 * Fades the attached CanvasGroup in or out over fadeTime seconds of unscaled time, so it still
 * runs when the game is paused. Each fade is queued through CoroutineManager with a starter, a
 * start callback and an end callback. curState is set just before queuing. StartState and EndState
 * read it to choose the direction, so it must not change before they run. A fade-out ends with the
 * object disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (CanvasGroup))]
public class PopupHandler : MonoBehaviour {


	public float fadeTime;

	public bool fadingIn, fadingOut;

	string curState;

	public Coroutine curCoroutine;

	//Fades out canvas group
	public void DeactivateObject () {

		curState = "FADEOUT";
		CoroutineManager.AddNewCoroutine(DeactivateObjectStarter, StartState, EndState, fadeTime);

	}

	public Coroutine DeactivateObjectStarter () {

		return StartCoroutine(FadeScreenOut());

	}

	public void EndState() {


		// Any exception while setting the final alpha or deactivating is caught and ignored.
		try {
			CanvasGroup myCanvasGroup = GetComponent<CanvasGroup>();
			if (curState == "FADEOUT") {

				fadingOut = false;
				myCanvasGroup.alpha = 0f;
				myCanvasGroup.gameObject.SetActive(false);

			} else {

				fadingIn = false;
				myCanvasGroup.alpha = 1f;

			}
		} catch {

		}

	}


	public void ActivateObject () {

		// Activated first because a coroutine cannot start on an inactive object.
		gameObject.SetActive(true);

		curState = "FADEIN";
		CoroutineManager.AddNewCoroutine(ActivateObjectStarter, StartState, EndState, fadeTime);

	}

	public Coroutine ActivateObjectStarter() {

		return StartCoroutine(FadeScreenIn());

	}

	public void StartState() {

		CanvasGroup myCanvasGroup = GetComponent<CanvasGroup>();

		if (curState == "FADEOUT") {
			
			fadingIn = false;
			fadingOut = true;
			myCanvasGroup.alpha = 1f;

		} else {
			
			fadingIn = true;
			fadingOut = false;
			myCanvasGroup.alpha = 0f;
			
		}

	}


	public IEnumerator FadeScreenOut() {

		float startTime = Time.unscaledTime;	

		CanvasGroup menu = GetComponent<CanvasGroup>();
		menu.alpha = 1f;

		while(Time.unscaledTime < startTime + fadeTime) {

			float elapsed = Time.unscaledTime - startTime;
			// With fadeTime 0.5 and 0.25 s elapsed, alpha is 0.5; the last frame may stop slightly
			// above 0.
			float alpha = 1f - (elapsed/fadeTime);
			menu.alpha = alpha;

			yield return null;

		}
	}

	public IEnumerator FadeScreenIn() {

		float startTime = Time.unscaledTime;	

		CanvasGroup menu = GetComponent<CanvasGroup>();
		menu.alpha = 0f;

		while(Time.unscaledTime < startTime + fadeTime) {

			float elapsed = Time.unscaledTime - startTime;
			float alpha = (elapsed/fadeTime);
			menu.alpha = alpha;

			yield return null;

		}
	}
}
