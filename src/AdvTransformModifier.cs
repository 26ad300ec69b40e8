/*
 * Restarting stops any slide in progress and begins again from initialPosition; an inactive object
 * jumps straight to the target.
 */
using UnityEngine;
using System.Collections;

//Moves its object from initialPosition to targetPosition (local) over timeDuration, easing out.
public class AdvTransformModifier : MonoBehaviour {

	public float timeDuration = 0.3f;
	public Vector3 initialPosition;
	public Vector3 targetPosition;

	public void start_movement_animation(){
		if(!gameObject.activeInHierarchy){
			transform.localPosition = targetPosition;
			return;
		}
		StopAllCoroutines();
		StartCoroutine(movement_animation());
	}

	IEnumerator movement_animation(){
		float timer = 0f;
		while(timer < timeDuration){
			float progress = timer / timeDuration;
			// Ease-out: halfway, progress 0.5 gives 1 - 0.5² = 0.75 of the distance.
			transform.localPosition = Vector3.Lerp(initialPosition, targetPosition, 1f - Mathf.Pow(1f - progress, 2f));
			timer += Time.deltaTime;
			yield return null;
		}
		// The loop exits before progress reaches 1, so the end is set exactly.
		transform.localPosition = targetPosition;
	}
}
