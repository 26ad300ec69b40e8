using UnityEngine;

//This class controls the resource display menu (the texts and images that display the resources hovering on the top left)
public class ResourceDisplayController : MonoBehaviour {

	public static bool resourceDisplayControl = false;

	// Use this for initialization
	void Start () {
		
		this.transform.GetChild(0).gameObject.SetActive(resourceDisplayControl);

	}

}
