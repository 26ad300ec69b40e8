using UnityEngine;
using UnityEngine.UI;

//Shows its text (Text or TextMeshPro) at full alpha, fades it out, then switches the object off.
//initialize_fade may come while the object is still off (the caller switches it on right after).
public class TextAlphaFadeScript : MonoBehaviour {

	const float holdDuration = 1f;
	const float fadeDuration = 1f;

	float fadeTimer;

	public void initialize_fade(){
		fadeTimer = 0f;
		set_alpha(1f);
	}

	void Update(){
		fadeTimer += Time.deltaTime;
		if(fadeTimer > holdDuration){
			set_alpha(1f - (fadeTimer - holdDuration) / fadeDuration);
		}
		if(fadeTimer >= holdDuration + fadeDuration){
			gameObject.SetActive(false);
		}
	}

	void set_alpha(float alpha){
		Graphic text = GetComponent<Graphic>();
		Color color = text.color;
		color.a = Mathf.Clamp(alpha, 0f, 1f);
		text.color = color;
	}
}
