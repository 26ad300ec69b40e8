/*
 * activate_shake records the rest position and enables the component; Update then offsets it
 * randomly, weaker each frame, and end_shake puts it back.
 */
using UnityEngine;

//Shakes its object for a moment (enabled while shaking), then puts it back and switches itself off.
public class ScreenShakeTrigger : MonoBehaviour {

	const float shakeDuration = 0.5f;
	const float shakeMagnitude = 10f;

	float shakeTimer;
	Vector3 originalPosition;
	bool shaking;

	public void activate_shake(){
		// A call made while already shaking keeps the first rest position, so the object never
		// settles at an offset spot.
		if(!shaking){
			originalPosition = transform.localPosition;
		}
		shakeTimer = shakeDuration;
		shaking = true;
		enabled = true;
	}

	void Update(){
		if(!shaking){
			enabled = false;
			return;
		}

		shakeTimer -= Time.deltaTime;
		if(shakeTimer <= 0f){
			end_shake();
			return;
		}

		// With 0.25 s left, damper is 0.5, so each axis moves at most 5 units.
		float damper = shakeTimer / shakeDuration;
		transform.localPosition = originalPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * shakeMagnitude * damper;
	}

	void end_shake(){
		transform.localPosition = originalPosition;
		shaking = false;
		enabled = false;
	}

	void OnDisable(){
		if(shaking){
			end_shake();
		}
	}
}
