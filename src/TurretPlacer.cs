/*
 * Spawns a copy of turretObj at this object's position and rotation and returns it.
 */
using UnityEngine;

public class TurretPlacer : MonoBehaviour {

	public GameObject turretObj;

	public GameObject initialize_turret_start(){
		return Instantiate (turretObj, this.transform.position, this.gameObject.transform.rotation);
	}
}
