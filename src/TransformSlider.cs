using UnityEngine;
using System.Collections;

//Slides its object in to its place from slideOffset away, and back out.
//slideIn / slideOut are true while the object is sliding.
public class TransformSlider : MonoBehaviour {

	const float slideDuration = 0.3f;

	[HideInInspector]
	public bool slideIn, slideOut;

	static readonly Vector3 slideOffset = new Vector3(-1000f, 0f, 0f);

	Vector3 homePosition;
	bool homeKnown;

	public void slide_in(){
		set_home();
		gameObject.SetActive(true);
		start_slide(homePosition + slideOffset, homePosition, true);
	}

	public void slide_out(){
		set_home();
		start_slide(homePosition, homePosition + slideOffset, false);
	}

	void set_home(){
		// Captured once, so a slide started mid-slide never takes a displaced position as home.
		if(!homeKnown){
			homePosition = transform.localPosition;
			homeKnown = true;
		}
	}

	void start_slide(Vector3 fromPosition, Vector3 toPosition, bool slidingIn){
		// A new slide replaces a running one and restarts from its full start point.
		StopAllCoroutines();
		slideIn = false;
		slideOut = false;
		// Coroutines cannot run on an inactive object, so it jumps to the end.
		if(!isActiveAndEnabled){
			transform.localPosition = toPosition;
			return;
		}
		slideIn = slidingIn;
		slideOut = !slidingIn;
		StartCoroutine(slide(fromPosition, toPosition));
	}

	IEnumerator slide(Vector3 fromPosition, Vector3 toPosition){
		float timer = 0f;
		while(timer < slideDuration){
			transform.localPosition = Vector3.Lerp(fromPosition, toPosition, timer / slideDuration);
			timer += Time.deltaTime;
			yield return null;
		}
		// The last Lerp step is below 1, so the end is set exactly.
		transform.localPosition = toPosition;
		slideIn = false;
		slideOut = false;
	}

	//A slide cut short (the object switched off) ends where it was going
	void OnDisable(){
		if(slideIn){
			transform.localPosition = homePosition;
		}
		else if(slideOut){
			transform.localPosition = homePosition + slideOffset;
		}
		slideIn = false;
		slideOut = false;
	}
}
