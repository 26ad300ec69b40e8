using UnityEngine;

//Shows its EasyFont text (damage and buff numbers), fades it out, then switches the object off:
//the HP bars reuse a text only once it is off.
public class EasyFontTextAlphaFader : MonoBehaviour {

	const float holdDuration = 0.5f;
	const float fadeDuration = 0.5f;

	float fadeTimer;
	bool colorsRead;
	Color topColor, bottomColor, outlineColor;

	public void initialize_fade(){
		EasyFontTextMesh textMesh = GetComponent<EasyFontTextMesh>();
		topColor = textMesh.FontColorTop;
		bottomColor = textMesh.FontColorBottom;
		outlineColor = textMesh.OutlineColor;
		colorsRead = true;
		fadeTimer = 0f;
		set_alpha(textMesh, 1f);
		gameObject.SetActive(true);
	}

	void Update(){
		fadeTimer += Time.deltaTime;
		if(fadeTimer > holdDuration && colorsRead){
			set_alpha(GetComponent<EasyFontTextMesh>(), 1f - (fadeTimer - holdDuration) / fadeDuration);
		}
		if(fadeTimer >= holdDuration + fadeDuration){
			gameObject.SetActive(false);
		}
	}

	void set_alpha(EasyFontTextMesh textMesh, float alpha){
		alpha = Mathf.Clamp(alpha, 0f, 1f);
		topColor.a = alpha;
		bottomColor.a = alpha;
		outlineColor.a = alpha;
		textMesh.FontColorTop = topColor;
		textMesh.FontColorBottom = bottomColor;
		textMesh.OutlineColor = outlineColor;
	}
}
