/*
 * On a hit, disables the warhead's collider and turns it a random -60 to 60 degrees about the
 * vertical axis, then returns false.
 */
using UnityEngine;
using System;
public class ArmoredFortress : BaseAbilityEffect {
	
	public override bool hit_effect(BaseWarhead hitObj)
    {
        hitObj.GetComponent<Collider>().enabled = false;

        float randomRotation = UnityEngine.Random.Range(-60.0f, 60.0f);
        hitObj.transform.Rotate(Vector3.up * randomRotation);
        return false;
    }
}
