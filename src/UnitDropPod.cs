using System;
using System.Collections;
using UnityEngine;

//A unit that is dropped from the sky in a pod anywhere inside its drop zone, instead of rolling in from the spawn point.
//While its card is dragged the drop zone is shown (a collider on the "DropZone" layer that DragHandler aims at);
//once dropped, the pod falls onto the point and spawnActionFunc deploys the unit.
public class UnitDropPod : MonoBehaviour
{
    public GameObject dropZonePrefab; //the zone where pods may land, laid out in battle map coordinates
    public GameObject podPrefab; //the falling pod
    public float dropHeight = 30f;
    public float dropDuration = 1f;

    [HideInInspector]
    public Action spawnActionFunc;

    GameObject dropZone;

    public void display_drop_zone()
    {
        // Made once and reused; later calls only reactivate it, and turn_off_drop_zone needs it
        // made.
        if (dropZone == null)
        {
            dropZone = Instantiate(dropZonePrefab, Vector3.zero, Quaternion.identity);
            dropZone.transform.SetParent(CombatInitializer.combatScript.transform, false);
        }
        dropZone.SetActive(true);
    }

    public void turn_off_drop_zone()
    {
        dropZone.SetActive(false);
    }

    public IEnumerator InitializePod(Vector3 landingPoint)
    {
        Vector3 startPoint = landingPoint + Vector3.up * dropHeight;
        GameObject pod = Instantiate(podPrefab, startPoint, Quaternion.identity);

        float timeElapsed = 0f;
        // Time is added before the Lerp, so the last frame lands on landingPoint; a dropDuration
        // of 0 skips the fall.
        while (timeElapsed < dropDuration)
        {
            timeElapsed += Time.deltaTime;
            pod.transform.position = Vector3.Lerp(startPoint, landingPoint, timeElapsed / dropDuration);
            yield return null;
        }

        Destroy(pod);
        // spawnActionFunc must be set by now; it runs after the pod is gone.
        spawnActionFunc();
    }
}
