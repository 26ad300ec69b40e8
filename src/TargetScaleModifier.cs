using UnityEngine;
using System.Collections;

//Scales its object from initialScale to targetScale, and opens/closes popup windows with a scale effect.
public class TargetScaleModifier : MonoBehaviour {

	const float scaleDuration = 0.15f;

	public Vector3 initialScale;
	public Vector3 targetScale;

	//Scale of the window when open
	Vector3 popupScale;
	bool popupAnimating;

	public void start_scale_animation(){
		if(!gameObject.activeInHierarchy){
			transform.localScale = targetScale;
			return;
		}
		StartCoroutine(scale_animation(initialScale, targetScale));
	}

	//Opens the window if it is closed (inactive), closes it if it is open
	public void toggle_popup(){
		if(popupAnimating){
			StopAllCoroutines();
			transform.localScale = popupScale;
			popupAnimating = false;
		}
		else {
			popupScale = transform.localScale;
		}

		if(gameObject.activeSelf){
			//Close: shrink away, then switch off
			if(!gameObject.activeInHierarchy){
				gameObject.SetActive(false);
				return;
			}
			popupAnimating = true;
			StartCoroutine(close_popup());
		}
		else {
			//Open: switch on, then grow to full size
			gameObject.SetActive(true);
			if(!gameObject.activeInHierarchy){
				return;
			}
			popupAnimating = true;
			StartCoroutine(open_popup());
		}
	}

	IEnumerator scale_animation(Vector3 fromScale, Vector3 toScale){
		float timer = 0f;
		while(timer < scaleDuration){
			transform.localScale = Vector3.Lerp(fromScale, toScale, timer / scaleDuration);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localScale = toScale;
	}

	IEnumerator open_popup(){
		yield return StartCoroutine(scale_animation(Vector3.zero, popupScale));
		popupAnimating = false;
	}

	IEnumerator close_popup(){
		yield return StartCoroutine(scale_animation(popupScale, Vector3.zero));
		transform.localScale = popupScale;
		popupAnimating = false;
		gameObject.SetActive(false);
	}

	//A popup effect cut short (the window switched off from outside) leaves the window at its open size
	void OnDisable(){
		if(popupAnimating){
			transform.localScale = popupScale;
			popupAnimating = false;
		}
	}
}
