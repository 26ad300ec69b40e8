using UnityEngine;

//This class controls the resource display menu (the texts and images that display the resources hovering on the top left)
public class ResourceDisplayController : MonoBehaviour {

	/// <summary>
	/// Static, so the chosen visibility holds across scenes; Start reads it only once.
	/// </summary>
	public static bool resourceDisplayControl = false;

	// Use this for initialization
	void Start () {
		
		this.transform.GetChild(0).gameObject.SetActive(resourceDisplayControl);

	}

	//shows the player's resources on the ResourceTypeDisplays below, in ResourceType order
	void Update () {
		// Order must follow UserData.ResourceType, since the loop index is cast to that enum.
		UserData.ResourceTracker[] trackers = { UserData.oil, UserData.metal, UserData.currency, UserData.cores, UserData.blueprint };
		ResourceTypeDisplay[] displays = GetComponentsInChildren<ResourceTypeDisplay>(true);
		// Displays or trackers past the shorter of the two arrays are ignored.
		for (int i = 0; i < displays.Length && i < trackers.Length; i++)
			displays[i].display_resource((UserData.ResourceType)i, trackers[i].curResourceCount);
	}

}
