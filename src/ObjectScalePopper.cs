using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Pops an object: its scale swells to peak times its base scale and settles back to the base scale over the duration.
public class ObjectScalePopper : MonoBehaviour {

	const float defaultPeak = 1.2f;
	const float defaultDuration = 0.3f;

	//Objects popping now, with the scale each returns to
	List<GameObject> popTargets = new List<GameObject>();
	List<Vector3> popBaseScales = new List<Vector3>();

	//Pops this object from its current scale
	public void start_pop(){
		// Uses the object's scale at call time as the base.
		start_pop(gameObject, transform.localScale, defaultPeak, defaultDuration);
	}

	public void start_pop(GameObject target, Vector3 baseScale, float peak, float duration){
		// An inactive object cannot run coroutines, so the pop is skipped and the target is left
		// at the base scale.
		if(!gameObject.activeInHierarchy){
			target.transform.localScale = baseScale;
			return;
		}
		StartCoroutine(pop(target, baseScale, peak, duration));
	}

	IEnumerator pop(GameObject target, Vector3 baseScale, float peak, float duration){
		// A second pop of a target mid-swell reuses the first pop's base. Otherwise the swollen
		// scale would become the new base and the object would grow.
		if(popTargets.Contains(target)){
			baseScale = popBaseScales[popTargets.IndexOf(target)];
		}
		popTargets.Add(target);
		popBaseScales.Add(baseScale);

		float timer = 0f;
		while(timer < duration && target != null){
			// Sine from 0 up to 1 and back to 0: the peak is reached at half the duration.
			// Example: peak 1.2 over 0.3 s gives 1.2 × base at 0.15 s.
			float swell = Mathf.Sin(Mathf.PI * timer / duration);
			target.transform.localScale = baseScale * Mathf.Lerp(1f, peak, swell);
			timer += Time.deltaTime;
			yield return null;
		}
		if(target != null){
			target.transform.localScale = baseScale;
		}

		int index = popTargets.IndexOf(target);
		// OnDisable may already have cleared the lists.
		if(index < 0){
			yield break;
		}
		// A target popping twice appears twice; IndexOf removes the first entry, and both hold the
		// same base.
		popTargets.RemoveAt(index);
		popBaseScales.RemoveAt(index);
	}

	//Pops cut short (this object switched off) leave their objects at their base scale
	void OnDisable(){
		for(int i = 0; i < popTargets.Count; i++){
			if(popTargets[i] != null){
				popTargets[i].transform.localScale = popBaseScales[i];
			}
		}
		popTargets.Clear();
		popBaseScales.Clear();
	}
}
