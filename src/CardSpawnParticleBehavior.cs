using System;
using System.Collections;
using UnityEngine;

//The light that flies from a dropped card to the point where its unit lands (DragHandler.spawnParticle).
//It starts when activated; when it arrives it calls spawnActionFunc, which deploys the unit, and removes itself.
public class CardSpawnParticleBehavior : MonoBehaviour
{
    public Transform target; //the card's unitSpawnPtTracker, placed over the landing point
    public float travelTime = 0.5f;

    [HideInInspector]
    public Action spawnActionFunc;

    void OnEnable()
    {
        StartCoroutine(travel_to_spawn_point());
    }

    IEnumerator travel_to_spawn_point()
    {
        Vector3 startPosition = transform.position;
        float timeElapsed = 0f;
        while (timeElapsed < travelTime)
        {
            timeElapsed += Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, target.position, timeElapsed / travelTime);
            yield return null;
        }

        spawnActionFunc();
        Destroy(gameObject);
    }
}
