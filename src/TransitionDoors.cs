/*
 * Animates two UI doors closing over the screen and opening again. door_close lerps the doors to
 * their end markers, then spawns sparks, plays a clang, shakes this object and spins the gears. It
 * also sets UIScreenSwapper.doorOpenReady. door_open hides the spark templates and lerps the doors
 * back, then clears closed, which ends the gear loop.
 */
using UnityEngine;
using System.Collections;

public class TransitionDoors : MonoBehaviour {
    
	public float gearSpinSpeed;
	public float gearAccelerationTime;
	public float topSpeed;
	public float acceleration;
	
	public float magnitude;
	
	public GameObject topStartPos;
	public GameObject topEndPos;
	public GameObject botStartPos;
	public GameObject botEndPos;
	
	public AudioSource clang;
	public GameObject[] sparkEffects;
	
	public UnityEngine.UI.Image topDoor;
	public UnityEngine.UI.Image botDoor;
	
	public UnityEngine.UI.Image gearLeft;
	public UnityEngine.UI.Image gearRight;
	
	public bool closed = false;

	public void close_doors(){
		StartCoroutine(door_close());
	}
	
	public void open_doors(){
		StartCoroutine(door_open());
	}
	
    IEnumerator door_close()
    {
		float t = 0f;
		// The loop runs only while both doors are over 0.1 units from their targets, so it ends
		// once either door arrives. t grows by timeScale/0.2 per second, so full travel takes
		// about 0.2s at normal speed.
		while(Mathf.Abs(topDoor.gameObject.transform.position.y - topEndPos.transform.position.y) > .1f && Mathf.Abs(botDoor.gameObject.transform.position.y - botEndPos.transform.position.y) > .1f)
		{
			t += Time.deltaTime * (Time.timeScale/.2f);

			topDoor.transform.position = Vector3.Lerp(topStartPos.transform.position, topEndPos.transform.position, t);
			botDoor.transform.position = Vector3.Lerp(botStartPos.transform.position, botEndPos.transform.position, t);
			yield return 0;
		}
		
		closed = true;
		foreach(GameObject spark in sparkEffects){
			// A copy of each spark is spawned at the template's pose, and the template's scale is
			// reset.
			GameObject effect = Instantiate(spark, spark.transform.position, spark.transform.rotation);
			effect.SetActive(true);
			spark.transform.localScale = new Vector3(1,1,1);
		}

		clang.Play();
		
		StartCoroutine(shake());
		StartCoroutine(spin_gear());
		
		UIScreenSwapper.doorOpenReady = true;
		yield return null;
    }
	
	IEnumerator door_open()
	{
        // t starts at 0.2 and grows by timeScale/1.5 per second, eased by Pow(t, acceleration).
        // For example, acceleration 2 starts the doors 0.04 of the way along.
        float t = .2f;
		foreach(GameObject spark in sparkEffects){
			// Only the templates are deactivated; copies spawned on close are separate objects.
			spark.SetActive(false);
		}

		while(Mathf.Abs(topDoor.gameObject.transform.position.y - topStartPos.transform.position.y) > .1f && Mathf.Abs(botDoor.gameObject.transform.position.y - botStartPos.transform.position.y) > .1f)
		{
			t += Time.deltaTime * (Time.timeScale/1.5f);
			topDoor.transform.position = Vector3.Lerp(topEndPos.transform.position, topStartPos.transform.position, Mathf.Pow(t,acceleration));
			botDoor.transform.position = Vector3.Lerp(botEndPos.transform.position, botStartPos.transform.position, Mathf.Pow(t,acceleration));
			yield return 0;
		}
		
		closed = false;
		yield return null;
	}
	
    IEnumerator spin_gear()
	{
		float speed = 0f;
		float currentTime = 0f;
		while(closed)
		{
			currentTime += Time.deltaTime;
			
			if(speed < topSpeed)
			{
				// Speed eases from gearSpinSpeed toward topSpeed over gearAccelerationTime and is
				// raised to the power 1.5. It is no longer recomputed once it reaches topSpeed.
				speed = Mathf.Pow(Mathf.Lerp(gearSpinSpeed,topSpeed,currentTime/gearAccelerationTime), 1.5f);
			}
			
			// Rotation is in degrees per step, with steps at least 0.01s apart; the two gears turn
			// opposite ways.
			gearLeft.transform.Rotate(Vector3.forward, speed);
			gearRight.transform.Rotate(Vector3.back, speed);
			yield return new WaitForSeconds(.01f);
		}
		yield return null;
	}
	
	IEnumerator shake() {
		float elapsed = 0.0f;

		Vector3 originalPos = gameObject.transform.position;

		// Shakes for 0.5s. The damper stays 1 until 75% done, then falls to 0. For example, at
		// 0.4s the percent is 0.8, so the damper is 1 - 0.2 = 0.8.
		while (elapsed < .5f && magnitude > 0f) {
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / .5f;

			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= magnitude * damper;
			y *= magnitude * damper;
			
			// x and y are random values within plus or minus magnitude*damper; only the original z
			// is kept.
			gameObject.transform.position = new Vector3(x, y, originalPos.z);

			yield return null;
		}
		
		// Restores the position saved before shaking.
		gameObject.transform.position = originalPos;
	}
}
