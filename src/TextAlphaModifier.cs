using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//Fades the alpha of the text (Text or TextMeshPro) on its object from initialAlpha to targetAlpha.
public class TextAlphaModifier : MonoBehaviour {

	const float alphaModDuration = 0.3f;

	public float initialAlpha = 0f;
	public float targetAlpha = 1f;

	public void start_alpha_mod_process(){
		Graphic text = GetComponent<Graphic>();
		if(!gameObject.activeInHierarchy){
			set_alpha(text, targetAlpha);
			return;
		}
		StopAllCoroutines();
		StartCoroutine(alpha_mod_process(text, false));
	}

	//For a text spawned for a one-time display: fades, then removes the text
	public void initialize_mod_process(){
		Graphic text = GetComponent<Graphic>();
		StopAllCoroutines();
		StartCoroutine(alpha_mod_process(text, true));
	}

	IEnumerator alpha_mod_process(Graphic text, bool destroyWhenDone){
		float timer = 0f;
		while(timer < alphaModDuration){
			set_alpha(text, Mathf.Lerp(initialAlpha, targetAlpha, timer / alphaModDuration));
			timer += Time.deltaTime;
			yield return null;
		}
		set_alpha(text, targetAlpha);

		if(destroyWhenDone){
			Destroy(gameObject);
		}
	}

	void set_alpha(Graphic text, float alpha){
		Color color = text.color;
		color.a = alpha;
		text.color = color;
	}
}
