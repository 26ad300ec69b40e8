/*
 * Marks units of the inspector-set target type that enter the field by attaching a particle effect
 * to each, holding their updateReady flag false while they stay inside. A unit leaving the field,
 * or the field expiring, sets the flag back to true. Update fully replaces the inherited one,
 * doing its own downward drift and countdown, and attaches effects only on interval ticks.
 */
using System.Collections.Generic;
using UnityEngine;

//Class for EMP effect over target units
public class AbilityEMP : AOEBlast
{
    public float timeInterval;
    bool checkCollision;
    float timeIntervalTracker;
    public List<CharacterBaseBehavior> defendList = new List<CharacterBaseBehavior>();
    public Sprite buffIcon;


    /// <summary>
    /// Neither the value nor the unit type argument is read, so targetUnitType keeps its prefab
    /// value.
    /// </summary>
    public override void initialize_blast(float radius, int defendValIn, int unitTypeIn)
    {
        checkCollision = true;

        timeIntervalTracker = timeInterval + Time.time;
        transform.localScale = transform.localScale * radius;
    }

    public override void OnCollisionEnter(Collision myCollision)
    {
        foreach (ContactPoint contact in myCollision.contacts)
        {
            if (!blastChecker.Contains(contact.otherCollider.gameObject))
            {
                blastChecker.Add(contact.otherCollider.gameObject);
                CharacterBaseBehavior unitHit = contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>();

                if (unitHit != null && unitHit.playerOwner == targetUnitType)
                {
                    defendList.Add(contact.otherCollider.gameObject.GetComponent<CharacterBaseBehavior>());
                }
            }
        }
    }

    private void OnCollisionExit(Collision collisionInfo)
    {
        CharacterBaseBehavior unitOut = collisionInfo.gameObject.GetComponent<CharacterBaseBehavior>();
        // Only units that were listed get their flag restored.
        if (defendList.Remove(unitOut))
        {
            unitOut.updateReady = true;
        }
        blastChecker.Remove(collisionInfo.gameObject);
    }

    public override void Update()
    {
        // Drifts down at a constant rate, unlike the sine-based drift in the base class.
        transform.Translate(0.01f * Vector3.down * Time.deltaTime);

        duration -= Time.deltaTime;
        if (duration <= 0f)
        {
            // Releases every listed unit before the object is destroyed.
            foreach (CharacterBaseBehavior c in defendList)
            {
                c.updateReady = true;
            }
            Destroy(gameObject);
        }

        if (Time.time > timeIntervalTracker)
        {
            for (int i = 0; i < defendList.Count; ++i)
            {
                if(defendList[i] == null)
                {
                    defendList.RemoveAt(i--);
                }
                else if (defendList[i].updateReady)
                {
                    GameObject particleSpawn = Instantiate(particleEffect);
                    // The effect lives for the field's remaining time.
                    particleSpawn.GetComponent<TimedObjectDestructor>().timeOut = duration;
                    particleSpawn.transform.SetParent(defendList[i].transform);
                    particleSpawn.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    // Centres the effect on the unit at its own scale.
                    particleSpawn.transform.localPosition = new Vector3(0f, 0f, 0f);
                    defendList[i].updateReady = false;
                }
            }
            timeIntervalTracker = Time.time + timeInterval;
        }
        
    }

}
