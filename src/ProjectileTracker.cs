/*
 * Each frame, serves the shared projectile spawn requests in GameData by prefab: it reuses an
 * object from that prefab's usable list when one exists, or instantiates a new one. Per-prefab
 * bookkeeping lives in GlobalProjectileTracker structs, kept in a list and in a dictionary keyed
 * by the prefab object. Start creates both collections, so it must run before the first Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileTracker : MonoBehaviour {

	/// <summary>
	/// This is a value type, so code that edits an entry must work on a copy and store it back into
	/// the dictionary.
	/// </summary>
	public struct GlobalProjectileTracker {
		public GameObject projectilePrefab;
		public List<GameObject> usableProjectileList;
		public List<GameObject> projectileInUse;
	};

	public struct ProjectileGenerationData {
		public int projectileType;
		public GameObject projectilePrefab;
		public Vector3 projectilePos;
		public Quaternion rotation;
		public CharacterBaseBehavior owner;
		public CharacterBaseBehavior target;
	};

	private List<GlobalProjectileTracker> projectileTrackList;
	private Dictionary<GameObject, GlobalProjectileTracker> projectileDictionary;

	/// <summary>
	/// Spawns a clone at the requested position and rotation, arms its BaseWarhead with the owner
	/// and target, records it as in use and parents it under this tracker.
	/// </summary>
	private void generate_new_projectile(ref GlobalProjectileTracker projectileList, ProjectileGenerationData projectileData) {
		GameObject objRef;
		objRef = Instantiate (projectileList.projectilePrefab, projectileData.projectilePos, projectileData.rotation);
		objRef.GetComponent<BaseWarhead> ().initialize_projectile (projectileData.owner, projectileData.target, 1f);
		projectileList.projectileInUse.Add (objRef);
		objRef.transform.parent = this.gameObject.transform;
	}

	/// <summary>
	/// Takes the first object in the usable list, reactivates and rearms it, then moves it from the
	/// usable list to the in-use list; the caller checks that the usable list is not empty.
	/// </summary>
	private void reuse_existing_projectile(ref GlobalProjectileTracker projectileList, ProjectileGenerationData projectileData) {
		GameObject objRef;
		objRef = projectileList.usableProjectileList [0];
		objRef.SetActive (true);
		objRef.GetComponent<BaseWarhead> ().initialize_projectile (projectileData.owner, projectileData.target, 1f);
		projectileList.usableProjectileList.RemoveAt (0);
		projectileList.projectileInUse.Add (objRef);
	}

	private void update_projectile_list(ref List<ProjectileGenerationData> projGenData) {
		GlobalProjectileTracker projectileList;
		// Walks the requests from last to first; the request list itself is not emptied here.
		for (int i = projGenData.Count - 1; i >= 0; i--) {
			if (projectileDictionary.ContainsKey (projGenData [i].projectilePrefab)) {
				if (projectileDictionary [projGenData [i].projectilePrefab].usableProjectileList.Count > 0) {
					projectileList = projectileDictionary [projGenData [i].projectilePrefab];
					reuse_existing_projectile (ref projectileList, projGenData [i]);
					projectileDictionary [projGenData [i].projectilePrefab] = projectileList;
				} else {
					projectileList = projectileDictionary [projGenData [i].projectilePrefab];
					generate_new_projectile (ref projectileList, projGenData [i]);
					projectileDictionary [projGenData [i].projectilePrefab] = projectileList;
				}
			} else {
				// This is the first request for this prefab, so an empty tracker is created,
				// listed and registered in the dictionary before spawning.
				GlobalProjectileTracker newProj = new GlobalProjectileTracker ();
				newProj.projectilePrefab = projGenData [i].projectilePrefab;
				newProj.projectileInUse = new List<GameObject> ();
				newProj.usableProjectileList = new List<GameObject> ();
				projectileTrackList.Add (newProj);
				projectileDictionary [projGenData [i].projectilePrefab] = projectileTrackList [projectileTrackList.Count - 1];
				projectileList = projectileDictionary [projGenData [i].projectilePrefab];
				generate_new_projectile (ref projectileList, projGenData [i]);
				projectileDictionary [projGenData [i].projectilePrefab] = projectileList;
			}
		}
	}

	// Use this for initialization
	void Start () {
		projectileTrackList = new List<GlobalProjectileTracker> ();
		projectileDictionary = new Dictionary<GameObject, GlobalProjectileTracker> ();
	}
	
	// Update is called once per frame
	void Update () {
		update_projectile_list (ref GameData.frameProjectileData);
	}
}
