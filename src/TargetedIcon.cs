/*
 * Marker that follows an owner object in the UI camera's view, sitting 8 units above the owner's
 * collider centre. initialize_indicator must run first. After duration seconds the icon fades at 1
 * alpha per second for 1 second and then destroys itself, and it is destroyed at once if the owner
 * is gone.
 */
using UnityEngine;
using System.Collections;

public class TargetedIcon : MonoBehaviour
{
    public float duration;
    private float timeTracker;

    private Camera uiCam;

    private SpriteRenderer myRenderer;

    private GameObject owner;

    private bool fadeProcess;

    public void initialize_indicator(GameObject ownerIn)
    {
        owner = ownerIn;
        uiCam = Camera.main.transform.GetChild(0).gameObject.GetComponent<Camera>();
        myRenderer = GetComponent<SpriteRenderer>();

        timeTracker = duration + Time.time;

        //face towards Camera
        transform.rotation = uiCam.transform.rotation;
        // Turning 180 degrees about world up after copying the UI camera's rotation leaves the
        // sprite facing that camera.
        transform.Rotate(180 * Vector3.up, Space.World);

    }

    public void update_position()
    {
        Vector3 uiPos = Camera.main.WorldToScreenPoint(owner.GetComponent<Collider>().bounds.center);
        Vector3 gamePos = uiCam.ScreenToWorldPoint(uiPos);
        transform.position = gamePos;

        transform.Translate(new Vector3(0.0f, 8.0f, 0.0f)); //to shift it above the owner
    }

    private Color modify_alpha(Color inputColor, float modVal)
    {
        inputColor.a += modVal;

        if (inputColor.a < 0.0f)
        {
            inputColor.a = 0.0f;
        }

        if (inputColor.a > 1.0f)
        {
            inputColor.a = 1.0f;
        }

        return inputColor;
    }

    private IEnumerator fade_process()
    {
        fadeProcess = true;
        float fadeTracker = 1.0f;
        while (fadeTracker > 0.0f)
        {
            fadeTracker -= Time.deltaTime;

            myRenderer.color = modify_alpha(myRenderer.color, (-1.0f * Time.deltaTime));

            yield return null;
        }
        Destroy(gameObject);
    }

    private void Update()
    {
        // fadeProcess is never cleared and the fade ends in Destroy, so the fade starts only once.
        if(Time.time > timeTracker && !fadeProcess)
        {
            StartCoroutine("fade_process");
        }

        // Checked before positioning, because update_position reads the owner's collider.
        if(owner == null)
        {
            StopAllCoroutines();
            Destroy(gameObject);
            return;
        }

        update_position();
    }
}
