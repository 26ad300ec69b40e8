/*
 * Each frame, moves curRatio toward targetRate at changeRate units per second. Both start at 1,
 * and nothing in this class changes targetRate.
 */
using UnityEngine;

public class CustomBarTimedAdjust : MonoBehaviour {

    public float changeRate;
    private Renderer barRenderer;
    private float curRatio = 1f;
    private float targetRate = 1f;

    private void set_target_rate()
    {

    }

    void Update()
    {
        if(curRatio > targetRate)
        {
            curRatio -= changeRate * Time.deltaTime;
        }

        if(curRatio < targetRate)
        {
            curRatio += changeRate * Time.deltaTime;
        }
    }
}
