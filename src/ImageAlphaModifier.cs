/*
 * start_alpha_mod_effect runs a coroutine that lerps the Image's alpha every frame and ends on
 * targetAlpha; a new call restarts the fade from initialAlpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//Fades the alpha of the Image on its object from initialAlpha to targetAlpha over alphaModDuration.
public class ImageAlphaModifier : MonoBehaviour {

	public float alphaModDuration = 0.15f;
	public float initialAlpha = 0f;
	public float targetAlpha = 1f;

	public void start_alpha_mod_effect(){
		Image image = GetComponent<Image>();
		// An inactive object cannot start a coroutine, so the alpha jumps straight to targetAlpha.
		if(!gameObject.activeInHierarchy){
			set_alpha(image, targetAlpha);
			return;
		}
		StopAllCoroutines();
		StartCoroutine(alpha_mod_effect(image));
	}

	IEnumerator alpha_mod_effect(Image image){
		float timer = 0f;
		while(timer < alphaModDuration){
			set_alpha(image, Mathf.Lerp(initialAlpha, targetAlpha, timer / alphaModDuration));
			timer += Time.deltaTime;
			yield return null;
		}
		// The loop exits before timer reaches the duration, so this sets the exact end value; a
		// zero duration skips the loop entirely.
		set_alpha(image, targetAlpha);
	}

	void set_alpha(Image image, float alpha){
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
