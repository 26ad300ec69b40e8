using UnityEngine;
using System.Collections;

//Flashes a textured object (the unit range display): its tint alpha rises to full and falls back to zero.
public class TextureAlphaModifier : MonoBehaviour {

	const float visualDuration = 1.5f;

	public void initialize_visual(){
		if(!gameObject.activeInHierarchy){
			return;
		}
		StopAllCoroutines();
		StartCoroutine(flash_visual(GetComponent<Renderer>().material));
	}

	IEnumerator flash_visual(Material material){
		float timer = 0f;
		while(timer < visualDuration){
			set_alpha(material, Mathf.Sin(Mathf.PI * timer / visualDuration));
			timer += Time.deltaTime;
			yield return null;
		}
		set_alpha(material, 0f);
	}

	void set_alpha(Material material, float alpha){
		Color color = material.GetColor("_TintColor");
		color.a = alpha;
		material.SetColor("_TintColor", color);
	}
}
