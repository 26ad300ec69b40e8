using UnityEngine;

//Marks a particle effect object so that the battle clean up (CombatBaseScript) can find and remove it.
public class ParticleObjectIndicator : MonoBehaviour {
}
