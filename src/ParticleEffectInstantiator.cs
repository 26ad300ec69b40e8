using UnityEngine;

//Spawns a copy of its particle effect where this object stands.
public class ParticleEffectInstantiator : MonoBehaviour {

	public GameObject particleEffect;

	public GameObject instantiate_particle_effect(){
		// The copy is not parented, so it outlives this object; the caller owns it.
		return Instantiate(particleEffect, transform.position, transform.rotation);
	}
}
