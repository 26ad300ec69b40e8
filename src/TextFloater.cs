using UnityEngine;
using System.Collections;
using TMPro;

//Shows a text (e.g. the blueprints gained) that floats up from its place, then switches itself off.
public class TextFloater : MonoBehaviour {

	const float floatDuration = 1f;
	static readonly Vector3 floatDistance = new Vector3(0f, 50f, 0f);

	Vector3 startPosition;
	bool floating;

	public void move_text(string text){
		GetComponent<TextMeshProUGUI>().text = text;
		if(floating){
			StopAllCoroutines();
			transform.localPosition = startPosition;
			floating = false;
		}
		gameObject.SetActive(true);
		if(!gameObject.activeInHierarchy){
			return;
		}
		StartCoroutine(float_text());
	}

	IEnumerator float_text(){
		floating = true;
		startPosition = transform.localPosition;
		float timer = 0f;
		while(timer < floatDuration){
			transform.localPosition = startPosition + floatDistance * (timer / floatDuration);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = startPosition;
		floating = false;
		gameObject.SetActive(false);
	}

	//Cut short (switched off from outside): back to its place
	void OnDisable(){
		if(floating){
			transform.localPosition = startPosition;
			floating = false;
		}
	}
}
