/*
 * Sweeps a shader's _TileOffset value across a material and then waits. The value runs to 2, jumps
 * back to -1 and pauses for delay seconds before the next sweep. The first sweep starts at 0 with
 * no delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShineAnimator : MonoBehaviour {

    public float delay = 10;
    public Renderer curRenderer;
    public float animationDuration;
    public float accelerationVal;
    float curAnimationProgress;
    private float accelerationTracker;
    float animationSpd;
    float delayTracker;
	Material curMat;
	// Use this for initialization
	void Start () {
        // The sweep covers 3 units (from -1 to 2) in animationDuration seconds before
        // acceleration. For example, a duration of 1.5 gives 2 units per second.
        animationSpd = 3 / animationDuration;
		if(curRenderer == null){
			// Without a renderer it uses the UI Image's materialForRendering.
			curMat = gameObject.GetComponent<Image>().materialForRendering;
		}else{
        	curMat = curRenderer.materials[0];
		}
	}
	
	// Update is called once per frame
	void Update () {
        if (delayTracker <= 0)
        {
            curMat.SetFloat("_TileOffset", curAnimationProgress);

            //Adjust animation progress
            curAnimationProgress += (animationSpd + accelerationTracker) * Time.deltaTime;
            // Acceleration builds during a sweep and is cleared on reset, so each sweep starts at
            // the base speed.
            accelerationTracker += accelerationVal * Time.deltaTime;

            if (curAnimationProgress >= 2)
            {
                curAnimationProgress = -1;
                accelerationTracker = 0;
                delayTracker = delay;
            }
        }
        else
            delayTracker -= Time.deltaTime;
	}
}
