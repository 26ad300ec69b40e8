using UnityEngine;

//Destroys its object once timeOut seconds of game time have passed.
public class TimedObjectDestructor : MonoBehaviour {

	public float timeOut = 1f;

	float timeElapsed;

	void Update(){
		timeElapsed += Time.deltaTime;
		if(timeElapsed >= timeOut){
			Destroy(gameObject);
		}
	}
}
